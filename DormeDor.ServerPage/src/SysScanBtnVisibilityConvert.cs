/*
 * Decides a system-scan button's visibility from a function type value and a parameter code. Each
 * call builds a fresh list of five scan types. For code "3" it adds RestoreOut and shows the
 * button for any listed value. For other codes it adds RestoreIn and collapses listed values; of
 * the rest, code "0" shows anything but RestoreOut, code "2" shows only RestoreOut, and other
 * codes collapse.
 */
namespace DormeDor.ServerPage
{
    using PC.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    public class SysScanBtnVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            try
            {
                if (parameter == null)
                    return result;

                // Rebuilt on every call, so the Add calls below never pile up across conversions.
                var lstFuncs = new List<int>()
                {
                    (int)eFuncType.Brushing,
                    (int)eFuncType.BootScan,
                    (int)eFuncType.FileScan,
                    (int)eFuncType.KillAD,
                    (int)eFuncType.Repair,
                };

                // Convert.ToInt32 accepts a boxed enum, an int or numeric text, and turns a null
                // value into 0; unparsable text throws and the catch returns Collapsed.
                eFuncType outScan = (eFuncType)System.Convert.ToInt32(value);
                if (parameter.ToString() == "3")
                {
                    lstFuncs.Add((int)eFuncType.RestoreOut);
                    result = lstFuncs.Contains((int)outScan) ? Visibility.Visible : Visibility.Collapsed;
                    return result;
                }
                else
                {
                    lstFuncs.Add((int)eFuncType.RestoreIn);
                    if(lstFuncs.Contains((int)outScan))
                        return result;
                }

                if (parameter.ToString() == "0")
                {
                    result = (int)outScan == (int)eFuncType.RestoreOut ? Visibility.Collapsed : Visibility.Visible;
                }
                else if (parameter.ToString() == "2")
                {
                    result = (int)outScan == (int)eFuncType.RestoreOut ? Visibility.Visible : Visibility.Collapsed;
                }
                
                return result;
            }
            catch (Exception)
            {
                return result;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
