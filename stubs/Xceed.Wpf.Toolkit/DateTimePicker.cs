// Stand-in for the Xceed WPF toolkit's DateTimePicker: a DatePicker with the toolkit's Value property
// (DateTime?). Picking a date changes the date part of Value and keeps its time of day.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A WPF DatePicker in this stub, which picks dates only, unlike the toolkit's DateTimePicker,
    /// an up-down control that also edits the time.
    /// </summary>
    public class DateTimePicker : DatePicker
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimePicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimePicker picker = (DateTimePicker)d;
            DateTime? value = (DateTime?)e.NewValue;
            DateTime? date = value.HasValue ? value.Value.Date : (DateTime?)null;
            if (picker.SelectedDate != date)
            {
                picker.SelectedDate = date;
            }
        }

        protected override void OnSelectedDateChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectedDateChanged(e);
            DateTime? old = Value;
            DateTime? value = SelectedDate.HasValue
                ? SelectedDate.Value.Date + (old.HasValue ? old.Value.TimeOfDay : TimeSpan.Zero)
                : (DateTime?)null;
            if (value != old)
            {
                Value = value;
            }
        }
    }
}
