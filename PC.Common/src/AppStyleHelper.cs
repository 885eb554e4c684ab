/*
 * Applies the skin named by YSClient.OEMConfig.StyleUrl to the application's merged resource
 * dictionaries. It returns early when no style is configured or when a dictionary whose source
 * already contains that name is loaded. Otherwise it loads the new dictionary first, and only then
 * removes every Style_*.xaml dictionary and adds the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PC.Common
{
    /// <summary>
    /// 皮肤Helper
    /// </summary>
   public static  class AppStyleHelper
    {
        /// <summary>
        /// 设置启动皮肤
        /// </summary>
        /// <returns></returns>
        public static void SetAppSyle()
        {
          
            //未设置当前皮肤
            if (YSClient.OEMConfig == null || string.IsNullOrEmpty(YSClient.OEMConfig.StyleUrl))
            {
                return;
            }

            

            var listStyle = Application.Current.Resources.MergedDictionaries.Where(A => A.Source.OriginalString.ToLower().Contains(YSClient.OEMConfig.StyleUrl.ToLower())).ToList();
            //存在
            if (listStyle != null && listStyle.Count > 0)
            {
                return;
            }
            //不存在,需添加
            ResourceDictionary rd = null;

            try
            {
                // Builds a relative pack URI into this assembly's Style folder, e.g. StyleUrl
                // "Style_Blue.xaml" gives "/PC.Common;component/Style/Style_Blue.xaml". Setting
                // Source loads the file, so a missing or unreadable file throws here and the catch
                // swallows it.
                string uri = "/PC.Common;component/Style/" + YSClient.OEMConfig.StyleUrl;
                rd = new ResourceDictionary() { Source = new Uri(uri, UriKind.Relative) };

            }
            catch { }

            // Returning before the removal keeps the current skin in place when the new one failed
            // to load.
            if (rd == null) { return; }

            //移除已有的风格资源文件
            listStyle = Application.Current.Resources.MergedDictionaries.Where(A => A.Source.OriginalString.ToLower().Contains("Style_".ToLower()) && A.Source.OriginalString.ToLower().Contains(".xaml".ToLower())).ToList();
            if (listStyle != null && listStyle.Count > 0)
            {
                foreach (var item in listStyle)
                {
                    Application.Current.Resources.MergedDictionaries.Remove(item);
                }
            }

            Application.Current.Resources.MergedDictionaries.Add(rd);

        }
    }
}
