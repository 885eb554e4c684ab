/*
 * Builds a WPF Style that shows whether one right is allowed, choosing the right by the converter
 * parameter "1" to "7" (read, write, delete, rename, create, execute, link, per the branch
 * comments). A true value gives green text with an allow label, and false gives red text with a
 * forbid label, so each known parameter yields exactly two setters. Unlike the monitor converter
 * beside it, nothing is added up front, so an unknown parameter returns an empty Style. Each call
 * builds a new Style and brush, and conversion runs one way only.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DormeDor.Web.AntiTamperFileMonitor
{
    public class RightInfoToStyleConvert : IValueConverter
    {
        /// <summary>
        /// A null parameter throws at the first comparison. The value is unboxed only inside a
        /// matching branch, so an unknown parameter never inspects it, even when it is null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Style s = new Style();
            // Comparison is on the parameter's text, so both the XAML string "1" and a boxed
            // integer 1 match.
            if (parameter.ToString() == "1")//读
            {
                // For parameter "1" and true, the result holds a green foreground setter followed
                // by the allow-read label.
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Green) });
                    // Labels carry a trailing space from their literals, which shows in the
                    // rendered text.
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "允许读取 " });
                }
                else
                {
                    // The false branch mirrors the true one with red and the forbid label, keeping
                    // foreground before text.
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Red) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "禁止读取 " });
                }
            }
            else if (parameter.ToString() == "2")//写
            {
                // Branches "2" to "7" repeat this pattern; only the label text changes.
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Green) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "允许写入 " });
                }
                else
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Red) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "禁止写入 " });
                }
            }
            else if (parameter.ToString() == "3")//删除
            {
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Green) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "允许删除 " });
                }
                else
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Red) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "禁止删除 " });
                }
            }
            else if (parameter.ToString() == "4")//重命名
            {
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Green) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "允许重命名 " });
                }
                else
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Red) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "禁止重命名 " });
                }
            }
            else if (parameter.ToString() == "5")//创建
            {
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Green) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "允许创建 " });
                }
                else
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Red) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "禁止创建 " });
                }
            }
            else if (parameter.ToString() == "6")//执行
            {
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Green) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "允许执行 " });
                }
                else
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Red) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "禁止执行 " });
                }
            }
            else if (parameter.ToString() == "7")//链接
            {
                // This is the last branch, for "7"; any other text, such as "8" or an empty
                // string, falls through with no setters added.
                if ((bool)value == true)
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Green) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "允许链接 " });
                }
                else
                {
                    s.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Red) });
                    s.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "禁止链接 " });
                }
            }
            
            
            
            // An empty Style for an unmatched parameter sets nothing, so the target keeps its own
            // foreground and text.
            return s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Write-back throws, so bindings using this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
