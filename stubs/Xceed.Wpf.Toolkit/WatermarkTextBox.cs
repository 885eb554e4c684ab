// Stand-in for the Xceed WPF toolkit: only the WatermarkTextBox that PC.Common uses,
// a TextBox with a Watermark property and a template whose Border is named "Bd".
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof(object), typeof(WatermarkTextBox), new PropertyMetadata(null));

        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        static WatermarkTextBox()
        {
            var border = new FrameworkElementFactory(typeof(Border), "Bd");
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            var grid = new FrameworkElementFactory(typeof(Grid));
            var host = new FrameworkElementFactory(typeof(ScrollViewer), "PART_ContentHost");
            var mark = new FrameworkElementFactory(typeof(ContentPresenter), "PART_Watermark");
            mark.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(WatermarkProperty));
            mark.SetValue(UIElement.IsHitTestVisibleProperty, false);
            mark.SetValue(UIElement.OpacityProperty, 0.5);
            mark.SetValue(UIElement.VisibilityProperty, Visibility.Collapsed);
            grid.AppendChild(host);
            grid.AppendChild(mark);
            border.AppendChild(grid);
            var template = new ControlTemplate(typeof(WatermarkTextBox)) { VisualTree = border };
            // The watermark shows only while the box is empty.
            var empty = new Trigger { Property = TextProperty, Value = "" };
            // Focus is not checked here, so the watermark stays visible while an empty box has
            // focus; Xceed's control hides it on focus unless KeepWatermarkOnGotFocus is set.
            empty.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Visible, "PART_Watermark"));
            template.Triggers.Add(empty);
            TemplateProperty.OverrideMetadata(typeof(WatermarkTextBox), new FrameworkPropertyMetadata(template));
        }
    }
}
