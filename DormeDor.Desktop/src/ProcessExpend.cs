using System;
using System.ComponentModel;
using System.Diagnostics;

namespace DormeDor.Desktop
{
    [DefaultEvent("Exited")]
    [MonitoringDescription("ProcessDesc")]
    [DefaultProperty("StartInfo")]
    public class ProcessExpend : Process
    {
        /// <summary>
        /// The exit poll is set up only if OnCloseing already has a handler when Start is called;
        /// handlers added afterwards are never raised. It starts after the process has started, so
        /// a failed start leaves no poll running.
        /// </summary>
        public bool Start()
        {
            bool flag = base.Start();

            if (OnCloseing != null)
            {
                execTimerFunc();
            }
            return flag;
        }

        [Browsable(true)]
        [MonitoringDescription("ProcessAssociated")]
        public event EventHandler OnCloseing;

        private System.Timers.Timer timer;
        /// <summary>
        /// Polls HasExited every 500 ms. The timer is disposed before OnCloseing is raised, so the
        /// event fires once, on a thread-pool thread.
        /// </summary>
        private void execTimerFunc()
        {
            DisposeTimer();

            timer = new System.Timers.Timer();
            timer.Interval = 500;
            timer.Elapsed += new System.Timers.ElapsedEventHandler((object send, System.Timers.ElapsedEventArgs arg) =>
            {
                if (!this.HasExited)
                {
                    return;
                }

                DisposeTimer();

                if (this.OnCloseing != null)
                {
                    this.OnCloseing.Invoke(this, new EventArgs());
                }
            });

            timer.Start();
        }

        private void DisposeTimer()
        {
            if (timer == null)
            {
                return;
            }

            try
            {
                timer.Stop();
                timer.Close();
                timer.Dispose();
                timer = null;
            }
            catch
            { 
            }
        }
    }
}
