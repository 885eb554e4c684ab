using System;
using System.Windows;
using System.Windows.Media;

namespace PC.Controls
{
    /// <summary>
    /// 数独的一个点: JSudoku reads Tag as the dot's key and sets IsChecked while a stroke joins it.
    /// The dot is drawn by the element itself, so mouse events over it have this element as Source.
    /// </summary>
    public class JUnitSudoku : FrameworkElement
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(JUnitSudoku), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A checked dot takes the stroke colour of the lines; an unchecked one stays hollow.
            Brush fill = this.IsChecked ? (Application.Current.Resources["ControlNormalBrush"] as Brush ?? Brushes.SteelBlue) : Brushes.Transparent;
            double radius = Math.Max(0, Math.Min(this.ActualWidth, this.ActualHeight) / 2 - 1);
            drawingContext.DrawEllipse(fill, new Pen(Brushes.Gray, 2), new Point(this.ActualWidth / 2, this.ActualHeight / 2), radius, radius);
        }
    }
}
