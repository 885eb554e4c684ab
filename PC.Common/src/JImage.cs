/*
 * An Image control whose picture is set by assigning a URL string to ImageUrl. Each change of
 * ImageUrl queues work on the control's Dispatcher that clears Source and, for a non-empty URL,
 * takes the shared cached frame from ImageSourceHelper; load errors are logged through ClientLog
 * instead of being thrown. Dispose only queues clearing Source and leaves the cached frame in
 * place.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PC.Common
{
    [Localizability(LocalizationCategory.None, Readability = Readability.Unreadable)]
    public class JImage : Image, IDisposable
    {
        public static readonly DependencyProperty ImageUrlProperty =
       DependencyProperty.Register("ImageUrl", typeof(string), typeof(JImage), new PropertyMetadata(OnImageUrlPropertyChanged));
        public string ImageUrl
        {
            get { return (string)GetValue(ImageUrlProperty); }
            set { SetValue(ImageUrlProperty, value); }
        }

        private static void OnImageUrlPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var tmp_img = sender as JImage;
            if (tmp_img == null)
            {
                return;
            }
            tmp_img.setImageSource();
        }

        public JImage()
        {
            SnapsToDevicePixels = true;
            System.Windows.Media.TextOptions.SetTextRenderingMode(this, System.Windows.Media.TextRenderingMode.ClearType);
            System.Windows.Media.TextOptions.SetTextFormattingMode(this, System.Windows.Media.TextFormattingMode.Display);
            System.Windows.Media.TextOptions.SetTextHintingMode(this, System.Windows.Media.TextHintingMode.Fixed);
        }

        private void setImageSource()
        {
            // BeginInvoke defers the update, so Source changes after the property change handler
            // returns, not during it.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Source is cleared first so that an empty URL, or one that fails to load,
                    // leaves no picture from the previous URL.
                    Source = null;
                    if (!string.IsNullOrEmpty(ImageUrl))
                    {
                        Source = ImageSourceHelper.GetImageSource(ImageUrl);
                    }
                }
                catch (Exception ex)
                {
                    ClientLog.ConsoleLog(ex);
                }
            }));
        }

        public void Dispose()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Source = null;
            }));
        }
    }

}
