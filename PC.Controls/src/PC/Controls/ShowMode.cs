/*
 * Display modes: a plain TextBlock or a RichTextBox.
 */
namespace PC.Controls
{
    public enum ShowMode
    {
        TextBlock,
        RichTextBox
    }
}
