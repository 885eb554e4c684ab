/*
 * Carries one JListBoxEx button action to handlers: the control's Name, an optional Value, and the
 * originating sender and routed args.
 */
using System;
using System.Windows;

namespace PC.Controls
{
    /// <summary>
    /// JListBoxEx事件
    /// </summary>
    public class JListBoxExEventArgs : EventArgs
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public object Sender { get; set; }

        public RoutedEventArgs Args { get; set; }
    }
}
