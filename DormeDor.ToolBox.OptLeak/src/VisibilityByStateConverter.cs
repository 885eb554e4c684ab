/*
 * Defines the page states and a one-way converter that turns a state plus a parameter code into
 * Visible or Collapsed. The recognised codes are "0", "1", "3" and "4". Any other code, a null
 * value or parameter, or a value that cannot be unboxed to eUIState gives Collapsed.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace DormeDor.ToolBox.OptLeak
{
    /// <summary>
    /// 漏洞界面状态
    /// </summary>
    public enum eUIState
    {
        /// <summary>
        /// 普通类型 显示扫描文字
        /// </summary>
        Nomal,     
        /// <summary>
        /// 扫描中
        /// </summary>
        Scaning,
        /// <summary>
        /// 扫描完成
        /// </summary>
        ScanCompleted,     
        /// <summary>
        /// 修复中
        /// </summary>
        Fixing,    
        /// <summary>
        /// 修复完成
        /// </summary>
        FixedCompleted,    
        /// <summary>
        /// 中断扫描中
        /// </summary>
        Canceing,  
        /// <summary>
        /// 中断扫描完成
        /// </summary>
        CanceCompleted,   
        /// <summary>
        /// 错误状态
        /// </summary>
        Abnormal,     
    }

    /// <summary>
    /// 重写数据绑定-根据状态返回控件的显示隐藏
    /// </summary>
    public class VisibilityByStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing state or code hides the control instead of failing the binding.
            if (parameter == null || value == null)
                return Visibility.Collapsed;

            try
            {
                // The unboxing cast throws for a value that is not a boxed eUIState or its
                // underlying int; the catch below turns that into Collapsed.
                eUIState tmp_State = (eUIState)value;
                // The code is compared as text, so a XAML ConverterParameter of 4 matches case
                // "4". For example, Fixing with "4" gives Visible, while Fixing with "0" gives
                // Collapsed.
                switch (parameter.ToString())
                {
                    //类型 1. 扫描完成后显示
                    case "0":
                        return tmp_State == eUIState.ScanCompleted ? Visibility.Visible : Visibility.Collapsed;
                    //2. 修复完成或中断完成后显示
                    case "1":
                        // Code "1" shows the control for either of two end states, fix completed
                        // or cancel completed.
                        return (tmp_State == eUIState.FixedCompleted || tmp_State == eUIState.CanceCompleted) ? Visibility.Visible : Visibility.Collapsed;
                    //3. 错误状态时显示
                    case "3":
                        return tmp_State == eUIState.Abnormal ? Visibility.Visible : Visibility.Collapsed;
                    //4. 显示修复 过程中
                    case "4":
                        return tmp_State == eUIState.Fixing ? Visibility.Visible : Visibility.Collapsed;
                    // Code "2" and any other unlisted code fall through to the final Collapsed.
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }


            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are supported; a two-way binding would throw here.
            throw new NotSupportedException();
        }
    }
}
