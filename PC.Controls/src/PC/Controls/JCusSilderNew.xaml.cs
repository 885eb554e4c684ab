/*
 * Shows a four-step protection-level slider and reports which step the user clicked. Loading wires
 * a mouse-down handler onto each of the four step paths and resets the view. A click raises
 * OnProtectLevelChanged with the clicked path's Tag, and listeners are stored in one delegate
 * field that add and remove update without locks.
 */
using PC.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace PC.Controls
{
    public partial class JCusSilderNew : UserControl
    {
        private bool isInit { get; set; }

        /// <summary>
        /// Backing delegate for OnProtectLevelChanged, holding every subscribed handler combined
        /// into one.
        /// </summary>
        private EventHandlerEx cb;
        public event EventHandlerEx OnProtectLevelChanged
        {
            add
            {
                // Lock-free subscribe: combine onto a snapshot, and CompareExchange stores the
                // result only if cb still equals that snapshot; otherwise it loops with the newer
                // value, so concurrent adds are not lost.
                EventHandlerEx lastEvt = cb, tmpEvt;
                do
                {
                    tmpEvt = lastEvt;
                    EventHandlerEx newEvt = (EventHandlerEx)Delegate.Combine(tmpEvt, value);
                    lastEvt = System.Threading.Interlocked.CompareExchange(ref cb, newEvt, tmpEvt);
                } while (lastEvt != tmpEvt);
            }
            remove
            {
                // Same retry loop as add, using Delegate.Remove on the snapshot instead of
                // Combine.
                EventHandlerEx lastEvt = cb, tmpEvt;
                do
                {
                    tmpEvt = lastEvt;
                    EventHandlerEx newEvt = (EventHandlerEx)Delegate.Remove(tmpEvt, value);
                    lastEvt = System.Threading.Interlocked.CompareExchange(ref cb, newEvt, tmpEvt);
                } while (lastEvt != tmpEvt);
            }
        }

        public JCusSilderNew(string machineId)
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(JCusSilder_Loaded);
        }

        void JCusSilder_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree, so the flag stops
            // the click handlers from being attached twice.
            if (isInit) { return; }
            isInit = true;

            path3.MouseLeftButtonDown += new MouseButtonEventHandler(path_Click);
            path4.MouseLeftButtonDown += new MouseButtonEventHandler(path_Click);
            path5.MouseLeftButtonDown += new MouseButtonEventHandler(path_Click);
            path6.MouseLeftButtonDown += new MouseButtonEventHandler(path_Click);

            SetProtectLevelView();
        }

        void path_Click(object sender, MouseButtonEventArgs e)
        {
            if (cb == null)
            {
                return;
            }
            // The clicked path's Tag is the only argument listeners get, so each path's Tag
            // carries its level value.
            cb((sender as FrameworkElement).Tag);
        }

        /// <summary>
        /// 设置保护等级的UI
        /// </summary>
        public void SetProtectLevelView()
        {
            // Resets to the off state: a fixed label, all four step strokes gray, path2 collapsed
            // to zero width, path7 at zero margin and given path3's tooltip text.
            this.txtLevelMsg.Text = "关闭";
            this.path3.Stroke = new SolidColorBrush(Colors.Gray);
            this.path4.Stroke = new SolidColorBrush(Colors.Gray);
            this.path5.Stroke = new SolidColorBrush(Colors.Gray);
            this.path6.Stroke = new SolidColorBrush(Colors.Gray);
            this.path2.Width = 0;
            this.path7.Margin = new Thickness(0, 0, 0, 0);
            ToolTipService.SetToolTip(this.path7, this.path3.ToolTip.ToString());
        }
    }
}
