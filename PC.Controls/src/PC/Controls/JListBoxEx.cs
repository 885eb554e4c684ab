/*
 * Extends ListBox with an input panel and a row of operation buttons (add, delete, clear, import,
 * export) taken from its template. Template parts are looked up once, on the first Loaded event.
 * Before that, the property setters only store their values and Loaded copies them onto the parts;
 * after load, the setters push changes straight through. The control never changes its own items:
 * each button raises an event whose JListBoxExEventArgs carry the control's Name, the clicked
 * source and the routed args, and the handler does the work. Typed additions go through the text
 * box, where Enter or the save handler raises OnAddItem with the text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PC.Common;

namespace PC.Controls
{
    /// <summary>
    /// 列表控件
    /// </summary>
    public partial class JListBoxEx : ListBox
    {
        #region 属性
   
        /// <summary>
        /// Set on the first Loaded. Loaded can fire again when the control is reattached to the
        /// visual tree, and this flag stops the lookup and wiring from running twice, which would
        /// attach each Click handler a second time and raise each event twice per click.
        /// </summary>
        private bool isInit = false;
        private Border LayoutRoot;
        private Grid panelInput;
        private Border bd_operate;
        private Xceed.Wpf.Toolkit.WatermarkTextBox txtBox;
        private Button ButtonAdd;
        private Button ButtonDel;
        private Button ButtonAllDel;
        private Button ButtonImport;
        private Button ButtonExport;

        /// <summary>
        /// Read only in the Loaded handler, so changing IsOptFlowRight after the control has loaded
        /// does not move the operation area.
        /// </summary>
        private bool isOptFlowRight = true;//默认操作方向在右边
        /// <summary>
        /// 添加按钮方向
        /// </summary>
        public bool IsOptFlowRight
        {
            get
            {
                return this.isOptFlowRight;
            }
            set
            {
                if (this.isOptFlowRight != value)
                {
                    this.isOptFlowRight = value;
                }
            }
        }

        /// <summary>
        /// 控件边角
        /// </summary>
        private CornerRadius cornerRadius = new CornerRadius(0);
        public CornerRadius CornerRadius
        {
            get
            {
                return cornerRadius;
            }
            set
            {
                if (this.cornerRadius == value)
                {
                    return;
                }
                // The value is stored even before load, and Loaded copies it onto the Bd border,
                // so a value set from XAML or code before the template exists is not lost.
                this.cornerRadius = value;
                if (this.LayoutRoot != null)
                {
                    this.LayoutRoot.CornerRadius = value;
                }
            }
        }

        /// <summary>
        /// 操作区域边角
        /// </summary>
        private CornerRadius cornerRadius2 = new CornerRadius(0);
        public CornerRadius CornerRadius2
        {
            get
            {
                return cornerRadius2;
            }
            set
            {
                if (this.cornerRadius2 == value)
                {
                    return;
                }
                this.cornerRadius2 = value;
                // Follows the same deferred pattern as CornerRadius, but targets the bd_operate
                // border that holds the buttons.
                if (this.bd_operate != null)
                {
                    this.bd_operate.CornerRadius = value;
                }
            }
        }

        /// <summary>
        /// 是否显示清除按钮
        /// </summary>
        private bool isShowAllDelete = false;
        public bool IsShowAllDelete
        {
            get
            {
                return this.isShowAllDelete;
            }
            set
            {
                if (this.isShowAllDelete == value)
                {
                    return;
                }
                this.isShowAllDelete = value;
                // Buttons start collapsed because all four visibility flags default to false;
                // Loaded reapplies the same visibility rule for values set before the template
                // exists.
                if (this.ButtonAllDel != null)
                {
                    this.ButtonAllDel.Visibility = this.isShowAllDelete ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 是否显示删除按钮
        /// </summary>
        private bool isShowDelete = false;
        public bool IsShowDelete
        {
            get
            {
                return this.isShowDelete;
            }
            set
            {
                if (this.isShowDelete == value)
                {
                    return;
                }
                this.isShowDelete = value;
                if (this.ButtonDel != null)
                {
                    this.ButtonDel.Visibility = this.isShowDelete ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 是否显示导入按钮
        /// </summary>
        private bool isShowImport = false;
        public bool IsShowImport
        {
            get
            {
                return this.isShowImport;
            }
            set
            {
                if (this.isShowImport == value)
                {
                    return;
                }
                this.isShowImport = value;
                if (this.ButtonImport != null)
                {
                    this.ButtonImport.Visibility = this.isShowImport ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 是否显示导出按钮
        /// </summary>
        private bool isShowExport = false;
        public bool IsShowExport
        {
            get
            {
                return this.isShowExport;
            }
            set
            {
                if (this.isShowExport == value)
                {
                    return;
                }
                this.isShowExport = value;
                if (this.ButtonExport != null)
                {
                    this.ButtonExport.Visibility = this.isShowExport ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 水印
        /// </summary>
        private string watermark;
        public string Watermark
        {
            get
            {
                return watermark;
            }
            set
            {
                if (this.watermark == value)
                {
                    return;
                }
                this.watermark = value;
                // Before load txtBox is null, and the watermark waits in the field until Loaded
                // assigns it.
                if (this.txtBox != null)
                {
                    this.txtBox.Watermark = this.watermark;
                }
            }
        }

        /// <summary>
        /// 列表类型
        /// </summary>
        private JListType jtype;
        /// <summary>
        /// Read on every add click: JListType.Custom makes the add button raise OnAddCusItem
        /// instead of opening the input panel.
        /// </summary>
        public JListType JType
        {
            get
            {
                return this.jtype;
            }
            set
            {
                if (this.jtype != value)
                {
                    this.jtype = value;
                }
            }
        }

        #endregion

        #region 事件

        /// <summary>
        /// 新增事件
        /// </summary>
        public event EventHandler<JListBoxExEventArgs> OnAddItem;

        /// <summary>
        /// 新增自定义事件
        /// </summary>
        public event EventHandler<JListBoxExEventArgs> OnAddCusItem;

        /// <summary>
        /// 删除事件
        /// </summary>
        public event EventHandler<JListBoxExEventArgs> OnRemoveItem;

        /// <summary>
        /// 清空事件
        /// </summary>
        public event EventHandler<JListBoxExEventArgs> OnRemoveAllItem;

        /// <summary>
        /// 导入事件
        /// </summary>
        public event EventHandler<JListBoxExEventArgs> OnImportFile;

        /// <summary>
        /// 导出事件
        /// </summary>
        public event EventHandler<JListBoxExEventArgs> OnExportFile;

        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        public JListBoxEx()
        {
            // Template parts are bound in the Loaded handler, not here, so every part field stays
            // null until the control first loads.
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(JListBoxEx_Loaded);
        }

        #region 私有方法

        /// <summary>
        /// 当控件加载时
        /// </summary>
        private void JListBoxEx_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.isInit)
            {
                return;
            }
            this.isInit = true;

            //**根控件**
            this.LayoutRoot = VisualTreeTool.GetChildObjects<Border>(this, typeof(Border), "Bd") as Border;
            // Each part is fetched through VisualTreeTool by its template name, and the as cast
            // leaves the field null when the result is missing or of another type.
            if (this.LayoutRoot != null)
            {
                this.LayoutRoot.CornerRadius = this.CornerRadius;

                //**输入框外点击隐藏**
                this.LayoutRoot.MouseLeftButtonDown += (s, a) =>
                {
                    // A left click on the root border closes the input panel, so clicking away
                    // cancels an addition without raising any event; the typed text is kept.
                    if (this.panelInput != null)
                    {
                        this.panelInput.Visibility = Visibility.Collapsed;
                    }
                };
            }

            //**输入框**
            this.panelInput = VisualTreeTool.GetChildObjects<Grid>(this, typeof(Grid), "panelInput") as Grid;
            this.txtBox = VisualTreeTool.GetChildObjects<Xceed.Wpf.Toolkit.WatermarkTextBox>(this, typeof(Xceed.Wpf.Toolkit.WatermarkTextBox), "txtBox") as Xceed.Wpf.Toolkit.WatermarkTextBox;
            if (this.txtBox != null)
            {
                this.txtBox.Watermark = this.watermark;
                // Enter commits the text the same way the save handler does. KeyEventArgs is a
                // RoutedEventArgs, so the key event's sender and args pass straight through and
                // end up as the raised event's Sender and Args; other keys are ignored.
                this.txtBox.KeyDown += new KeyEventHandler((sender2, e2) =>
                {
                    if (e2.Key != Key.Return)
                    {
                        return;
                    }
                    this.btnSave_Click(sender2, e2);
                });
            }

            //**操作区域**
            this.bd_operate = VisualTreeTool.GetChildObjects<Border>(this, typeof(Border), "bd_operate") as Border;
            if (this.bd_operate != null)
            {
                this.bd_operate.CornerRadius = this.CornerRadius2;
            }

            //**新增按钮**
            this.ButtonAdd = VisualTreeTool.GetChildObjects<Button>(this, typeof(Button), "btnAdd") as Button;
            if (this.LayoutRoot != null)
            {
                // The add button has no visibility flag and is never hidden by this code; its
                // click either opens the input panel or defers to OnAddCusItem, depending on
                // JType.
                this.ButtonAdd.Click += new RoutedEventHandler(ButtonAdd_Click);
            }

            //**删除按钮**
            this.ButtonDel = VisualTreeTool.GetChildObjects<Button>(this, typeof(Button), "btnDel") as Button;
            if (this.ButtonDel != null)
            {
                this.ButtonDel.Visibility = this.IsShowDelete ? Visibility.Visible : Visibility.Collapsed;
                this.ButtonDel.Click += new RoutedEventHandler(ButtonDel_Click);
            }

            //**清空按钮**
            this.ButtonAllDel = VisualTreeTool.GetChildObjects<Button>(this, typeof(Button), "btnAllDel") as Button;
            if (this.ButtonAllDel != null)
            {
                this.ButtonAllDel.Visibility = this.IsShowAllDelete ? Visibility.Visible : Visibility.Collapsed;
                this.ButtonAllDel.Click += new RoutedEventHandler(ButtonAllDel_Click);
            }

            //**导入按钮**
            this.ButtonImport = VisualTreeTool.GetChildObjects<Button>(this, typeof(Button), "btnImport") as Button;
            if (this.ButtonImport != null)
            {
                this.ButtonImport.Visibility = this.IsShowImport ? Visibility.Visible : Visibility.Collapsed;
                this.ButtonImport.Click += new RoutedEventHandler(ButtonImport_Click);
            }

            //**导出按钮**
            this.ButtonExport = VisualTreeTool.GetChildObjects<Button>(this, typeof(Button), "btnExport") as Button;
            if (this.ButtonExport != null)
            {
                this.ButtonExport.Visibility = this.IsShowExport ? Visibility.Visible : Visibility.Collapsed;
                this.ButtonExport.Click += new RoutedEventHandler(ButtonExport_Click);
            }

            // When the operation area is set to the left, its child is aligned left with a 5-unit
            // left margin. This is done once, here, and relies on the child being a
            // FrameworkElement.
            if (!this.IsOptFlowRight && this.bd_operate.Child != null)
            {
                (this.bd_operate.Child as FrameworkElement).HorizontalAlignment = HorizontalAlignment.Left;
                (this.bd_operate.Child as FrameworkElement).Margin = new Thickness(5, 0, 0, 0);
            }
        }

        /// <summary>
        /// 取消按钮
        /// </summary>
        private void btnCancelText_Click(object sender, RoutedEventArgs e)
        {
            // Closing the panel leaves txtBox.Text unchanged, so reopening it shows the previous
            // input.
            if (this.panelInput == null)
            {
                return;
            }
            this.panelInput.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 保存按钮
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The panel is hidden first, so it closes even when the text is empty and nothing is
            // raised.
            if (this.panelInput != null)
            {
                this.panelInput.Visibility = Visibility.Collapsed;
            }
            //空白
            if (String.IsNullOrEmpty(this.txtBox.Text))
            {
                return;
            }

            // Only null or empty text is rejected, so Value carries the raw text including spaces;
            // for example, typing " a " raises OnAddItem with Value " a ".
            if (this.OnAddItem != null)
            {
                this.OnAddItem(this, new JListBoxExEventArgs() { Name = this.Name, Value = this.txtBox.Text, Sender = sender, Args = e });
            }

            //**清空**
            if (this.txtBox != null)
            {
                // Cleared after the OnAddItem handlers have run, ready for the next entry.
                this.txtBox.Text = String.Empty;
            }
        }

        /// <summary>
        /// 新增按钮
        /// </summary>
        private void ButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            // Custom lists raise OnAddCusItem with no Value and never show the input panel,
            // leaving the handler to provide its own way of adding.
            if (this.JType == JListType.Custom)
            {
                if (this.OnAddCusItem != null)
                {
                    this.OnAddCusItem(this, new JListBoxExEventArgs() { Name = this.Name, Sender = sender, Args = e });
                }
                return;
            }

            this.panelInput.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 删除按钮
        /// </summary>
        private void ButtonDel_Click(object sender, RoutedEventArgs e)
        {
            if (this.OnRemoveItem != null)
            {
                // Value is the ListBox's SelectedItems list, which is empty when nothing is
                // selected; the control removes nothing itself.
                this.OnRemoveItem(this, new JListBoxExEventArgs() { Name = this.Name, Value = this.SelectedItems, Sender = sender, Args = e });
            }
        }

        /// <summary>
        /// 清空按钮
        /// </summary>
        private void ButtonAllDel_Click(object sender, RoutedEventArgs e)
        {
            // Clear, import and export only notify: their args carry no Value, and nothing happens
            // when no handler is attached.
            if (this.OnRemoveAllItem != null)
            {
                this.OnRemoveAllItem(this, new JListBoxExEventArgs() { Name = this.Name, Sender = sender, Args = e });
            }
        }

        /// <summary>
        /// 导入按钮
        /// </summary>
        private void ButtonImport_Click(object sender, RoutedEventArgs e)
        {
            if (this.OnImportFile != null)
            {
                this.OnImportFile(this, new JListBoxExEventArgs() { Name = this.Name, Sender = sender, Args = e });
            }
        }

        /// <summary>
        /// 导出按钮
        /// </summary>
        private void ButtonExport_Click(object sender, RoutedEventArgs e)
        {
            if (this.OnExportFile != null)
            {
                this.OnExportFile(this, new JListBoxExEventArgs() { Name = this.Name, Sender = sender, Args = e });
            }
        }

        #endregion
    }
}
