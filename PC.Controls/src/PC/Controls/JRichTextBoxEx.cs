/*
 * RichTextBox whose content can be set as a XAML string through the DocumentEx dependency
 * property. Each change converts the string with Resource.ConvertFlowDocument and replaces
 * Document. Both constructors pass straight through to the base class.
 */
using PC.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PC.Controls
{
	/// <summary>
	/// RichTextBox 扩展控件
	/// </summary>
	public class JRichTextBoxEx : System.Windows.Controls.RichTextBox
	{
		public static readonly DependencyProperty DocumentExProperty = DependencyProperty.Register("DocumentEx", typeof(string), typeof(JRichTextBoxEx), new PropertyMetadata(OnDocumentExPropertyChanged));

		#region ======= 属性 ========

		/// <summary>
		/// XAML中的内容
		/// </summary>
		public string DocumentEx
		{
			get { return (string)GetValue(DocumentExProperty); }
			set { SetValue(DocumentExProperty, value); }
		}

		#endregion

		#region ======= 属性变化 ========

		public static void OnDocumentExPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			// If the new text equals the old one, the document is not rebuilt. A null new value is
			// converted as an empty string.
			if (e.OldValue != null && e.NewValue != null && e.OldValue.ToString() == e.NewValue.ToString())
				return;
			string xaml_content = string.Empty;
			if (e.NewValue != null)
				xaml_content = e.NewValue.ToString();
			FlowDocument new_flow = Resource.ConvertFlowDocument(xaml_content);
			JRichTextBoxEx ex = sender as JRichTextBoxEx;
			// The whole Document is replaced. Nothing in this class writes edits made in the box
			// back into DocumentEx.
			ex.Document = new_flow;
		}

		#endregion

		#region ======= 构造函数 ========

		public JRichTextBoxEx()
		{
		}

		public JRichTextBoxEx(FlowDocument document)
			: base(document)
		{
		}

		#endregion
	}
}
