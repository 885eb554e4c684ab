/*
 * Draws a scrolling percentage chart. Samples pushed through AddValue2 are kept newest first in
 * DynamicItems, trimmed to one more than the number of grid columns, and turned by SetPathData2
 * into a filled polyline whose newest point sits at the right edge. DrawDefaultUI builds the grid,
 * the axis labels and the pixel scale when the control first loads, and until then the scale
 * fields are zero. Mouse movement finds the sample under the pointer and overlays a marker line, a
 * dot and a tooltip whose text comes from the virtual getToolTip. A horizontal warning line
 * follows the WarningValue and ShowWarningLine properties, and subclasses feed data, choose colors
 * and release resources in ClearUp, which runs on Unloaded.
 */
using PC.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Shapes;

namespace PC.Controls
{
    /// <summary>
    /// 动态线条图 基类
    /// </summary>
    public partial class JDynamicLineChart : UserControl
    {
        /// <summary>
        /// One plotted sample. Value is read as a percentage, since UnitHeight is a hundredth of
        /// the plot height. Key identifies the sample the tooltip shows, and X and Y are pixel
        /// coordinates that SetPathData2 writes on each redraw.
        /// </summary>
        protected class DynamicValueVO : BaseVO
        {
            public string Key { get; set; }
            public double Value { get; set; }
            public double X { get; set; }
            public double Y { get; set; }

            /// <summary>
            /// AddValue2 orders the window by this value, newest first, so index 0 is drawn at the
            /// right edge.
            /// </summary>
            public DateTime CreateTime { get; set; }
        }

        /// <summary>
        /// Stored from the constructor argument and null for the parameterless constructor; the
        /// memory subclass uses it to pick its view model and to filter notifications.
        /// </summary>
        protected string machineId;

        /// <summary>
        /// Becomes true on the first Loaded. Until then the dependency property callbacks and the
        /// warning line setters do nothing, and the Loaded handler applies the current values
        /// instead.
        /// </summary>
        private bool isInit = false;

        #region 样式参数

        /// <summary>
        /// Number of grid rows; the axis labels step by ten per row, so they read 100 down to 0
        /// when this is 10.
        /// </summary>
        int HorizontalLineCount = 10;

        /// <summary>
        /// Number of grid columns. It also sets the column width used as the spacing between
        /// samples, and this count plus one is how many samples are kept. Min mode sets it to 10 at
        /// load.
        /// </summary>
        int VerticalLineCount = 20;    

        /// <summary>
        /// These brushes are read only in DrawDefaultUI at load, so a subclass can replace them in
        /// its constructor.
        /// </summary>
        protected SolidColorBrush SplitBrush = new SolidColorBrush(Color.FromRgb(217, 234, 244));

        protected SolidColorBrush BorderBrushEx = new SolidColorBrush(Color.FromRgb(17, 125, 187));

        protected SolidColorBrush PathBorderBrush = new SolidColorBrush(Color.FromRgb(17, 125, 187)) { Opacity = 0.7 };

        protected SolidColorBrush PathFillBrush = new SolidColorBrush(Color.FromRgb(241, 246, 250)) { Opacity = 0.3 };

        #endregion

        #region 绘制参数
        /// <summary>
        /// Pixel size of the plot area, captured by DrawDefaultUI; every point, tooltip and warning
        /// line position is measured against it.
        /// </summary>
        double ActualWidthEx = 0;
        double ActualHeightEx = 0;
        /// <summary>
        /// Width of one grid column, which is also the horizontal gap between neighbouring samples.
        /// </summary>
        double ActualUnitWidth = 0;
        double ActualUnitHeight = 0;
        /// <summary>
        /// Pixels per one unit of Value, the plot height divided by 100; for a 200-pixel plot it is
        /// 2.
        /// </summary>
        double UnitHeight = 0;
        #endregion

        #region 数据参数

