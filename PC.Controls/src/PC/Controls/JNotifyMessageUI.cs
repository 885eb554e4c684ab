/*
 * Shows a log message as read-only rich text in which IP addresses and file paths become clickable
 * links. Setting Content rebuilds panelContent through setDesc, which uses Resource.SplitLog to
 * cut the text into LogInfoVO pieces. Clicking an IP link opens a black/white list dialog, and
 * clicking a file link opens a settings dialog. Both dialogs are built for the machine found
 * through MachineId and owned by the window that contains ParentUI. OnShowDialogChanged reports
 * true before each dialog call and false after it.
 */
using PC.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Documents;

namespace PC.Controls
{
    /// <summary>
    /// 消息通知UI
    /// </summary>
    public partial class JNotifyMessageUI : UserControl
    {
        /// <summary>
        /// 当显示对话框
        /// </summary>
        public event EventHandlerEx OnShowDialogChanged;

        /// <summary>
        /// Key passed to Resource.GetMachineInfo to find the server; while it is empty, link clicks
        /// do nothing.
        /// </summary>
        public static readonly DependencyProperty MachineIdProperty = DependencyProperty.Register("MachineId", typeof(string), typeof(JNotifyMessageUI));

        /// <summary>
        /// 服务器标示符
        /// </summary>
        public string MachineId
        {
            get { return (string)GetValue(MachineIdProperty); }
            set { SetValue(MachineIdProperty, value); }
        }
       
