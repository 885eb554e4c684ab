/*
 * ComboBox whose template holds an editable watermark text box, a content presenter and a toggle
 * button, all found by name on the first Loaded. Text is mirrored both ways with the text box.
 * IsReadOnly swaps which parts are visible, and IsCornerRadius rounds or squares the main border
 * and the drop-down border. The parts only exist after Loaded, so the IsReadOnly and
 * IsCornerRadius callbacks do nothing until isInit is set. Loaded then applies any non-default
 * value itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using PC.Common;
using Xceed.Wpf.Toolkit;

namespace PC.Controls
{
    public partial class JComboxEdit : ComboBox
    {
        #region IsCornerRadius
        public static readonly DependencyProperty IsCornerRadiusProperty =
        DependencyProperty.Register("IsCornerRadius", typeof(bool), typeof(JComboxEdit),
            new PropertyMetadata(true, OnIsCornerRadiusPropertyChanged));
        public bool IsCornerRadius
        {
            get { return (bool)GetValue(IsCornerRadiusProperty); }
            set { SetValue(IsCornerRadiusProperty, value); }
        }

        public static void OnIsCornerRadiusPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var cmbBox = sender as JComboxEdit;
            // Before Loaded the borders have not been located, and Loaded calls setCornerRadius
            // itself when the value is false.
            if (cmbBox.isInit == false)
            {
                return;
            }

            // Values are compared by their string form, so a change that prints the same is
            // skipped.
            if (e.NewValue != null && e.OldValue != null
                && e.NewValue.ToString() == e.OldValue.ToString())
            {
                return;
            }

            cmbBox.setCornerRadius();
        }
        #endregion

        #region IsReadOnly
        public static readonly DependencyProperty IsReadOnlyProperty =
         DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(JComboxEdit), new PropertyMetadata(OnIsReadOnlyPropertyChanged));
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static void OnIsReadOnlyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var cmbBox = sender as JComboxEdit;
            // Changes made before Loaded are not applied here, because Loaded calls setReadOnly
            // itself when the value is true.
            if (cmbBox.isInit == false)
            {
                return;
            }

            if (e.NewValue != null && e.OldValue != null
                && e.NewValue.ToString() == e.OldValue.ToString())
            {
                return;
            }

            cmbBox.setReadOnly();
        }
        #endregion

        #region Text
        public static readonly DependencyProperty TextBoxProperty =
         DependencyProperty.Register("Text", typeof(string), typeof(JComboxEdit), new PropertyMetadata(OnTextBoxPropertyChanged));

        public string Text
        {
            get { return (string)GetValue(TextBoxProperty); }
            set { SetValue(TextBoxProperty, value); }
        }
        public static void OnTextBoxPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var cmbBox = sender as JComboxEdit;
            // Before Loaded there is no text box, and Loaded copies a non-empty Text into it then.
            if (cmbBox.txtBox == null)
            {
                return;
            }
            string val = e.NewValue == null ? string.Empty : e.NewValue.ToString();
            // This check stops a feedback loop: txtBox_TextChanged writes the box text into Text,
            // which calls back here with the same string and returns.
            if (cmbBox.txtBox.Text == val)
            {
                return;
            }

            // A null value is shown as an empty box.
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
            {
                cmbBox.txtBox.Text = string.Empty;
            }
            else
            {
                cmbBox.txtBox.Text = e.NewValue.ToString();
            }
        }
        #endregion

        #region Watermark
        private string watermark;
        /// <summary>
        /// Watermark is a plain field, not a dependency property, so it cannot be a binding target.
        /// The setter pushes it to the text box when the box exists; otherwise Loaded copies it
        /// over.
        /// </summary>
        public string Watermark
        {
            get
            {
                return watermark;
            }
            set
            {
                if (watermark == value)
                {
                    return;
                }

                watermark = value;
                if (this.txtBox != null)
                {
                    this.txtBox.Watermark = watermark;
                }
            }
        }
        #endregion

        #region init
        public JComboxEdit()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(JComboxEdit_Loaded);
        }

        private bool isInit;
        private void JComboxEdit_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.isInit)
            {
                return;
            }
            this.isInit = true;

            // Parts are looked up by type and name. When no "txt_input" box is returned, text
            // syncing, the watermark and the focus handler are all left unwired.
            this.txtBox = this.GetChildObjects<WatermarkTextBox>(typeof(WatermarkTextBox), "txt_input");
            if (this.txtBox != null)
            {
                if (!string.IsNullOrEmpty(this.Text))
                {
                    this.txtBox.Text = this.Text;
                }

                this.txtBox.GotFocus += (ws, we) =>
                    {
                        if (string.IsNullOrEmpty(this.txtBox.Text))
                        {
                            this.txtBox.SelectAll();
                        }
                    };
                this.txtBox.TextChanged += new TextChangedEventHandler(txtBox_TextChanged);
                this.txtBox.Watermark = this.watermark;
            }

            this.ContentPresenter1 = this.GetChildObjects<ContentPresenter>(typeof(ContentPresenter), "ContentPresenter1");
            this.ToggleButton1 = this.GetChildObjects<System.Windows.Controls.Primitives.ToggleButton>(typeof(System.Windows.Controls.Primitives.ToggleButton), "ToggleButton1");

            // Only the non-default states are applied here. The defaults, editable and rounded,
            // are left as the template renders them.
            if (this.IsReadOnly)
            {
                this.setReadOnly();
            }
            if (this.IsCornerRadius == false)
            {
                this.setCornerRadius();
            }
        }

        void txtBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Writing Text raises OnTextBoxPropertyChanged, which finds the box already holds this
            // string and returns.
            this.Text = this.txtBox.Text;
        }

        //只读
        private ContentPresenter ContentPresenter1;
        private WatermarkTextBox txtBox;
        private System.Windows.Controls.Primitives.ToggleButton ToggleButton1;
        private void setReadOnly()
        {
            // Read-only shows the content presenter and hides the editable box and the drop-down
            // toggle. Each part is null-checked because its lookup may have returned nothing.
            if (this.IsReadOnly == true)
            {
                if( this.ContentPresenter1 != null)
                {
                    this.ContentPresenter1.Visibility = Visibility.Visible;
                }
                if (this.txtBox != null)
                {
                    this.txtBox.Visibility = Visibility.Collapsed;
                }
                if (this.ToggleButton1 != null)
                {
                    this.ToggleButton1.Visibility = Visibility.Collapsed;
                }
                
                return;
            }

            if (this.IsReadOnly == false)
            {
                if (this.ContentPresenter1 != null)
                {
                    this.ContentPresenter1.Visibility = Visibility.Collapsed;
                }
                if (this.txtBox != null)
                {
                    this.txtBox.Visibility = Visibility.Visible;
                }
                if (this.ToggleButton1 != null)
                {
                    this.ToggleButton1.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Both borders are looked up afresh on each call rather than cached.
        /// </summary>
        private void setCornerRadius()
        {
            setCornerRadius_Bd();
            setCornerRadius_DropDownBorder();
        }

        //圆角
        private void setCornerRadius_Bd()
        {
            var bd = this.GetChildObjects<Border>(typeof(Border), "Bd");
            if (bd == null)
            {
                return;
            }

            // Rounded uses a radius of 2 on every corner, and square uses 0.
            if (IsCornerRadius)
            {
                bd.CornerRadius = new CornerRadius(2);
            }
            else
            {
                bd.CornerRadius = new CornerRadius(0);
            } 
        }

        //下拉框
        private void setCornerRadius_DropDownBorder()
        {
            var popup = this.GetChildObjects<System.Windows.Controls.Primitives.Popup>(typeof(System.Windows.Controls.Primitives.Popup), "PART_Popup");
            // The style only changes when the popup's child is a Border.
            if (popup == null || popup.Child == null)
            {
                return;
            }

            Border border = popup.Child as Border;
            if (border == null)
            {
                return;
            }
            var itemsPresenter = border.GetChildObjects<ItemsPresenter>(typeof(ItemsPresenter), "ItemsPresenter");

            if (IsCornerRadius)
            {
                // CornerRadius order is top-left, top-right, bottom-right, bottom-left, so only
                // the two lower corners are rounded.
                border.CornerRadius = new CornerRadius(0, 0, 2, 2);

                if( itemsPresenter != null)
                {
                    // The items are pulled up by 2 when rounded and by 1 when square.
                    itemsPresenter.Margin = new Thickness(0, -2, 0, 0);
                }
            }
            else
            {
                border.CornerRadius = new CornerRadius(0);

                if (itemsPresenter != null)
                {
                    itemsPresenter.Margin = new Thickness(0, -1, 0, 0);
                }
            }
        }
        #endregion
    }
}
