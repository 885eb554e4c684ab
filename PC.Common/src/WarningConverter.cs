/*
 * Two-way converter that exposes single bits of an integer flag value as booleans, with the
 * converter parameter naming the bit (1, 2 or 4). Convert stores the whole integer in the
 * InitValue field. ConvertBack rebuilds the integer from that stored value, replacing only the bit
 * named by its parameter. ConvertBack therefore depends on an earlier Convert call on the same
 * instance.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace PC.Common
{
    public class WarningConverter : IValueConverter
    {
        private int InitValue = 0;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }
            // InitValue is shared across calls, so ConvertBack sees the value from the most recent
            // Convert.
            InitValue = System.Convert.ToInt32(value.ToString());  //2进制控制
            // For value "6" and parameter "2", 6 & 2 is 2, so the result is true. With parameter
            // "1" the result is 0, so it is false. A null parameter throws here.
            int parameterValue = System.Convert.ToInt32(parameter.ToString());
            //位掩码
            return ((InitValue & parameterValue) == 0) ? false : true;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool b1 = ((InitValue & 4) == 0) ? false : true;
            bool b0 = ((InitValue & 1) == 0) ? false : true;
            bool b2 = ((InitValue & 2) == 0) ? false : true;
            int returnValue = 0;
            // For a stored value of 5 (bits 1 and 4), unchecking with parameter "1" keeps bit 4
            // and drops bit 1, giving 4. A parameter other than "1", "2" or "4" returns 0.
            switch (parameter.ToString())
            {
                case "1"://b0 修改
                    if (b2)
                    {
                        returnValue |= 0x2;
                    }
                    if (b1)
                    {
                        returnValue |= 0x4;
                    }
                    //勾选 b0 为修改
                    if ((bool)value)
                        returnValue |= 0x1;
                    break;
                case "2":
                    if (b0)
                    {
                        returnValue |= 0x1;
                    }
                    if (b1)
                    {
                        returnValue |= 0x4;
                    }
                    if ((bool)value)
                        returnValue |= 0x2;
                    break;
                case "4":
                    if (b0)
                    {
                        returnValue |= 0x1;
                    }
                    if (b2)
                    {
                        returnValue |= 0x2;
                    }
                    if ((bool)value)
                        returnValue |= 0x4;
                    break;
            }
            return returnValue;
        }
    }
}
