/*
 * Extension that gives where a control's top-left corner lies in another element's coordinate
 * space, by translating the origin point with TranslatePoint.
 */
using System.Windows;

namespace PC.Common
{
    public static class PointHelper
    {
        /// <summary>
        /// 获取相对偏移一个控件的某个点
        /// </summary>
        /// <param name="childUI">子控件</param>
        /// <param name="parentUI">父控件</param>
        /// <returns>相对偏移的某个点</returns>
        public static Point getRelativePoint(this UIElement childUI,UIElement parentUI)
        {
            return childUI.TranslatePoint(new Point(0,0), parentUI);
        }
    }
}
