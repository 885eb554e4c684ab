/*
 * Formats a TimeSpan's hours, minutes and seconds as two-digit fields, e.g. 1:05:09 gives
 * "01h:05m:09s"; whole days are dropped.
 */
using System;

namespace Valnenix.PowerControls.Controls
{
    public class CommonStringFormater
    {
        public static string FormatTime(TimeSpan time)
        {
            int hours = time.Hours;
            int minutes = time.Minutes;
            int seconds = time.Seconds;
            return String.Format("{0}h:{1}m:{2}s", hours.ToString("D2"), minutes.ToString("D2"), seconds.ToString("D2"));
        }
    }
}
