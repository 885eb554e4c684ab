/*
 * Shows a topmost popup in the bottom-right corner of the work area that queues cloud messages
 * newest first and displays the head item's title and description. AddNotify pushes messages to
 * the front, refreshes the title and text, and fades the window in. The Next button and a click on
 * the text pop the head so the following item shows. NotifyItems is the shared state, and index 0
 * is the item on display. When the window is created with timerEnable, an 8-second timer closes it
 * unless the mouse is over it.
 */
using PC.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DormeDor
{
    /// <summary>
    /// Converts a bound value to an IsEnabled flag.
    /// </summary>
    public class TextToIsEnabled : IValueConverter
    {
        /// <summary>
        /// Null, empty, "0" and "-" give false; any other text, such as "3", gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()) || value.ToString() == "0" || value.ToString() == "-")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes the value back unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    public class CloudMsg
    {
        public int type { get; set; }
        public string description { get; set; }
        public string title { get; set; }
        public string url { get; set; }
    }
    public partial class WinCloudNotifyUI : Window
    {
        /// <summary>
        /// Places the window 5 px from the right edge of the work area; for example, a width of
        /// 1920 and a window width of 300 give 1615.
        /// </summary>
        private double LeftValue
        {
            get
            {
                double widthValue = System.Windows.SystemParameters.WorkArea.Width;
                return widthValue - this.Width - 5;
            }
        }
        /// <summary>
        /// Places the window 5 px above the bottom of the work area, which usually excludes the
        /// taskbar.
        /// </summary>
        private double TopValue
        {
            get
            {
                double heightValue = System.Windows.SystemParameters.WorkArea.Height;
                return heightValue - this.Height - 5;
            }
        }
        private System.Timers.Timer timer;
        /// <summary>
        /// When false, WhileCheck never starts the timer, so the popup stays until it is closed.
        /// </summary>
        protected bool timerEnable = false;

        private List<CloudMsg> NotifyItems { get; set; }

        public WinCloudNotifyUI(bool timerEnable = false)
        {
            InitializeComponent();
            NotifyItems = new List<CloudMsg>();
            this.timerEnable = timerEnable;
            this.Topmost = true;
            this.WindowStartupLocation = WindowStartupLocation.Manual;
            // Top and Left are set here because the window uses manual startup placement.
            this.Top = TopValue;
            this.Left = LeftValue;
            Loaded += NotifyWindow_Loaded;

            this.img.Source = PC.Common.ImageSourceHelper.GetImageSource(PC.Common.YSClient.OEMConfig.TitleImgUrl);
        }

        /// <summary>
        /// Wires up the mouse, drag and close handlers, then hides the window until the first
        /// AddNotify shows it.
        /// </summary>
        void NotifyWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.MouseEnter += (a, d) =>
            {
                // Hovering stops the countdown so the popup does not close while being read.
                DisposeTimer();
            };

            this.MouseLeave += (a, d) =>
            {
                // Leaving the window starts a fresh 8-second countdown rather than resuming the
                // old one.
                WhileCheck();
            };

            this.BgTitle.MouseMove += (ws, we) =>
            {
                if (we.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            };

            this.btnClose.Click += (ws, we) =>
            {
                CloseWindow();
            };

            //set invisible
            this.Visibility = Visibility.Hidden;
        }
        protected void WhileCheck()
        {
            // Drops any running timer first, so repeated calls never leave two countdowns running.
            DisposeTimer();
            if (!timerEnable)
            {
                return;
            }
            timer = new System.Timers.Timer();
            timer.Interval = 8000;
            timer.Elapsed += (a, d) =>
            {
                // Elapsed runs on a thread-pool thread, so the close is marshalled to the UI
                // thread through the Dispatcher.
                DisposeTimer();
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CloseWindow();
                }));
            };
            timer.Start();
        }

        protected void DisposeTimer()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Close();
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Hide and Close run only after the fade-out storyboard completes.
        /// </summary>
        public void CloseWindow()
        {
            var eToHide = this.Resources["Storyboard2"] as System.Windows.Media.Animation.Storyboard;
            eToHide.Completed += (ws, we) =>
            {
                this.Hide();
                this.Close();
            };
            eToHide.Begin();
        }

        /// <summary>
        /// Only the first call while hidden animates the window in; later messages only update its
        /// content.
        /// </summary>
        protected void ShowWindow()
        {
            if (this.Visibility == Visibility.Visible)
            {
                return;
            }
            WhileCheck();
            this.Visibility = Visibility.Visible;
            this.Topmost = true;
            var eIn = this.Resources["Storyboard1"] as System.Windows.Media.Animation.Storyboard;
            eIn.Begin();
        }

        /// <summary>
        /// Wraps a single message so that both overloads share one insertion path.
        /// </summary>
        public void AddNotify(CloudMsg param)
        {
            if (param == null)
            {
                return;
            }
            AddNotify(new List<CloudMsg> { param });
        }

        public void AddNotify(List<CloudMsg> param)
        {
            if (param == null || param.Count == 0)
            {
                return;
            }
            // When the list holds exactly 50 items, the oldest is dropped; 50 items plus 1 new
            // message leaves 50.
            if (NotifyItems.Count == 50)
            {
                NotifyItems.RemoveAt(49);
            }
            // The new messages go to the front, so the newest is shown first.
            NotifyItems.InsertRange(0, param);
            SetNextButton();
            SetText();
            ShowWindow();
        }

        /// <summary>
        /// Builds a new document holding one gray, clickable run with the head item's description;
        /// clicking it acts like the detail button.
        /// </summary>
        private void SetText()
        {
            if (NotifyItems.Count > 0)
            {
                Paragraph paragraph = new Paragraph();
                Run run = new Run(NotifyItems[0].description) { Cursor = Cursors.Hand, Foreground = Brushes.Gray };
                run.MouseLeftButtonDown += (ws, we) =>
                {
                    btnQueryDetail_Click(null, null);
                };
                paragraph.Inlines.Add(run);
                FlowDocument myFlowDoc = new FlowDocument();
                myFlowDoc.Blocks.Add(paragraph);
                this.richTB.Document = myFlowDoc;
            }
        }

        private void SetNextButton()
        {
            if (NotifyItems.Count > 1)
            {
                // With more than one item, the count is appended; a title "Update" with 3 items
                // shows "Update(3条)".
                txtTitle.Text = string.Format("{0}({1}条)", NotifyItems[0].title, NotifyItems.Count);
                this.btnNext.Visibility = Visibility.Visible;
            }
            else
            {
                txtTitle.Text = NotifyItems[0].title;
                this.btnNext.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Type 1 opens the URL directly. Other types first fetch a temporary token and append it
        /// as sign, using &amp; when the URL already has a query, so "a?x=1" becomes
        /// "a?x=1&amp;sign=T".
        /// </summary>
        private void btnQueryDetail_Click(object sender, RoutedEventArgs e)
        {
            if (NotifyItems.Count > 0)
            {
                if (NotifyItems[0].type == 1)
                {
                    Resource.OpenBrower(NotifyItems[0].url);
                }
                else
                {
                    Resource.GetTempToken((token) =>
                    {
                        if (!string.IsNullOrWhiteSpace(token))
                        {
                            if (NotifyItems[0].url.Contains("?"))
                            {
                                Resource.OpenBrower(NotifyItems[0].url + "&sign=" + token);
                            }
                            else
                            {
                                Resource.OpenBrower(NotifyItems[0].url + "?sign=" + token);
                            }
                        }
                    });
                }
                // The last item closes the popup; otherwise the queue advances to the next
                // message.
                if (NotifyItems.Count == 1)
                {
                    CloseWindow();
                }
                else
                {
                    btnNext_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Drops the head item and redraws the title and text for the new head; any exception, such
        /// as indexing an empty list, is swallowed.
        /// </summary>
        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                NotifyItems.RemoveAt(0);
                SetNextButton();
                SetText();
            }
            catch { }
        }
    }
}
