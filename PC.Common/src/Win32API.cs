/*
 * Reads the mouse cursor position through the user32 GetCursorPos call and returns it as a WPF
 * Point holding the screen coordinates exactly as GetCursorPos gives them, with no conversion to
 * WPF units.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.InteropServices;


namespace PC.Common
{
    public static class Win32API
    {
        /// <summary>
        /// Sequential layout of two 32-bit ints, matching the point structure that GetCursorPos
        /// fills in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32_PointEx
        {
            public Int32 X;
            public Int32 Y;

            public Win32_PointEx(Int32 x, Int32 y)
            {
                X = x;
                Y = y;
            }
        }

        [DllImport("user32.dll", EntryPoint = "GetCursorPos", CharSet = CharSet.Auto)]
        static extern bool GetCursorPos(out Win32_PointEx pt);

        public static Point GetMousePoint()
        {
            Win32_PointEx w32ps;
            w32ps = new Win32_PointEx();

            GetCursorPos(out w32ps);

            var point = new Point();
            point.X = w32ps.X;
            point.Y = w32ps.Y;

            return point;
        }
    }
}