        /// <summary>
        /// Raw log text; every change rebuilds the displayed content through
        /// OnContentPropertyChanged and setDesc.
        /// </summary>
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(string), typeof(JNotifyMessageUI), new PropertyMetadata(OnContentPropertyChanged));
        public string Content
        {
            get { return (string)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        protected static void OnContentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            JNotifyMessageUI Me = sender as JNotifyMessageUI;
            Me.setDesc();
        }

        /// <summary>
        /// Used only to find the owner window for the dialogs; while it is null, link clicks do
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty ParentUIProperty = DependencyProperty.Register("ParentUI", typeof(UIElement), typeof(JNotifyMessageUI));
        public UIElement ParentUI
        {
            get { return (UIElement)GetValue(ParentUIProperty); }
            set { SetValue(ParentUIProperty, value); }
        }

        public JNotifyMessageUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置为黑白名单功能
        /// </summary>
        private void SettingBlackList(string ip)
        {
            // Three checks run in order (MachineId set, machine info found, owner window found),
            // and the click silently does nothing if any of them fails.
            if (String.IsNullOrEmpty(this.MachineId))
            {
                return;
            }

            MachineInfo info = Resource.GetMachineInfo(this.MachineId);
            if (info == null)
            {
                return;
            }

            Window parent = null;
            if (this.ParentUI != null)
            {
                parent = Resource.GetWindow(this.ParentUI as FrameworkElement);
            }
            if (parent == null)
            {
                return;
            }

            // The clicked keyword and the resolved machine are handed to the dialog content.
            JLogIPSingleSetting ctrl = new JLogIPSingleSetting() { IPAddress = ip, Server = info };

            if (OnShowDialogChanged != null)
            {
                // The true/false pair brackets the ShowSubDialog call, and both are skipped when
                // there is no subscriber.
                OnShowDialogChanged(true);
            }
           
            DialogHelper.ShowSubDialog(ctrl, "设置黑白名单", parent, false);
           
            if (OnShowDialogChanged != null)
            {
                OnShowDialogChanged(false);
            }
        }

        /// <summary>
        /// 打开文件管理
        /// </summary>
        /// <param name="filePath">文件路径</param>
        private void SettingFile(string filePath)
        {
            // Same check chain as SettingBlackList; only the dialog content (JLogFileSetting with
            // the clicked path) and its title differ.
            if (String.IsNullOrEmpty(this.MachineId))
            {
                return;
            }
            MachineInfo info = Resource.GetMachineInfo(this.MachineId);
            if (info == null)
            {
                return;
            }

            Window parent = null;
            if (this.ParentUI != null)
            {
                parent = Resource.GetWindow(this.ParentUI as FrameworkElement);
            }
            if (parent == null)
            {
                return;
            }

            JLogFileSetting ctrl = new JLogFileSetting() { FilePath = filePath, Server = info };

            if (OnShowDialogChanged != null)
            {
                OnShowDialogChanged(true);
            }
            
            DialogHelper.ShowSubDialog(ctrl, "设置", parent, false);
            
            if (OnShowDialogChanged != null)
            {
                OnShowDialogChanged(false);
            }

        }

        /// <summary>
        /// 设置内容
        /// </summary>
        private void setDesc()
        {
            // Empty content clears the panel and leaves it blank, with no placeholder.
            if (String.IsNullOrEmpty(this.Content))
            {
                this.panelContent.Children.Clear();
                return;
            }

            List<LogInfoVO> logs = Resource.SplitLog(this.Content);
            // A null result from SplitLog is treated as an empty list of pieces.
            if (logs == null)
            {
                logs = new List<LogInfoVO>();
            }

            //**过滤空**
            logs.RemoveAll(A => { return A == null; });

            // When SplitLog returned nothing or only nulls, the old content is replaced by a
            // single gray placeholder TextBlock.
            if (logs.Count == 0)
            {
                this.panelContent.Children.Clear();
                this.panelContent.Children.Add(new TextBlock()
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Foreground = new SolidColorBrush(Colors.Gray),
                    Margin = new Thickness(10, 5, 0, 0)
                });
            }
            else
            {
                //格式化数据
                Paragraph pp = new Paragraph();
                foreach (LogInfoVO info in logs)
                {
                    // IP pieces are tested before file pieces, so a piece flagged as both becomes
                    // a black/white list link.
                    if (info.IsIPAddress)
                    {
                        Underline ui = new Underline();
                        ui.Foreground = new SolidColorBrush(Color.FromRgb(12, 110, 185));
                        ui.Cursor = Cursors.Hand;
                        // The keyword is stored in Tag and read back from the clicked Underline,
                        // so the dialog receives exactly the text the link shows.
                        ui.Tag = info.KeyWord;
                        ui.MouseLeftButtonDown += (ws, we) =>
                        {
                            //**设置黑白名单**
                            this.SettingBlackList((ws as Underline).Tag.ToString());
                        };
                        ui.Inlines.Add(info.KeyWord);

                        pp.Inlines.Add(ui);
                    }
                    else if (info.IsFile)
                    {
                        Underline ui = new Underline();
                        ui.Foreground = new SolidColorBrush(Color.FromRgb(12, 110, 185));
                        ui.Cursor = Cursors.Hand;
                        ui.Tag = info.KeyWord;
                        ui.MouseLeftButtonDown += (ws, we) =>
                        {
                            this.SettingFile((ws as Underline).Tag.ToString());
                        };
                        ui.Inlines.Add(info.KeyWord);

                        pp.Inlines.Add(ui);
                    }
                    else
                    {
                        // Plain pieces are added as unstyled text, keeping their order between the
                        // links.
                        pp.Inlines.Add(info.KeyWord);
                    }
                }

                FlowDocument fd = new FlowDocument();
                // The page is 10 units narrower than the control so text wraps inside it; for
                // example, a control 300 wide gives a page 290 wide.
                fd.PageWidth = this.Width - 10;
                fd.Blocks.Add(pp);

                RichTextBox rich = new RichTextBox();
                rich.Margin = new Thickness(0, 3, 0, 0);
                rich.BorderThickness = new Thickness(0);
                rich.HorizontalAlignment = HorizontalAlignment.Stretch;
                rich.VerticalAlignment = VerticalAlignment.Stretch;
                // Read-only, with no context menu, no border and a transparent background, so the
                // text reads like a label inside the panel.
                rich.IsReadOnly = true;
                rich.ContextMenu = null;
                rich.Cursor = Cursors.Arrow;
                rich.Background = new SolidColorBrush(Colors.Transparent);
                rich.Document = fd;

                // The panel is cleared before adding, so only one rendering of Content is shown at
                // a time.
                this.panelContent.Children.Clear();
                this.panelContent.Children.Add(rich);
            }
        }
    }
}
