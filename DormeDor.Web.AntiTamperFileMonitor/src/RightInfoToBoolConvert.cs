/*
 * Reports whether a bound value's text names any right by searching it for seven keywords;
 * converting back returns the value as given.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace DormeDor.Web.AntiTamperFileMonitor
{
    public class RightInfoToBoolConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws here; an empty string matches nothing and yields false.
            string str = value.ToString();
            // Contains is ordinal and case-sensitive, so "Read" misses, while "delete" matches
            // through "del".
            if (str.Contains("read")) return true;
            if (str.Contains("write")) return true;
            if (str.Contains("del")) return true;
            if (str.Contains("rename")) return true;
            if (str.Contains("create")) return true;
            if (str.Contains("exec")) return true;
            if (str.Contains("link")) return true;
            
            
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        
    }
}
