/*
 * Turns a bool into a TextBlock Style that shows a colored allow or deny label, for one-way
 * bindings. The converter parameter picks the label pair: "1" for delete, "2" for create.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
namespace DormeDor.Web.AntiTamper
{
    public class TextBlockStyleConvert : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            Style result = new Style();

            // The parameter is compared through ToString, so both the string "1" and the int 1
            // select the delete labels. Any other parameter adds no colour or text.
            if (parameter != null && parameter.ToString() == "1")
            {
                // value must be a bool, because the unboxing cast throws for null or any other
                // type. true gives green allow text and false gives red deny text.
                if ((bool)value)
                {
                    result.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Green) });
                    result.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "允许删除" });
                }
                else
                {
                    result.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Red) });
                    result.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "禁止删除" });
                }
            }
            if (parameter != null && parameter.ToString() == "2")
            {
                if ((bool)value)
                {
                    result.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Green) });
                    result.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "允许创建" });
                }
                else
                {
                    result.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Colors.Red) });
                    result.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "禁止创建" });
                }
            }
            // Added in every case, so an unknown parameter still yields a style that sets only
            // normal weight.
            result.Setters.Add(new Setter { Property = TextBlock.FontWeightProperty, Value = FontWeights.Normal });

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported; null is returned.
            return null;
        }
    }
}
