/*
 * Builds a WPF Style for one monitored right, chosen by the converter parameter "1" to "7" (read,
 * write, delete, rename, create, execute, link, per the branch comments). Every style paints text
 * red. A true value adds a monitoring label for that right, while false collapses the element
 * instead. Each call makes a fresh Style, and conversion runs one way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
namespace DormeDor.Web.AntiTamperFileMonitor
{
    public class RightInfoToMonitorStyleConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The red foreground is added before any branch, so even an unknown parameter yields a
            // style holding this one setter.
            Style s = new Style();
            s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Red) });

            // The parameter is compared by its text, so both the XAML string "1" and a boxed
            // integer 1 match; a null parameter throws.
            if (parameter.ToString() == "1")//读
            {
                // Unboxing requires a bool value, and null or another type throws. The false path
                // sets Visibility, which is UIElement's property reached through Button, so it
                // applies to a TextBlock as well.
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "监控读取 " });
                }
                else { s.Setters.Add(new Setter { Property = Button.VisibilityProperty, Value = Visibility.Collapsed }); }
            }
            else if (parameter.ToString() == "2")//写
            {
                // Each remaining branch repeats this shape with its own label; only the text
                // differs.
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "监控写入 " });
                }
                else { s.Setters.Add(new Setter { Property = Button.VisibilityProperty, Value = Visibility.Collapsed }); }
            }
            else if (parameter.ToString() == "3")//删除
            {
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "监控删除 " });
                }
                else { s.Setters.Add(new Setter { Property = Button.VisibilityProperty, Value = Visibility.Collapsed }); }
            }
            else if (parameter.ToString() == "4")//重命名
            {
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "监控重命名 " });
                }
                else { s.Setters.Add(new Setter { Property = Button.VisibilityProperty, Value = Visibility.Collapsed }); }
            }
            else if (parameter.ToString() == "5")//创建
            {
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "监控创建 " });
                }
                else { s.Setters.Add(new Setter { Property = Button.VisibilityProperty, Value = Visibility.Collapsed }); }
            }
            else if (parameter.ToString() == "6")//执行
            {
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "监控执行 " });
                }
                else { s.Setters.Add(new Setter { Property = Button.VisibilityProperty, Value = Visibility.Collapsed }); }
            }
            else if (parameter.ToString() == "7")//链接
            {
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "监控链接 " });
                }
                else { s.Setters.Add(new Setter { Property = Button.VisibilityProperty, Value = Visibility.Collapsed }); }
            }
            
            
            // For parameter "3" and false, the result has two setters: red foreground and
            // Visibility collapsed.
            return s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings can use this converter, because any write-back throws.
            throw new NotSupportedException();
        }
    }
}
