using System;

namespace Valnenix.PowerControls.Controls
{
    /// <summary>
    /// Extension methods on DateTime class<see cref="DateTime"/>
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Truncates the millisecond portion of this DateTime.
        /// </summary>
        /// <param name="time">Time expressed in DateTime format</param>
        /// <returns>New DateTime object with truncated time of milliseconds</returns>
        public static DateTime TruncateMilliseconds(this DateTime time)
        {
            // Rebuilds from components so milliseconds and any smaller ticks are dropped, while
            // Kind is kept so UTC/local meaning is unchanged.
            return new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, time.Kind);
        }
    }
}
