/*
 * A one-way converter from an eRiskType value to the pack URI string of a matching icon under
 * Images/other. Five risk types map to their own image. Other values, a null value, or a boxed
 * value of an incompatible type give an empty string, because the cast failure is caught and the
 * initial value is returned.
 */
namespace DormeDor.ServerPage
{
    using System;
    using System.Windows.Data;

    /// <summary>
    /// 风险值转图片
    /// </summary>
    public class RiskImgConvert : IValueConverter
    {
        #region IValueConverter 成员
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returned unchanged when no case matches or the cast throws.
            string imgpath = "";
            try
            {
                eRiskType riskType = (eRiskType)value;

                switch (riskType)
                {
                    case eRiskType.Risk:
                        imgpath = "pack://application:,,,/Images/other/img_risk.png";
                        break;
                    case eRiskType.Prompt:
                        imgpath = "pack://application:,,,/Images/other/img_prompt.png";
                        break;
                    case eRiskType.Safety:
                        imgpath = "pack://application:,,,/Images/other/img_safe.png";
                        break;
                    case eRiskType.Ignore:
                        imgpath = "pack://application:,,,/Images/other/img_ign.png";
                        break;
                    case eRiskType.Insulate:
                        imgpath = "pack://application:,,,/Images/other/img_reset.png";
                        break;
                }

                // 返回图片
                return imgpath;
            }
            catch (Exception)
            {
                return imgpath;
            }
        }

        /// <summary>
        /// ConvertBack is unsupported and throws, so only one-way bindings can use this converter.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
