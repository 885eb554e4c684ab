/*
 * Text box for whole numbers between MinValue and MaxValue. Typing is limited to digit keys and a
 * few editing keys, and the first Loaded removes the context menu and turns off the input method.
 * Nothing is clamped while typing. On losing focus, the text is corrected into range and
 * OnTextChangedEx is raised with the text as its sender. Changing either bound refreshes the range
 * tooltip, and changing MaxValue also sets MaxLength.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC.Controls
{
    public class NumberTextBox : TextBox , INotifyPropertyChanged
    {
        /// <summary>
        /// Raised on every loss of focus, even when the text did not change, with the final text as
        /// sender and null arguments.
        /// </summary>
        public event EventHandler OnTextChangedEx;

        public int MinValue
        {
            get { return (int)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }
        /// <summary>
        /// Registered without a default, so both bounds start at 0. The callbacks fire only once a
        /// different value is set, and until then every entry is clamped to 0.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
          DependencyProperty.Register("MinValue", typeof(int), typeof(NumberTextBox), new PropertyMetadata(OnMinValuePropertyChanged));

        public static void OnMinValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                NumberTextBox txt = sender as NumberTextBox;
                // The tooltip states the allowed range, formatted from both current bounds.
                txt.ToolTip = string.Format("取值范围应在{0}与{1}之间", txt.MinValue.ToString(), txt.MaxValue.ToString());
            }
            catch
            {
 
            }
        }

        public int MaxValue
        {
            get { return (int)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
        public static readonly DependencyProperty MaxValueProperty =
          DependencyProperty.Register("MaxValue", typeof(int), typeof(NumberTextBox), new PropertyMetadata(OnMaxValuePropertyChanged));
        public static void OnMaxValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                NumberTextBox txt = sender as NumberTextBox;
                // MaxLength is the digit count of MaxValue. For example, 255 gives 3, so typing
                // stops at three digits, and a value such as 999 is still clamped to 255 on losing
                // focus.
                txt.MaxLength = txt.MaxValue.ToString().Length;
                txt.ToolTip = string.Format("取值范围应在{0}与{1}之间", txt.MinValue.ToString(), txt.MaxValue.ToString());
            }
            catch
            {

            }
        }

        public NumberTextBox()
        {
            this.SetResourceReference(NumberTextBox.StyleProperty, "BaseTextBoxStyle");
            this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            this.VerticalContentAlignment = VerticalAlignment.Center;

            // Removing the context menu takes away its paste entry, and disabling the input method
            // keeps composed text from getting past the key filter in OnPreviewKeyDown.
            this.Loaded +=
                (e, s) =>
                {
                    if (this.isLoaded)
                    {
                        return;
                    }
                    this.isLoaded = true;
                    this.ContextMenu = null;
                    InputMethod.SetIsInputMethodEnabled(this, false);
                };
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            try
            {
                try
                {
                    // Empty or unparsable text falls back to MinValue. With bounds 1 and 100, ""
                    // becomes "1", "0" becomes "1" and "250" becomes "100".
                    if (string.IsNullOrEmpty(this.Text))
                    {
                        this.Text = this.MinValue.ToString();
                        return;
                    }

                    int val;
                    bool bol = int.TryParse(this.Text, out val);
                    if (bol == false)
                    {
                        this.Text = this.MinValue.ToString();
                        return;
                    }

                    if (val < this.MinValue)
                    {
                        this.Text = this.MinValue.ToString();
                        return;
                    }

                    if (val > this.MaxValue)
                    {
                        this.Text = this.MaxValue.ToString();
                        return;
                    }

                }
                catch
                {
                    this.Text = this.MinValue.ToString();
                }
            }
            finally
            {
                // The finally block runs after each early return as well, so the base handler and
                // OnTextChangedEx run on every path.
                base.OnLostFocus(e);

                if (this.OnTextChangedEx != null)
                {
                    this.OnTextChangedEx(this.Text, null);
                }
            }
        }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Navigation, confirm and deletion keys pass through untouched.
            if (e.Key == System.Windows.Input.Key.Tab
                || e.Key == System.Windows.Input.Key.Return
                || e.Key == System.Windows.Input.Key.Back
                || e.Key == System.Windows.Input.Key.Delete
                || e.Key == System.Windows.Input.Key.Left
                || e.Key == System.Windows.Input.Key.Right
                )
            {
                base.OnPreviewKeyDown(e);
                return;
            }


            // Digit keys from the top row and the keypad are allowed. Any other key is marked
            // handled and never reaches the box, so a minus sign cannot be typed.
            if ((e.Key >= System.Windows.Input.Key.D0 && e.Key <= System.Windows.Input.Key.D9)
                || (e.Key >= System.Windows.Input.Key.NumPad0 && e.Key <= System.Windows.Input.Key.NumPad9))
            {
                base.OnPreviewKeyDown(e);
                return;
            }

            e.Handled = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region util method
        private void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Loaded
        private bool isLoaded;
        private void NumberTextBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.isLoaded)
            {
                return;
            }
            this.isLoaded = true;
            this.ContextMenu = null;
            InputMethod.SetIsInputMethodEnabled(this, false);
        }
        #endregion
    }
}
