using System.Windows.Media.Imaging;

namespace PC.Common
{
    /// <summary>
    /// One home-page tile. The type values are 0 for text only, 1 for a picture without text, and 2
    /// for a picture with text.
    /// </summary>
    public class FirstPageModel
    {

        /// <summary>
        /// 类型 0说明文字 1不带说明文字的图片 2带说明文字的图片
        /// </summary>
        public int type { get; set; }


        /// <summary>
        /// 图片
        /// </summary>
        public string imgUrl { get; set; }

        /// <summary>
        /// 图片名称
        /// </summary>
        public string imgName { get; set; }

        /// <summary>
        /// 点击图片访问的链接
        /// </summary>
        public string clickUrl { get; set; }

        public string title { get; set; }

        public string desc { get; set; }

        public int status { get; set; }

        public int sortNum { get; set; }

        /// <summary>
        /// Holds an image separate from imgUrl. Nothing here fills it.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage imageSource { get; set; }
    }


}