        private bool isMinMode = false;
        /// <summary>
        /// Compact mode hides the outer layout rows and columns, uses the LayoutRoot size for the
        /// plot, and skips the warning line and tooltips. It is read when the control loads, so it
        /// must be set before then to change the layout.
        /// </summary>
        public bool IsMinMode
        {
            get
            {
                return this.isMinMode;
            }
            set
            {
                if (this.isMinMode != value)
                {
                    this.isMinMode = value;
                }
            }
        }

        /// <summary>
        /// The sample window, newest first; it stays null until the first AddValue2.
        /// </summary>
        private List<DynamicValueVO> DynamicItems { get; set; }

        #endregion

        #region 报警线

        /// <summary>
        /// Value on the 0–100 scale at which the horizontal warning line is drawn.
        /// </summary>
        public static readonly DependencyProperty WarningValueProperty = DependencyProperty.Register("WarningValue", typeof(double), typeof(JDynamicLineChart),
            new PropertyMetadata(new PropertyChangedCallback(OnWarningValuePropertyChanged)));
        public double WarningValue
        {
            get { return (double)GetValue(WarningValueProperty); }
            set { SetValue(WarningValueProperty, value); }
        }
        /// <summary>
        /// Changes before the first load are ignored here because the Loaded handler applies the
        /// current value then; after that, each change moves the line at once.
        /// </summary>
        public static void OnWarningValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            double newData = (double)e.NewValue;
            JDynamicLineChart jUsed = sender as JDynamicLineChart;
            if (!jUsed.isInit)
            {
                return;
            }
            jUsed.SetWarningLine(newData);
        }

