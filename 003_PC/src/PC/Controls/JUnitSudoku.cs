using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PC.Controls
{
    /// <summary>
    /// 数独的一个点: JSudoku reads Tag as the dot's key and sets IsChecked while a stroke joins it.
    /// </summary>
    public class JUnitSudoku : UserControl
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool), typeof(JUnitSudoku), new PropertyMetadata(false, OnIsCheckedPropertyChanged));

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private static void OnIsCheckedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            JUnitSudoku objSudo = sender as JUnitSudoku;
            // A checked dot takes the stroke colour of the lines; an unchecked one stays hollow.
            objSudo.dot.Fill = (bool)e.NewValue ? (Application.Current.Resources["ControlNormalBrush"] as Brush ?? Brushes.SteelBlue) : Brushes.Transparent;
        }

        private readonly Ellipse dot = new Ellipse { Stroke = Brushes.Gray, StrokeThickness = 2, Fill = Brushes.Transparent };

        public JUnitSudoku()
        {
            this.Content = this.dot;
        }
    }
}
