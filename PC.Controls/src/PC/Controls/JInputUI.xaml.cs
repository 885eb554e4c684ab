/*
 * A dialog body with one watermarked text box: the constructor sets the watermark and width,
 * PropertyValue returns the trimmed text, and the two buttons close the host through
 * JElementHelper.Close with true for save or false for cancel.
 */
namespace PC.Controls
{
    using PC.Common;
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// JInputUI.xaml 的交互逻辑
    /// </summary>
    public partial class JInputUI : UserControl
    {
        public JInputUI(string waterMark, int textBoxWidth = 240)
        {
            InitializeComponent();
            this.tbox.Watermark = waterMark;
            this.tbox.Width = textBoxWidth;
        }

        public string PropertyValue
        {
            get
            {
                // The text is trimmed, so input made only of whitespace reads as an empty string.
                return this.tbox.Text.Trim();
            }
        }

        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            JElementHelper.Close(this, true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            JElementHelper.Close(this, false);
        }
    }
}
