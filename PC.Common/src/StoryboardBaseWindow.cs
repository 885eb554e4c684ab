/*
 * Window base that plays an opening storyboard on first load and delays closing until a closing
 * storyboard finishes. OnClosing cancels the first close request and runs the animation. It then
 * hides the window and calls Close again with isExecCloseStoryBoard set, so the second pass closes
 * for real. The DialogResult seen on the first pass is saved and reapplied on the second.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace PC.Common
{

    public class StoryboardBaseWindow : BaseWindow
    {
        /// <summary>
        /// When true, OnClosing skips the animation. It is set by CloseEx and by the storyboard's
        /// completion handler.
        /// </summary>
        protected bool isExecCloseStoryBoard = false;

        private bool? dialogResultEx = null;
        /// <summary>
        /// Guards the Loaded handler so the opening logic runs only on the first Loaded event.
        /// </summary>
        private bool ii = false;
        public StoryboardBaseWindow()
        {
            if (Application.Current != null)
            {
                this.Style = Application.Current.Resources["StoryboardWindow"] as Style;
            }
            this.Loaded += StoryboardBaseWindow_Loaded;
        }

        private void StoryboardBaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (ii)
                return;
            ii = true;
            Storyboard storyboard_show = (Storyboard)StoryboardEx.getOpenStoryboard(this);
            if (storyboard_show == null)
            {
                // Without an opening storyboard, every TranslateTransform in the window's
                // transform group is set to an offset of 1,1 and nothing animates.
                if (VisualTransform is System.Windows.Media.TransformGroup)
                {
                    foreach (System.Windows.Media.Transform item in (VisualTransform as System.Windows.Media.TransformGroup).Children)
                    {
                        if (item is System.Windows.Media.TranslateTransform)
                        {
                            (item as System.Windows.Media.TranslateTransform).X = 1;
                            (item as System.Windows.Media.TranslateTransform).Y = 1;
                        }
                    }
                }
                return;
            }
            storyboard_show.Begin();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (isExecCloseStoryBoard)
            {
                if (DialogResult != dialogResultEx)
                {
                    DialogResult = dialogResultEx;
                }
                base.OnClosing(e);
                return;
            }
            // Saved here because the window really closes later, through a fresh Close call from
            // the completion handler.
            dialogResultEx = DialogResult;
            Storyboard storyboard_show = (Storyboard)StoryboardEx.getCloseStoryboard(this);
            if (storyboard_show == null)
            {
                base.OnClosing(e);
                return;
            }
            storyboard_show.Completed += (a, y) =>
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            isExecCloseStoryBoard = true;
                            storyboard_show = null;
                            this.Opacity = 0;
                            ShowInTaskbar = false;
                            this.Visibility = System.Windows.Visibility.Collapsed;
                            Close();
                        }));
                };
            storyboard_show.Begin();
            // Cancelling keeps the window open while the storyboard runs. The completion handler
            // hides the window and closes it.
            e.Cancel = true;
        }
        /// <summary>
        /// 关闭窗口.
        /// </summary>
        public void CloseEx()
        {
            isExecCloseStoryBoard = true;
            Close();
        }
    }

}
