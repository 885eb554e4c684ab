using System;
using System.Globalization;
using System.Windows.Data;

namespace DormeDor.LoginProtect
{
    /// <summary>
    /// Checked while the bound value equals the parameter; checking writes the parameter back, so a
    /// group of check boxes or radio buttons picks one value of a rule field.
    /// </summary>
    public class ValueCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && parameter != null && value.ToString() == parameter.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true.Equals(value) ? System.Convert.ChangeType(parameter, targetType, CultureInfo.InvariantCulture) : Binding.DoNothing;
        }
    }
}
