/*
 * IPv4 entry made of four text boxes, identified by Tag "1" to "4", whose joined text is kept in
 * the IPAddress dependency property. Key handling filters input to digits and moves focus between
 * the boxes in order: on period or space, on arrow keys at an edge, on backspace at the start, and
 * on typing past three digits. Text changes limit each octet and rebuild IPAddress. Setting
 * IPAddress from outside splits it and fills the boxes. All box handlers are attached on the first
 * Loaded, and the border colour follows the mouse and focus.
 */
using PC.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC.Controls
{
	/// <summary>
	/// IP地址输入
	/// 20160420
	/// </summary>
	public partial class JIPAddressControl : UserControl
	{
		/// <summary>
		/// Each change calls OnIPAddressPropertyChanged, which pushes the value into the four
		/// boxes.
		/// </summary>
		public static readonly DependencyProperty IPAddressProperty = DependencyProperty.Register("IPAddress", typeof(string), typeof(JIPAddressControl), new PropertyMetadata(OnIPAddressPropertyChanged));

		/// <summary>
		/// 返回输入的IP值
		/// </summary>
		public long IntIP
		{
			get
			{
				// IPAddress holds an empty string while any box is empty, so IntIP depends on how
				// ConvertIPToInt treats that string.
				return Resource.ConvertIPToInt(this.IPAddress);
			}
		}

		/// <summary>
		/// IP地址
		/// </summary>
		public string IPAddress
		{
			get { return (string)GetValue(IPAddressProperty); }
			set { SetValue(IPAddressProperty, value); }
		}

		public static void OnIPAddressPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			JIPAddressControl ctl = sender as JIPAddressControl;
			// Null, empty and unchanged values are skipped. This means the empty string that
			// GetIPAddress writes while a box is blank leaves the boxes as they are.
			if (e.NewValue == e.OldValue || e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
				return;

			string[] tmp = ctl.IPAddress.Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
			if (tmp == null || tmp.Length != 4)
				return;
			ctl.txtIP1.Text = tmp[0];
			ctl.txtIP2.Text = tmp[1];
			ctl.txtIP3.Text = tmp[2];
			ctl.txtIP4.Text = tmp[3];
		}

		private bool isInit = false;

		public JIPAddressControl()
		{
			this.InitializeComponent();
			this.Loaded += IPAddressControl_Loaded;
		}

		private void IPAddressControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (isInit)
				return;
			isInit = true;

			// These handlers are attached here, guarded by isInit, because Loaded can fire again
			// and would otherwise attach them twice.
			this.MouseEnter += JIPAddressControl_MouseEnter;
			this.MouseLeave += JIPAddressControl_MouseLeave;
			this.GotFocus += JIPAddressControl_GotFocus;
			this.LostFocus += JIPAddressControl_LostFocus;
			this.txtIP1.PreviewKeyDown += txtIP_PreviewKeyDown;
			this.txtIP2.PreviewKeyDown += txtIP_PreviewKeyDown;
			this.txtIP3.PreviewKeyDown += txtIP_PreviewKeyDown;
			this.txtIP4.PreviewKeyDown += txtIP_PreviewKeyDown;
			this.txtIP1.TextChanged += txtIP_TextChanged;
			this.txtIP2.TextChanged += txtIP_TextChanged;
			this.txtIP3.TextChanged += txtIP_TextChanged;
			this.txtIP4.TextChanged += txtIP_TextChanged;
		}

		private void JIPAddressControl_MouseEnter(object sender, MouseEventArgs e)
		{
			this.LayoutRoot.BorderBrush = Application.Current.Resources["ControlNormalBrush"] as System.Windows.Media.Brush;
		}

		private void JIPAddressControl_GotFocus(object sender, RoutedEventArgs e)
		{
			this.LayoutRoot.BorderBrush = Application.Current.Resources["ControlNormalBrush"] as System.Windows.Media.Brush;
		}

		private void JIPAddressControl_MouseLeave(object sender, MouseEventArgs e)
		{
			// The highlight stays while the control or any box has focus. Only LostFocus or
			// leaving the control without focus restores the normal border.
			if (this.IsFocused || this.txtIP1.IsFocused || this.txtIP2.IsFocused || this.txtIP3.IsFocused || this.txtIP4.IsFocused)
				return;
			this.LayoutRoot.BorderBrush = Application.Current.Resources["NormalBorderBrush"] as System.Windows.Media.Brush;
		}

		private void JIPAddressControl_LostFocus(object sender, RoutedEventArgs e)
		{
			this.LayoutRoot.BorderBrush = Application.Current.Resources["NormalBorderBrush"] as System.Windows.Media.Brush;
		}

		private void txtIP_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			TextBox txt = sender as TextBox;
			if (txt == null)
				return;

			// Delete is let through unchanged.
			if (e.Key == Key.Delete)
				return;

			if (e.Key == Key.Back)
			{
				// Backspace at the start of a box moves to the previous box and removes its last
				// character, with the caret at the end. For example, in box 4 with box 3 holding
				// "192", box 3 becomes "19". In box 1 the key is only swallowed.
				if (txt.CaretIndex != 0)
					return;
				switch (txt.Tag.ToString())
				{
					case "4":
						this.txtIP3.Focus();
						if (string.IsNullOrEmpty(this.txtIP3.Text) == false)
						{
							this.txtIP3.Text = this.txtIP3.Text.Substring(0, this.txtIP3.Text.Length - 1);
							this.txtIP3.SelectionStart = this.txtIP3.Text.Length;
						}
						break;
					case "3":
						this.txtIP2.Focus();
						if (string.IsNullOrEmpty(this.txtIP2.Text) == false)
						{
							this.txtIP2.Text = this.txtIP2.Text.Substring(0, this.txtIP2.Text.Length - 1);
							this.txtIP2.SelectionStart = this.txtIP2.Text.Length;
						}
						break;
					case "2":
						this.txtIP1.Focus();
						if (string.IsNullOrEmpty(this.txtIP1.Text) == false)
						{
							this.txtIP1.Text = this.txtIP1.Text.Substring(0, this.txtIP1.Text.Length - 1);
							this.txtIP1.SelectionStart = this.txtIP1.Text.Length;
						}
						break;
				}

				e.Handled = true;
				return;
			}

			// A space or numpad decimal in an empty box is swallowed, so a separator cannot skip
			// an empty octet.
			if (e.Key == Key.Space || e.Key == Key.Decimal)
			{
				if (txt.Text == string.Empty)
				{
					e.Handled = true;
					return;
				}
			}

			if (e.Key == Key.Space || e.Key == Key.Decimal || e.Key == Key.OemPeriod)
			{
				// With text and no selection, a separator key moves focus to the next box and
				// selects its contents; in box 4 it is just swallowed. With a selection it falls
				// through to the digit filter below and is swallowed there.
				if (txt.Text != string.Empty && txt.Tag != null && txt.SelectionLength == 0)
				{
					switch (txt.Tag.ToString())
					{
						case "1":
							this.txtIP2.Focus();
							this.txtIP2.SelectAll();
							break;
						case "2":
							this.txtIP3.Focus();
							this.txtIP3.SelectAll();
							break;
						case "3":
							this.txtIP4.Focus();
							this.txtIP4.SelectAll();
							break;
					}
					e.Handled = true;
					return;
				}
			}

			if (e.Key == Key.Left)
			{
				// The Left key leaves a box only when the caret is at index 0, and it lands at the
				// end of the previous box.
				if (txt.CaretIndex != 0)
					return;
				switch (txt.Tag.ToString())
				{
					case "4":
						this.txtIP3.Focus();
						if (string.IsNullOrEmpty(this.txtIP3.Text) == false)
						{
							this.txtIP3.SelectionStart = this.txtIP3.Text.Length;
						}
						break;
					case "3":
						this.txtIP2.Focus();
						if (string.IsNullOrEmpty(this.txtIP2.Text) == false)
						{
							this.txtIP2.SelectionStart = this.txtIP2.Text.Length;
						}
						break;
					case "2":
						this.txtIP1.Focus();
						if (string.IsNullOrEmpty(this.txtIP1.Text) == false)
						{
							this.txtIP1.SelectionStart = this.txtIP1.Text.Length;
						}
						break;
				}

				e.Handled = true;
				return;
			}

			if (e.Key == Key.Right)
			{
				// The Right key leaves a box only when the caret is at the end, and it lands at
				// the start of the next box. In box 4 it is swallowed.
				if (txt.CaretIndex != txt.Text.Length)
					return;
				switch (txt.Tag.ToString())
				{
					case "1":
						this.txtIP2.Focus();
						this.txtIP2.SelectionStart = 0;
						break;
					case "2":
						this.txtIP3.Focus();
						this.txtIP3.SelectionStart = 0;
						break;
					case "3":
						this.txtIP4.Focus();
						this.txtIP4.SelectionStart = 0;
						break;
				}

				e.Handled = true;
				return;
			}

			// Only the top-row and numpad digit keys get past this point.
			if ((e.Key < Key.NumPad0 || e.Key > Key.NumPad9) &&
				(e.Key < Key.D0 || e.Key > Key.D9))
			{
				e.Handled = true;
				return;
			}

			// When the whole text is selected, the digit replaces it, so the length check below
			// does not apply.
			if (txt.SelectedText == txt.Text)
				return;

			// A box that already has three characters refuses digits typed in the middle. At the
			// end, focus moves to the next box with its text selected; in box 4 the key is only
			// marked handled.
			if (txt.Text.Length >= 3 && txt.CaretIndex != txt.Text.Length)
			{
				e.Handled = true;
				return;
			}
			else if (txt.Text.Length >= 3 && txt.CaretIndex == txt.Text.Length)
			{
				switch (txt.Tag.ToString())
				{
					case "1":
						this.txtIP2.Focus();
						this.txtIP2.SelectAll();
						break;
					case "2":
						this.txtIP3.Focus();
						this.txtIP3.SelectAll();
						break;
					case "3":
						this.txtIP4.Focus();
						this.txtIP4.SelectAll();
						break;
				}
				e.Handled = true;
			}
		}

		private void txtIP_TextChanged(object sender, TextChangedEventArgs e)
		{
			TextBox txt = sender as TextBox;
			if (txt == null)
			{
				IPAddress = GetIPAddress();
				return;
			}

			if (string.IsNullOrEmpty(txt.Text))
			{
				IPAddress = GetIPAddress();
				return;
			}

			int value = 0;
			// Text that is not an integer is replaced by "255". Setting Text fires this handler
			// again, and that second pass sees a valid value.
			if (int.TryParse(txt.Text, out value) == false)
			{
				txt.Text = "255";
				txt.Focus();
				txt.SelectAll();
				IPAddress = GetIPAddress();
				return;
			}

			// Box 1 cannot be zero, so "0" becomes "1"; the other boxes accept 0.
			if (value <= 0 && txt.Tag.ToString() == "1")
			{
				txt.Text = "1";
				txt.Focus();
				txt.SelectAll();
				IPAddress = GetIPAddress();
				return;
			}

			// Values above 255 are clamped: typing "300" leaves "255", selected so the next digit
			// replaces it.
			if (value > 255)
			{
				txt.Text = "255";
				txt.Focus();
				txt.SelectAll();
				IPAddress = GetIPAddress();
				return;
			}

			// A caret at index 3 means a third digit was just entered. Focus then moves to the
			// next box and selects any existing text, so the next digits overwrite it.
			if (txt.CaretIndex == 3)
			{
				switch (txt.Tag.ToString())
				{
					case "1":
						this.txtIP2.Focus();
						if (string.IsNullOrEmpty(this.txtIP2.Text) == false)
							this.txtIP2.SelectAll();
						break;
					case "2":
						this.txtIP3.Focus();
						if (string.IsNullOrEmpty(this.txtIP3.Text) == false)
							this.txtIP3.SelectAll();
						break;
					case "3":
						this.txtIP4.Focus();
						if (string.IsNullOrEmpty(this.txtIP4.Text) == false)
							this.txtIP4.SelectAll();
						break;
				}
			}
			// IPAddress is reassigned on every path through this handler, so it follows the boxes
			// after each edit.
			IPAddress = GetIPAddress();
		}

		private string GetIPAddress()
		{
			if (string.IsNullOrEmpty(this.txtIP1.Text) ||
				string.IsNullOrEmpty(this.txtIP2.Text) ||
				string.IsNullOrEmpty(this.txtIP3.Text) ||
				string.IsNullOrEmpty(this.txtIP4.Text))
			{
				return string.Empty;
			}
			string value1 = this.txtIP1.Text;
			string value2 = this.txtIP2.Text;
			string value3 = this.txtIP3.Text;
			string value4 = this.txtIP4.Text;
			return string.Format("{0}.{1}.{2}.{3}", value1, value2, value3, value4);
		}
	}
}
