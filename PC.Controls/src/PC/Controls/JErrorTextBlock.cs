using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PC.Controls
{
    /// <summary>
    /// 错误提示文本: a red, wrapping TextBlock that the dialogs fill with the server's message.
    /// </summary>
    public class JErrorTextBlock : TextBlock
    {
        public JErrorTextBlock()
        {
            this.Foreground = new SolidColorBrush(Colors.Red);
            this.TextWrapping = TextWrapping.Wrap;
        }
    }
}