        public static readonly DependencyProperty ShowWarningLineProperty = DependencyProperty.Register("ShowWarningLine", typeof(bool), typeof(JDynamicLineChart),
            new PropertyMetadata(new PropertyChangedCallback(OnShowWarningLinePropertyChanged)));
        public bool ShowWarningLine
        {
            get { return (bool)GetValue(ShowWarningLineProperty); }
            set { SetValue(ShowWarningLineProperty, value); }
        }
        /// <summary>
        /// Once the control is loaded, this shows or collapses the line and its label together;
        /// earlier changes are picked up by the Loaded handler.
        /// </summary>
        public static void OnShowWarningLinePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            bool newData = (bool)e.NewValue;
            JDynamicLineChart jUsed = sender as JDynamicLineChart;
            if (!jUsed.isInit)
            {
                return;
            }
            jUsed.SetShowWarningLine(newData);
        }
        #endregion


        #region 数据（2 list）

        /// <summary>
        /// 添加列队数据
        /// </summary>
        /// <param name="param"></param>
        protected void AddValue2(DynamicValueVO param)
        {
            // A single sample goes through the list overload so it gets the same key handling,
            // sorting, trimming and redraw.
            this.AddValue2(new List<DynamicValueVO>() { param });
        }
        protected void AddValue2(List<DynamicValueVO> param)
        {
            if (this.DynamicItems == null)
            {
                this.DynamicItems = new List<DynamicValueVO>();
            }
            // Walking the batch backwards while inserting at the front keeps the batch in its own
            // order ahead of the older items, and the sort below then settles the final order.
            for (int pIndex = param.Count - 1; pIndex >= 0; pIndex--)
            {
                // A sample without a key gets a new one so the hover logic can tell samples apart.
                if (string.IsNullOrEmpty(param[pIndex].Key))
                {
                    param[pIndex].Key = PC.Common.Guid.NewGuid();
                }
                this.DynamicItems.Insert(0, param[pIndex]);
            }
            // With only one sample there would be no segment to draw, so a copy of the first
            // incoming sample adds a second point with the same value.
            if (this.DynamicItems.Count == 1)
            {
                this.DynamicItems.Insert(0, JsonHelper.JsonCopy<DynamicValueVO>(param[0]));
            }

            // Sorts newest first by CreateTime. The sort is stable, so samples with equal times
            // keep the order from the inserts above.
            this.DynamicItems = this.DynamicItems.OrderByDescending(A => A.CreateTime).ToList();

            // The oldest items are dropped until the window holds VerticalLineCount + 1 points,
            // so a seeded batch of 30 samples does not draw past the left edge.
            while (this.DynamicItems.Count > VerticalLineCount + 1)
            {
                this.DynamicItems.RemoveAt(this.DynamicItems.Count - 1);
            }

            // Every addition redraws the whole path from the current scale fields.
            this.SetPathData2();
        }

        /// <summary>
        /// 根据队列数据生成图形位置
        /// </summary>
        private void SetPathData2()
        {
            List<Point> splitPoints = new List<Point>();
            // Sample i is placed i columns left of the right edge. For example, a 400-pixel plot
            // with 20 columns has a gap of 20, so index 3 lands at 400 − 60 − 0.5 = 339.5.
            for (int pIndex = 0; pIndex < this.DynamicItems.Count; pIndex++)
            {
                Point pointItem = new Point();
                pointItem.X = pIndex * this.ActualUnitWidth;
                pointItem.X = this.ActualWidthEx - pointItem.X;
                pointItem.X = pointItem.X - 0.5d;
                // A value of zero or less is pinned near the bottom. Together with the common
                // offset below, it ends two pixels above the plot bottom.
                if (this.DynamicItems[pIndex].Value <= 0)
                {
                    pointItem.Y = this.ActualHeightEx - 1;
                }
                else
                {
                    // Y grows downward, so the value is measured up from the bottom: on a
                    // 200-pixel plot, a value of 30 gives 200 − 60 − 1 = 139.
                    pointItem.Y = this.DynamicItems[pIndex].Value * this.UnitHeight;
                    pointItem.Y = this.ActualHeightEx - pointItem.Y;
                }
                pointItem.Y = pointItem.Y - 1;
                // The position is stored on the sample so the mouse lookup can match against it.
                this.DynamicItems[pIndex].X = pointItem.X;
                this.DynamicItems[pIndex].Y = pointItem.Y;
                // Inserting at the front reverses the order, so splitPoints runs from the oldest
                // point on the left to the newest on the right.
                splitPoints.Insert(0, pointItem);
            }

            //按点连线绘制图形
            StreamGeometry pathFillGeo = new StreamGeometry();
            // The figure starts on the bottom edge below the oldest point, passes through every
            // point, and drops back to the bottom below the newest one. Because the figure is
            // filled, its area is closed along the bottom edge.
            using (StreamGeometryContext ctx = pathFillGeo.Open())
            {
                for (int pIndex = 0; pIndex < splitPoints.Count; pIndex++)
                {
                    if (pIndex == 0)
                    {
                        ctx.BeginFigure(new Point() { X = splitPoints[pIndex].X, Y = this.ActualHeightEx }, true, false);
                        ctx.LineTo(splitPoints[pIndex], true, false);
                    }
                    else
                    {
                        ctx.LineTo(new Point() { X = splitPoints[pIndex].X, Y = splitPoints[pIndex].Y }, true, false);
                        if (pIndex == splitPoints.Count - 1)
                        {
                            ctx.LineTo(new Point() { X = splitPoints[pIndex].X, Y = this.ActualHeightEx }, true, false);
                        }
                    }
                }
            }
            this.pathFill.Data = pathFillGeo;
            //向表格中添加ToolTip
            if (!this.IsMinMode)
            {
                // After new data arrives, the overlay is rebuilt for the pointer's current
                // position using the same lookup as a mouse move.
                var mousePos = System.Windows.Input.Mouse.GetPosition(this.panelBorderParent);
                this.SetMouseLenged(mousePos);
            }
        }

        #endregion

        private void panelBorderParent_MouseMove(object sender, MouseEventArgs e)
        {
            var mousePos = e.GetPosition(this.panelBorderParent);
            this.SetMouseLenged(mousePos);
        }
        private void panelBorderParent_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ClearMouseLenged();
        }
        /// <summary>
        /// Builds the hover overlay: a vertical line, a dot and a tooltip box, all added to
        /// panelBorderParent and removed again by ClearMouseLenged.
        /// </summary>
        private void SetMouseLenged(Point mouse_point)
        {
            if (this.DynamicItems == null || this.DynamicItems.Count == 0)
            {
                this.ClearMouseLenged();
                return;
            }
            // A position outside the plot area, in panelBorderParent coordinates, clears the
            // overlay.
            if (mouse_point.X < 0 || mouse_point.Y < 0)
            {
                this.ClearMouseLenged();
                return;
            }
            if (mouse_point.X > this.ActualWidthEx || mouse_point.Y > this.ActualHeightEx)
            {
                this.ClearMouseLenged();
                return;
            }

            // Half-width of the hit zone. The first sample, newest first, within 10 pixels of the
            // pointer's X is picked; with 20-pixel columns the zones of neighbouring samples just
            // touch.
            double posValue = 10;
            DynamicValueVO nearlyItem = this.DynamicItems.FirstOrDefault(A => A.X - posValue < mouse_point.X && mouse_point.X < A.X + posValue);
            if (nearlyItem == null)
            {
                this.ClearMouseLenged();
                return;
            }

            // While the pointer stays on the same sample, the existing overlay is kept instead of
            // being rebuilt on every mouse move.
            if (mouse_key == nearlyItem.Key)
            {
                //相同鼠标位置 不重置ToolTip
                return;
            }

            // The old overlay is removed first, and then mouse_key records which sample the new
            // overlay belongs to.
            this.ClearMouseLenged();

            mouse_key = nearlyItem.Key;

            SolidColorBrush colorLine = new SolidColorBrush(Color.FromRgb(247, 96, 61));

            //竖线
            double y_line_X = nearlyItem.X;
            // Keeps the marker line inside the plot: an X at or below 2 snaps to 1, and an X past
            // the width snaps to width − 1.
            y_line_X = y_line_X <= 2 ? 1 : y_line_X;
            y_line_X = y_line_X < 0 ? 0 : y_line_X;
            y_line_X = y_line_X > this.ActualWidthEx ? this.ActualWidthEx - 1 : y_line_X;
            Line yLine = new Line();
            yLine.Stroke = this.PathBorderBrush;
            yLine.StrokeThickness = 2;
            yLine.X1 = y_line_X;
            yLine.X2 = y_line_X;
            yLine.Y1 = 0;
            yLine.Y2 = this.ActualHeightEx;
            this.panelBorderParent.Children.Add(yLine);
            double pointEllipWidth = 8;
            // The 8-pixel dot is aligned to the top-left, so a margin offset of half its size
            // centres it on the point.
            double pointEllipX = nearlyItem.X - pointEllipWidth / 2;
            double pointEllipY = nearlyItem.Y - pointEllipWidth / 2 + 1;
            Ellipse ellipsePoint = new Ellipse();
            ellipsePoint.HorizontalAlignment = HorizontalAlignment.Left;
            ellipsePoint.VerticalAlignment = VerticalAlignment.Top;
            ellipsePoint.Effect = new DropShadowEffect { ShadowDepth = 0 };
            ellipsePoint.Height = pointEllipWidth;
            ellipsePoint.Width = pointEllipWidth;
            ellipsePoint.Stroke = colorLine;
            ellipsePoint.Fill = colorLine;
            ellipsePoint.Margin = new Thickness(pointEllipX, pointEllipY, 0, 0);
            this.panelBorderParent.Children.Add(ellipsePoint);

            double tWidth = 120;
            double tHeight = 60;
            // The 120×60 box sits 10 pixels right of and 5 below the point, and flips to the left
            // or above when it would reach the plot edge. For example, on a 400-pixel plot a point
            // at X 300 gives 310, and 310 + 120 ≥ 400, so the box moves to 300 − 120 − 10 = 170.
            double tX = nearlyItem.X + 10;
            if ((tX + tWidth) >= this.ActualWidthEx)
            {
                tX = nearlyItem.X - tWidth - 10;
            }
            double tY = nearlyItem.Y + 5;
            if ((tY + tHeight) >= this.ActualHeightEx)
            {
                tY = nearlyItem.Y - tHeight - 5;
            }

            TextBlock tbTest = new TextBlock();
            // The text comes from the subclass override; the base version returns an empty string.
            tbTest.Text = this.getToolTip(nearlyItem);
            tbTest.LineHeight = 23;
            tbTest.TextWrapping = TextWrapping.Wrap;
            tbTest.Foreground = new SolidColorBrush(Colors.White);
            tbTest.HorizontalAlignment = HorizontalAlignment.Center;
            tbTest.VerticalAlignment = VerticalAlignment.Center;
            Border bdTest = new Border();
            bdTest.HorizontalAlignment = HorizontalAlignment.Left;
            bdTest.VerticalAlignment = VerticalAlignment.Top;
            bdTest.Width = tWidth;
            bdTest.Height = tHeight;
            bdTest.CornerRadius = new CornerRadius(2);
            bdTest.BorderThickness = new Thickness(0);
            bdTest.Background = new SolidColorBrush(Color.FromRgb(76, 76, 76)) { Opacity = 0.7 };
            bdTest.Padding = new Thickness(0);
            bdTest.Margin = new Thickness(tX, tY, 0, 0);
            bdTest.Child = tbTest;
            this.panelBorderParent.Children.Add(bdTest);
        }
        /// <summary>
        /// Resets mouse_key so the next hover rebuilds the overlay, then removes every child of
        /// panelBorderParent except the Border named panelBorder.
        /// </summary>
        private void ClearMouseLenged()
        {
            this.mouse_key = string.Empty;

            // With one child or none, there is no overlay to remove.
            if (this.panelBorderParent.Children.Count <= 1)
            {
                return;
            }
            // The loop runs backwards so RemoveAt does not shift the indices still to be visited.
            for (int pIndex = this.panelBorderParent.Children.Count - 1; pIndex >= 0; pIndex--)
            {
                // Type names are compared case-insensitively. A non-Border child is removed
                // outright, and a Border only when it is not panelBorder, which also catches the
                // tooltip box.
                if (this.panelBorderParent.Children[pIndex].GetType().Name.ToLower() != "Border".ToLower())
                {
                    this.panelBorderParent.Children.RemoveAt(pIndex);
                }
                else
                {
                    if ((this.panelBorderParent.Children[pIndex] as FrameworkElement).Name != "panelBorder")
                    {
                        this.panelBorderParent.Children.RemoveAt(pIndex);
                    }
                }
            }
        }

        #region 弹出ToolTip

        string mouse_key = string.Empty;

        #endregion

        #region 报警线

        /// <summary>
        /// Places the warning line and its label by setting their top margins in pixels.
        /// </summary>
        private void SetWarningLine(double warning)
        {
            if (!this.isInit)
            {
                return;
            }
            /*
             * 计算报警线的Y坐标
             * 为什么100-warning？
             * 因为报警线都是以值大的为好，靠近坐标上边，值越小就必须到下边
             * 而绘制画布，则以上边为坐标原点，所以必须做排列处理
             */
            warning -= 100;
            // For example, on a 200-pixel plot a WarningValue of 70 becomes 30, so y = 30 × 2 − 2
            // = 58, and the label goes 2 pixels below the line at 60.
            warning = warning * -1;
            warning = warning > 100 ? 100 : warning;
            warning = warning < 0 ? 0 : warning;

            // A value of 100 or more ends up at 0 and pins the line to the top. A value of 0 or
            // less ends up at 100 and pins the line to the bottom, with the label just above it.
            if (warning <= 0)
            {
                this.pathWarning.Margin = new Thickness(0, 0, 0, 0);
                this.txtWarning.Margin = new Thickness(0, 2, 5, 0);
                return;
            }
            if (warning >= 100)
            {
                this.pathWarning.Margin = new Thickness(0, this.ActualHeightEx - 1, 0, 0);
                this.txtWarning.Margin = new Thickness(0, this.ActualHeightEx - 18, 5, 0);
                return;
            }

            double y = warning * this.UnitHeight;

            y = y - 2;
            y = y < 0 ? 0 : y;

            // Small pixel nudges for particular positions: exactly halfway, within 10 percent of
            // the top, and between 80 and 90 percent down.
            if (warning == 50)
            {
                y = y - 1;
            }
            if (warning <= 10)
            {
                y = y + 2;
            }
            if (warning >= 80 && warning <= 90)
            {
                y = y + 2;
            }

            this.pathWarning.Margin = new Thickness(0, y, 0, 0);
            // In the lower half the label goes 17 pixels above the line; otherwise it sits just
            // below it.
            if (warning >= 50)
            {
                this.txtWarning.Margin = new Thickness(0, y - 17, 5, 0);
            }
            else
            {
                this.txtWarning.Margin = new Thickness(0, y + 2, 5, 0);
            }
        }
        private void SetShowWarningLine(bool param)
        {
            if (!this.isInit)
            {
                return;
            }
            this.pathWarning.Visibility = param ? Visibility.Visible : Visibility.Collapsed;
            // The label always takes the line's visibility.
            this.txtWarning.Visibility = this.pathWarning.Visibility;
        }
        #endregion

        #region AbstractMethod

        /// <summary>
        /// 设置ToolTip信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        protected virtual string getToolTip(DynamicValueVO param)
        {
            return string.Empty;
        }
        #endregion

        #region JDynamicLineChart

        public JDynamicLineChart()
        {
            this.JDynamicLineChartEx(null);
        }

        public JDynamicLineChart(string machineId)
        {
            this.JDynamicLineChartEx(machineId);
        }

        /// <summary>
        /// Shared setup for both constructors: loads the XAML, stores machineId, and hooks Loaded
        /// and Unloaded. Unloaded calls UnLoadedUI, which hands off to the subclass's ClearUp.
        /// </summary>
        private void JDynamicLineChartEx(string machineId)
        {
            this.InitializeComponent();
            this.machineId = machineId;

            this.Loaded += new RoutedEventHandler(JDynamicLineChart_Loaded);
            this.Unloaded += (e, a) =>
            {
                UnLoadedUI();
            };
        }

        private void JDynamicLineChart_Loaded(object sender, RoutedEventArgs e)
        {
            // The body runs only on the first Loaded; later Loaded events leave the drawing as it
            // was.
            if (this.isInit)
            {
                return;
            }
            this.isInit = true;
            if (this.IsMinMode)
            {
                // Min mode collapses the outer rows and columns to zero and uses ten columns, so
                // the window holds eleven samples.
                this.LayoutRoot.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
                this.LayoutRoot.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);
                this.LayoutRoot.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Pixel);
                this.LayoutRoot.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
                this.HorizontalLineCount = 10;
                this.VerticalLineCount = 10;
            }

            // This must run before the warning line is placed, because SetWarningLine uses the
            // UnitHeight and ActualHeightEx computed here.
            this.DrawDefaultUI();

            if (!this.IsMinMode)
            {
                this.SetShowWarningLine(this.ShowWarningLine);
                this.SetWarningLine(this.WarningValue);
                this.panelBorderParent.MouseMove += new MouseEventHandler(panelBorderParent_MouseMove);
                this.panelBorderParent.MouseLeave += new MouseEventHandler(panelBorderParent_MouseLeave);
            }
        }

        /// <summary>
        /// Builds the background grid and axis labels and captures the plot size. SetPathData2, the
        /// tooltip and the warning line then use the size the control had when this ran.
        /// </summary>
        private void DrawDefaultUI()
        {
            this.panelBorder.BorderBrush = this.BorderBrushEx;
            this.pathFill.Stroke = this.PathBorderBrush;
            this.pathFill.Fill = this.PathFillBrush;
            this.panelLenged.Children.Clear();
            this.panelGridLine.Children.Clear();
            this.panelGridLine.ColumnDefinitions.Clear();
            this.panelGridLine.RowDefinitions.Clear();
            // In min mode the outer cells are collapsed, so LayoutRoot is measured; otherwise the
            // inner grid panel is measured.
            if (this.IsMinMode)
            {
                this.ActualWidthEx = this.LayoutRoot.ActualWidth;
                this.ActualHeightEx = this.LayoutRoot.ActualHeight;
            }
            else
            {
                this.ActualWidthEx = this.panelGridLine.ActualWidth;
                this.ActualHeightEx = this.panelGridLine.ActualHeight;
            }

            this.UnitHeight = this.ActualHeightEx / 100;

            this.ActualUnitWidth = this.ActualWidthEx / this.VerticalLineCount;
            //竖线
            for (int pIndex = 0; pIndex < this.VerticalLineCount; pIndex++)
            {
                ColumnDefinition col = new ColumnDefinition();
                col.Width = new GridLength(this.ActualUnitWidth, GridUnitType.Pixel);
                this.panelGridLine.ColumnDefinitions.Add(col);
                Border linePart = new Border();
                linePart.Background = new SolidColorBrush(Colors.Transparent);
                linePart.BorderBrush = this.SplitBrush;
                // Each column is a transparent Border with a 1-pixel left edge, except the first,
                // which has none. The row span of 100 makes it cover every row.
                if (pIndex == 0)
                {
                    linePart.BorderThickness = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    linePart.BorderThickness = new Thickness(1, 0, 0, 0);
                }
                this.panelGridLine.Children.Add(linePart);
                Grid.SetColumn(linePart, pIndex);
                Grid.SetRow(linePart, 0);
                Grid.SetRowSpan(linePart, 100);
            }


            this.ActualUnitHeight = this.ActualHeightEx / this.HorizontalLineCount;
            //横线
            for (int pIndex = 0; pIndex <= this.HorizontalLineCount; pIndex++)
            {
                // The loop runs one extra time so the bottom line gets a label as well as each
                // row's top.
                if (pIndex < this.HorizontalLineCount)
                {
                    RowDefinition row = new RowDefinition();
                    row.Height = new GridLength(this.ActualUnitHeight, GridUnitType.Pixel);
                    this.panelGridLine.RowDefinitions.Add(row);
                    Border linePart = new Border();
                    linePart.Background = new SolidColorBrush(Colors.Transparent);
                    linePart.BorderBrush = this.SplitBrush;
                    if (pIndex == 0)
                    {
                        linePart.BorderThickness = new Thickness(0);
                    }
                    else
                    {
                        linePart.BorderThickness = new Thickness(0, 1, 0, 0);
                    }
                    this.panelGridLine.Children.Add(linePart);
                    Grid.SetRow(linePart, pIndex);
                    Grid.SetColumn(linePart, 0);
                    Grid.SetColumnSpan(linePart, 100);
                }

                //Legend
                double lgTop = pIndex * this.ActualUnitHeight;
                // Row i's label sits i row heights down, except that the first is forced to 3 and
                // the last is raised 5; all are then shifted down 15. On a 200-pixel plot, row 5
                // gives 100 + 15 = 115.
                if (pIndex == 0)
                {
                    lgTop = 3;
                }
                if (pIndex == this.HorizontalLineCount)
                {
                    lgTop = lgTop - 5;
                }
                lgTop += 15;
                TextBlock tb = new TextBlock();
                tb.HorizontalAlignment = HorizontalAlignment.Right;
                tb.VerticalAlignment = VerticalAlignment.Top;
                tb.Foreground = new SolidColorBrush(Colors.Gray);
                tb.FontSize = 12;
                // Labels count down by ten, from 100 at the top to 0 at the bottom for ten rows.
                tb.Text = ((10 - pIndex) * 10).ToString();
                tb.Margin = new Thickness(0, lgTop, 3, 0);
                this.panelLenged.Children.Add(tb);
            }
        }

        #endregion

        #region AbstractMethod

        /// <summary>
        /// 卸载界面
        /// </summary>
        public void UnLoadedUI()
        {
            ClearUp();
        }

        /// <summary>
        /// Subclasses override this to release what they started; the base version does nothing.
        /// </summary>
        protected virtual void ClearUp() { }

        #endregion
    }
}
