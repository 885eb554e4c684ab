/*
 * Maps a bool to one of two mode labels for WPF bindings, and passes values back unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DormeDor.Web.AntiTamperFileMonitor
{
    public class BoolToTextConvert : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing a null or non-bool value throws here.
            if ((bool)value) return "防护模式";
            else return "监控模式";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
