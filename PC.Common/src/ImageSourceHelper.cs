/*
 * Caches decoded images by URL string so that repeated requests for the same URL share one
 * BitmapFrame. GetImageSource returns null for a null or empty URL, then under LockObj returns a
 * cached frame or loads a new one through ReadUrl_BitmapFrame and ReadOther_BitmapFrame. A failed
 * load returns null and is not cached, so the next request for that URL tries again. No code here
 * removes entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace PC.Common
{
    public static class ImageSourceHelper 
    {
        /// <summary>
        /// Keys are compared exactly, so URLs that differ only in letter case or slashes are cached
        /// as separate entries.
        /// </summary>
        private static Dictionary<string, BitmapFrame> tmp_dic;

        private static object LockObj = new object();

        public static BitmapFrame GetImageSource(string url)
        {
            if (tmp_dic == null)
            {
                tmp_dic = new Dictionary<string, BitmapFrame>();
            }

            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            lock (LockObj)
            {
                if (tmp_dic.ContainsKey(url))
                {
                    return tmp_dic[url];
                }

                BitmapFrame tmp_new_img = ReadUrl_BitmapFrame(url);
                if (tmp_new_img == null)
                {
                    return tmp_new_img;
                }
                tmp_dic.Add(url, tmp_new_img);
                return tmp_dic[url];
            }
        }

       

        private static BitmapFrame ReadUrl_BitmapFrame(string url)
        {
            BitmapFrame tmp_img = null;
            if (string.IsNullOrEmpty(url))
            {
                return tmp_img;
            }

            tmp_img = ReadOther_BitmapFrame(url);
            if (tmp_img != null)
            {
                return tmp_img;
            }

            return null;
        }

        private static BitmapFrame ReadOther_BitmapFrame(string url)
        {
            BitmapFrame tmp_img = null;
            try
            {
                // RelativeOrAbsolute lets the Uri constructor accept either a relative path or an
                // absolute URI.
                tmp_img = BitmapFrame.Create(new Uri(url, UriKind.RelativeOrAbsolute));
                if (tmp_img != null)
                {
                    return tmp_img;
                }

                tmp_img = BitmapFrame.Create(new Uri(url, UriKind.Relative));
                if (tmp_img != null)
                {
                    return tmp_img;
                }

                tmp_img = BitmapFrame.Create(new Uri(url, UriKind.Absolute));
                if (tmp_img != null)
                {
                    return tmp_img;
                }

                return null;
            }
            catch
            {
                // Any exception from building the Uri or decoding the image becomes a null result.
                return null;
            }
        }
    }
}
