/*
 * Turns a treatment value into a TextBlock style that sets both the text and its colour. "0" shows
 * login forbidden in a red-orange brush, and anything else shows login allowed in green.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;

namespace DormeDor.LoginProtect
{
    public class TreatmentEx2Converter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var style = new Style();
            style.TargetType = typeof(TextBlock);
            try
            {
                // Null yields a style with no setters, leaving the TextBlock's own text and
                // colour.
                if (value == null)
                {
                    return style;
                }

                // The check compares ToString output, so uint 0, int 0 and the string "0" all
                // match, while false gives "False" and counts as allowed.
                if (value.ToString() == "0")
                {
                    style.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Color.FromRgb(249, 124, 100)) });
                    style.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "禁止登录" });
                }
                else
                {
                    style.Setters.Add(new Setter { Property = TextBlock.ForegroundProperty, Value = new SolidColorBrush(Color.FromRgb(27, 176, 93)) });
                    style.Setters.Add(new Setter { Property = TextBlock.TextProperty, Value = "允许登录" });
                }
                return style;
            }
            catch (Exception)
            {
                return style;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
