/*
 * Holds a width and height pair whose setters clamp at zero. Each setter calls OnPropertyChanged
 * with the property's name when the assigned value differs from the stored one.
 */
namespace PC.Common
{
    public class SizeEx : BaseVO
    {
        private double width;
        /// <summary>
        /// 宽度（不小于0）
        /// </summary>
        public double Width
        {
            get { return width; }
            set
            {
                if (width != value)
                {
                    width = value;
                    // Zero and negative values both end as 0d: assigning -3.5 stores 0, while 120
                    // stays 120.
                    width = width <= 0d ? 0d : width;
                    OnPropertyChanged("Width");
                }
            }
        }

        private double height;
        /// <summary>
        /// 高度（不小于0）
        /// </summary>
        public double Height
        {
            get { return height; }
            set
            {
                if (height != value)
                {
                    height = value;
                    height = height <= 0d ? 0d : height;
                    OnPropertyChanged("Height");
                }
            }
        }
    }
}
