/*
 * Shows protection statistics for one machine and rotates three panels with an upward scroll
 * animation. Load and unload start and stop the view model's timer and set isFocusLoaded, which
 * gates the rotation. A System.Timers timer ticks on a pool thread, stops itself and marshals the
 * animation to the dispatcher. The storyboard's Completed handler advances CurrentIndex and
 * restarts the timer, so each rotation comes 30 seconds after the previous animation ends.
 */
using PC.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Timers;

namespace PC.Controls
{
    public partial class JServerProtectUI : UserControl
    {
        #region Attribute
        /// <summary>
        /// Milliseconds: 30 * 1000 = 30000, one rotation every 30 seconds.
        /// </summary>
        private const int IntervalTime = 30 * 1000;

        private Timer timer { get; set; }
        /// <summary>
        /// Which panel is showing: 0 day, 1 sum, 2 today; it cycles 0→1→2→0.
        /// </summary>
        private int CurrentIndex { get; set; }
        private bool isInit { get; set; }
        private ServerProtectViewModel tmp_vm;
        private Storyboard storyboard;
        /// <summary>
        /// True only between Loaded and Unloaded; ticks that arrive while it is false are skipped.
        /// </summary>
        private bool isFocusLoaded = false;

        public JServerProtectUI(string machineId)
        {
            InitializeComponent();

            tmp_vm = ServerProtectViewModel.CreateInstance(machineId);
            this.DataContext = tmp_vm;

            Loaded += new RoutedEventHandler(JServerProtectUI_Loaded);
            // Skips pending ticks and stops the view model's timer while the control is off
            // screen.
            Unloaded += new RoutedEventHandler((e, s) =>
                {
                    isFocusLoaded = false;
                    tmp_vm.StopTimerCommand.Execute(null);
                });
        }

        void JServerProtectUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every load, before the once-only guard, so reloading resumes the view
            // model's timer.
            isFocusLoaded = true;
            tmp_vm.StartTimerCommand.Execute(null);
            if (isInit) { return; }
            isInit = true;

            // The rotation timer is created once and then reused across reloads.
            if (timer != null) { return; }

            timer = new Timer();
            timer.Interval = IntervalTime;

            timer.Elapsed += new ElapsedEventHandler((object by, ElapsedEventArgs @as) =>
            {
                // While unloaded the timer keeps running, and each later tick checks the flag
                // again.
                if (!isFocusLoaded)
                {
                    return;
                }
                // Stopped for the length of the animation; Completed starts it again.
                timer.Stop();
                // Elapsed runs on a pool thread, and the panels may only be touched on the UI
                // thread.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ExecStoryboard();
                }));

            });
            timer.Start();
        }
        #endregion

        private void ExecStoryboard()
        {
            FrameworkElement current = null;
            FrameworkElement next = null;
            // Picks the outgoing and incoming panels: 0 day→sum, 1 sum→today, 2 today→day.
            switch (CurrentIndex)
            {
                case 0:
                    current = panelProDay;
                    next = panelProSum;
                    break;
                case 1:
                    current = panelProSum;
                    next = panelProToday;
                    break;
                case 2:
                    current = panelProToday;
                    next = panelProDay;
                    break;
            }

            // Guards any index outside 0..2, where neither panel is set.
            if (current == null || next == null)
            {
                return;
            }

            if (storyboard == null)
            {
                storyboard = new Storyboard();
            }

            // Removes animations left from an earlier run before new ones are added.
            storyboard.Children.Clear();
            //向上滚动动画
            ThicknessAnimationUsingKeyFrames da0 = new ThicknessAnimationUsingKeyFrames();
            // Moves the outgoing panel up 28 px over one second.
            da0.KeyFrames.Add(new EasingThicknessKeyFrame(new Thickness() { Left=0,Right=0,Top=0,Bottom=0}));
            da0.KeyFrames.Add(new EasingThicknessKeyFrame(new Thickness() { Left=0,Right=0,Top=-28,Bottom=28}, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))));
            Storyboard.SetTarget(da0, current);
            Storyboard.SetTargetProperty(da0, new PropertyPath("(FrameworkElement.Margin)"));
            storyboard.Children.Add(da0);

            DoubleAnimationUsingKeyFrames da00 = new DoubleAnimationUsingKeyFrames();
            // Both keyframes sit at one second, so the outgoing panel ends fully transparent when
            // the scroll ends.
            da00.KeyFrames.Add(new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))));
            da00.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))));
            Storyboard.SetTarget(da00, current);
            Storyboard.SetTargetProperty(da00, new PropertyPath("(UIElement.Opacity)"));
            storyboard.Children.Add(da00);

            ThicknessAnimationUsingKeyFrames da1 = new ThicknessAnimationUsingKeyFrames();
            // Leaves the outgoing panel parked 28 px below, the start position for when it comes
            // back in.
            da1.KeyFrames.Add(new EasingThicknessKeyFrame(new Thickness() { Left=0,Right=0,Top=-28,Bottom=28}, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))));
            da1.KeyFrames.Add(new EasingThicknessKeyFrame(new Thickness() { Left=0,Right=0,Top=28,Bottom=-28}, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))));
            Storyboard.SetTarget(da1, current);
            Storyboard.SetTargetProperty(da1, new PropertyPath("(FrameworkElement.Margin)"));
            storyboard.Children.Add(da1);

            ThicknessAnimationUsingKeyFrames da2 = new ThicknessAnimationUsingKeyFrames();
            // Puts the incoming panel 28 px below at once, at time zero.
            da2.KeyFrames.Add(new EasingThicknessKeyFrame(new Thickness() { Left=0,Right=0,Top=28,Bottom=-28}, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            Storyboard.SetTarget(da2, next);
            Storyboard.SetTargetProperty(da2, new PropertyPath("(FrameworkElement.Margin)"));
            storyboard.Children.Add(da2);

            DoubleAnimationUsingKeyFrames da23 = new DoubleAnimationUsingKeyFrames();
            // Both keyframes are at time zero, so the incoming panel is fully opaque from the
            // start.
            da23.KeyFrames.Add(new EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            da23.KeyFrames.Add(new EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            Storyboard.SetTarget(da23, next);
            Storyboard.SetTargetProperty(da23, new PropertyPath("(UIElement.Opacity)"));
            storyboard.Children.Add(da23);

            ThicknessAnimationUsingKeyFrames da3 = new ThicknessAnimationUsingKeyFrames();
            // Slides the incoming panel from 28 px below to zero margin in one second, into the
            // place the outgoing one left.
            da3.KeyFrames.Add(new EasingThicknessKeyFrame(new Thickness() { Left=0,Right=0,Top=28,Bottom=-28}));
            da3.KeyFrames.Add(new EasingThicknessKeyFrame(new Thickness() { Left=0,Right=0,Top=0,Bottom=0}, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1))));
            Storyboard.SetTarget(da3, next);
            Storyboard.SetTargetProperty(da3, new PropertyPath("(FrameworkElement.Margin)"));
            storyboard.Children.Add(da3);


            // Advances the index with wraparound, for example 2 becomes 0. It drops the storyboard
            // so the next run builds a fresh one instead of adding more Completed handlers. It
            // then restarts the timer for the next 30-second wait.
            storyboard.Completed += new EventHandler((e, s) =>
            {
                CurrentIndex++;
                if (CurrentIndex > 2)
                {
                    CurrentIndex = 0;
                }
                storyboard = null;

                if (timer != null)
                {
                    timer.Start();
                }
            });

            storyboard.Begin();
        }
    }
}
