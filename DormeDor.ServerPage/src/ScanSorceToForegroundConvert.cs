/*
 * Chooses a text brush from a score: 100 or more gives green, under 60 gives red, and 60 to 99
 * keep the default RGB(235, 75, 35) brush.
 */
namespace DormeDor.ServerPage
{
    using PC.Common;
    using System;
    using System.Windows.Data;
    using System.Windows.Media;

    public class ScanSorceToForegroundConvert : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            SolidColorBrush def = new SolidColorBrush(Color.FromRgb(235, 75, 35));
            try
            {
                // Parses the value's text, so 85 and "85" both work. A null value, or text such as
                // "59.5" that is not a whole number, throws and falls to the default brush. For
                // example, 75 stays default and 59 turns red.
                int score = System.Convert.ToInt32(value.ToString());
                if (score >= 100)
                {
                    def = new SolidColorBrush(Colors.Green);

                    return def;
                }
                else if (score < 60)
                {
                    def = new SolidColorBrush(Colors.Red);

                    return def;
                }
                else
                    return def;
            }
            catch (Exception )
            {
                return def;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
