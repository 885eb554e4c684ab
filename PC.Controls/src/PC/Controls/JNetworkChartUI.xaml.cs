#pragma warning disable 1591

namespace PC.Controls {
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using PC.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    
    
    /// <summary>
    /// JNetworkChartUI
    /// </summary>
    public partial class JNetworkChartUI : System.Windows.Controls.UserControl {
        
        private string machineId;

        private bool isInit;

        private PC.Common.MonitorNetworkViewModel monitor_network_vm;

        /// <summary>
        /// The recipient key is per instance (type name plus hash code), so unregistering on unload
        /// removes only this chart's handler.
        /// </summary>
        private string message_recipient_key;

        /// <summary>
        /// These are the grid divisions. VerticalLineCount also sets the spacing between samples
        /// and how many are kept (VerticalLineCount + 2).
        /// </summary>
        private int HorizontalLineCount = 10;

        private int VerticalLineCount = 20;

        private double ActualWidthEx;

        private double ActualHeightEx;

        private double ActualUnitWidth;

        private double ActualUnitHeight;

        private System.Windows.Media.SolidColorBrush SplitBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(238, 222, 207));

        private System.Windows.Media.SolidColorBrush BorderBrushEx = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(167, 79, 1));

        private System.Windows.Media.SolidColorBrush NetworkUpBorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(167, 79, 1));

        private System.Windows.Media.SolidColorBrush NetworkUpFillBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(224, 163, 109)) {
                Opacity = 0.3};

        private System.Windows.Media.SolidColorBrush NetworkDownBorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(88, 176, 254));

        private System.Windows.Media.SolidColorBrush NetworkDownFillBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(178, 212, 243)) {
                Opacity = 0.3};

        private System.Collections.Generic.List<JNetworkChartUI.DynamicValueVO> DynamicItems {
            get;
            set;
        }

        /// <summary>
        /// Pixels per unit of the current scale, set by SetNetworkType. For example, a height of
        /// 200 on the 500 Kbps scale gives 0.4.
        /// </summary>
        private double UnitHeight;

        /// <summary>
        /// ConvertEx divides flows by 1024 or by 1024 × 1024 depending on whether this member's
        /// name holds "KB" or "MB".
        /// </summary>
        private JNetworkChartUI.eMaxNetwork NetworkType = JNetworkChartUI.eMaxNetwork.KB100;

        private bool isMinMode;
        #region 属性


        /// <summary>
        /// IsMinMode is read only once, on the first Loaded, so it must be set before the control
        /// is shown.
        /// </summary>
        public bool IsMinMode {
            get {
                return isMinMode;
            }
            set {
                if ((this.isMinMode != value)) {
                    this.isMinMode = value;
                }
            }
        }

        public bool MainPanel {
            get;
            set;
        }

        #endregion 属性


        /// <summary>
        /// JNetworkChartUI
        /// </summary>
        public JNetworkChartUI(string machineId, bool mainPanel = false) {
            this.JNetworkChartUIEx(machineId);
            this.MainPanel = mainPanel;
        }

        /// <summary>
        /// JNetworkChartUI
        /// </summary>
        public void JNetworkChartUIEx(string machineId) {
            this.InitializeComponent();
            this.message_recipient_key = string.Format("{0}_{1}", this.GetType().FullName, this.GetHashCode().ToString());
            this.machineId = machineId;
            this.monitor_network_vm = MonitorNetworkViewModel.CreateInstance(machineId);
            this.Loaded += this.JNetworkChartUI_Loaded;
            this.Unloaded += (object sender, RoutedEventArgs args) => {
                UnLoadedUI();
            };
        }

        /// <summary>
        /// JNetworkChartUI_Loaded
        /// </summary>
        private void JNetworkChartUI_Loaded(object sender, RoutedEventArgs e) {
            // Registering and starting the timer happen on every Loaded and are undone by
            // UnLoadedUI on every Unloaded; only the layout below is one-time.
            IMessengerEx.Register(machineId, this.message_recipient_key, PC.Common.eNotifyType.MonitorNetworkNotifyKey, new Action<NotificationMessage>(OnMonitorNetworkNotify));
            this.monitor_network_vm.StartTimerCommand.Execute(null);
            // Loaded fires again whenever the control is re-added to the tree. The grid, legend
            // and mouse handlers must not be added twice.
            if (this.isInit) {
                return;
            }
            this.isInit = true;
            if (this.IsMinMode) {
                // Min mode collapses the outer rows and columns of LayoutRoot, leaving only the
                // plot.
                this.LayoutRoot.ColumnDefinitions[0].Width = new GridLength(0, GridUnitType.Pixel);
                this.LayoutRoot.ColumnDefinitions[2].Width = new GridLength(0, GridUnitType.Pixel);
                this.LayoutRoot.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Pixel);
                this.LayoutRoot.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Pixel);
                // Min mode uses ten columns, so 12 samples are kept instead of 22.
                this.HorizontalLineCount = 10;
                this.VerticalLineCount = 10;
            }
            else {
                SetLegend();
                this.panelBorderParent.MouseMove += this.panelBorderParent_MouseMove;
                this.panelBorderParent.MouseLeave += this.panelBorderParent_MouseLeave;
            }

            // This must run before AddValue2, because points are placed from the widths and
            // heights measured here.
            DrawDefaultUI();

            if (this.monitor_network_vm.ItemsSource != null && this.monitor_network_vm.ItemsSource.Count > 0) {
                // Samples the view model already holds are drawn at once instead of waiting for
                // the next notification.
                var tmp_list = this.monitor_network_vm.ItemsSource.Select(A => {
                    return JsonHelper.JsonCopy<DynamicValueVO>(A);
                }).ToList();

                AddValue2(tmp_list);

                // The caption shows the newest sample by CreateTime.
                SetDesc(tmp_list.OrderByDescending(A => A.CreateTime).ToList()[0]);
            }
        }

        /// <summary>
        /// DrawDefaultUI
        /// </summary>
        private void DrawDefaultUI() {
            this.panelBorder.BorderBrush = this.BorderBrushEx;
            this.pathNetUpFill.Stroke = this.NetworkUpBorderBrush;
            this.pathNetUpFill.Fill = this.NetworkUpFillBrush;
            this.pathNetDownFill.Stroke = this.NetworkDownBorderBrush;
            this.pathNetDownFill.Fill = this.NetworkDownFillBrush;

            this.panelGridLine.Children.Clear();
            this.panelGridLine.ColumnDefinitions.Clear();
            this.panelGridLine.RowDefinitions.Clear();

            // 将panelBorder的宽度分成不同的单元  
            if (IsMinMode) {
                // DrawDefaultUI runs only on the first Loaded, so these pixel sizes stay as they
                // were measured then.
                this.ActualWidthEx = LayoutRoot.ActualWidth;
                this.ActualHeightEx = LayoutRoot.ActualHeight;
            }
            else {
                this.ActualWidthEx = this.panelGridLine.ActualWidth;
                this.ActualHeightEx = this.panelGridLine.ActualHeight;
            }

            // For example, 400 px wide with 20 columns gives 20 px per column, which is also the
            // step between samples.
            this.ActualUnitWidth = this.ActualWidthEx / this.VerticalLineCount;
            for (int i = 0; (i < this.VerticalLineCount); i = (i + 1)) {
                this.panelGridLine.ColumnDefinitions.Add(new ColumnDefinition {
                        Width = new GridLength(this.ActualUnitWidth, GridUnitType.Pixel)});
                Border tmp_item = new Border();
                tmp_item.Background = new SolidColorBrush(Colors.Transparent);
                tmp_item.BorderBrush = this.SplitBrush;
                // The first column gets no left line, because the panel border already draws that
                // edge.
                if (i == 0) {
                    tmp_item.BorderThickness = new Thickness(0, 0, 0, 0);
                }
                else {
                    tmp_item.BorderThickness = new Thickness(1, 0, 0, 0);
                }
                this.panelGridLine.Children.Add(tmp_item);
                Grid.SetColumn(tmp_item, i);
                Grid.SetRow(tmp_item, 0);
                // A span of 100 covers every row whatever the count.
                Grid.SetRowSpan(tmp_item, 100);
            }

            // 将panelBorder的高度分成不同的单元  
            this.ActualUnitHeight = this.ActualHeightEx / this.HorizontalLineCount;
            for (int j = 0; (j < this.HorizontalLineCount); j = (j + 1)) {
                this.panelGridLine.RowDefinitions.Add(new RowDefinition {
                        Height = new GridLength(this.ActualUnitHeight, GridUnitType.Pixel)});
                Border tmp_item = new Border();
                tmp_item.Background = new SolidColorBrush(Colors.Transparent);
                tmp_item.BorderBrush = this.SplitBrush;
                if (j == 0) {
                    tmp_item.BorderThickness = new Thickness(0d);
                }
                else {
                    tmp_item.BorderThickness = new Thickness(0, 1, 0, 0);
                }
                this.panelGridLine.Children.Add(tmp_item);
                Grid.SetRow(tmp_item, j);
                Grid.SetColumn(tmp_item, 0);
                Grid.SetColumnSpan(tmp_item, 100);
            }
        }

        /// <summary>
        /// 设置图表说明
        /// </summary>
        private void SetLegend() {
            System.Windows.Shapes.Rectangle shap = new System.Windows.Shapes.Rectangle();
            shap.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            shap.StrokeThickness = 1;
            shap.Stroke = this.NetworkUpBorderBrush;
            shap.Fill = this.NetworkUpFillBrush;
            shap.Width = 11;
            shap.Height = 11;
            panelLegend.Children.Add(shap);

            System.Windows.Controls.TextBlock txt = new System.Windows.Controls.TextBlock();
            txt.Margin = new System.Windows.Thickness(2, 0, 0, 0);
            txt.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
            txt.Text = "出网流量";
            panelLegend.Children.Add(txt);

            shap = new System.Windows.Shapes.Rectangle();
            shap.Margin = new System.Windows.Thickness(10, 0, 0, 0);
            shap.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            shap.StrokeThickness = 1;
            shap.Stroke = this.NetworkDownBorderBrush;
            shap.Fill = this.NetworkDownFillBrush;
            shap.StrokeDashArray = new System.Windows.Media.DoubleCollection {
                    2};
            shap.Width = 11;
            shap.Height = 11;
            panelLegend.Children.Add(shap);

            txt = new System.Windows.Controls.TextBlock();
            txt.Margin = new System.Windows.Thickness(2, 0, 0, 0);
            txt.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
            txt.Text = "入网流量";
            panelLegend.Children.Add(txt);
        }

        /// <summary>
        /// OnMonitorNetworkNotify
        /// </summary>
        private void OnMonitorNetworkNotify(NotificationMessage notify) {
            // Notification carries the machine id, so messages for other servers are ignored.
            if ((notify.Notification != machineId)) {
                return;
            }
            // The main panel pauses while realtime monitoring is off; other instances keep
            // drawing.
            if ((Resource.RealtimeMonitoring == false && this.MainPanel)) {
                return;
            }
            MonitorNetworkVO tmp_network_vo = notify.Target as MonitorNetworkVO;
            if (tmp_network_vo == null) {
                return;
            }

            // All drawing is posted to the dispatcher, because the chart's elements may only be
            // touched from their own thread.
            this.Dispatcher.BeginInvoke(new Action(() => {
                // JsonCopy yields the DynamicValueVO subclass that carries the key and point
                // fields.
                var tmp_network_vo_ex = JsonHelper.JsonCopy<DynamicValueVO>(tmp_network_vo);
                #region 说明

                SetDesc(tmp_network_vo_ex);

                #endregion 说明

                // 图表数据 
                AddValue2(tmp_network_vo_ex);
            }));
        }

        /// <summary>
        /// AddValue2
        /// </summary>
        private void AddValue2(DynamicValueVO param) {
            AddValue2(new List<DynamicValueVO>() {
                param});

        }

        /// <summary>
        /// AddValue2
        /// </summary>
        private void AddValue2(List<DynamicValueVO> param) {

            if ((this.DynamicItems == null)) {
                this.DynamicItems = new System.Collections.Generic.List<DynamicValueVO>();
            }
            // Walking backwards with Insert(0) puts param at the front in its own order; the sort
            // below sets the final order anyway.
            for (int i = (param.Count - 1); (i >= 0); i--) {
                // SetMouseLenged uses key to recognise the hovered sample, so a sample with an
                // empty key gets a new one.
                if (string.IsNullOrEmpty(param[i].key)) {
                    param[i].key = PC.Common.Guid.NewGuid();
                }

                this.DynamicItems.Insert(0, param[i]);
            }

            // A lone sample is doubled so the figure gets a run along the values and a drop back
            // to the bottom. One point alone gives only a vertical line.
            if ((this.DynamicItems.Count == 1)) {
                this.DynamicItems.Insert(0, JsonHelper.JsonCopy<DynamicValueVO>(param[0]));
            }

            // Sorted newest first: index 0 is drawn at the right edge.
            this.DynamicItems = this.DynamicItems.OrderByDescending(A => A.CreateTime).ToList();

            // This keeps VerticalLineCount + 2 samples, 22 by default. That is 21 positions from
            // the right edge (i = 0) to the left edge (i = 20), plus one past it so the area runs
            // off the panel.
            while ((this.DynamicItems.Count > (this.VerticalLineCount + 2))) {
                this.DynamicItems.RemoveAt((this.DynamicItems.Count - 1));
            }

            SetPathData2();
        }

        /// <summary> 
        /// SetPathData 
        /// </summary> 
        private void SetPathData2() {
            // At least one sample is required, because Max throws on an empty list. AddValue2 is
            // only called with non-empty lists.
            double max_up_flow = this.DynamicItems.Select(A => A.up_flow).ToList().Max();
            double max_down_flow = this.DynamicItems.Select(A => A.down_flow).ToList().Max();

            var max_all_flow = max_up_flow > max_down_flow ? max_up_flow : max_down_flow;

            // The scale follows the larger of the two directions, so both curves share one axis.
            SetNetworkType(max_all_flow);

            var tmp_list = new List<DynamicValueVO>();
            for (int i = 0; (i < this.DynamicItems.Count); i = (i + 1)) {

                // ConvertEx carries only the flows and their scaled values. Positions are computed
                // on the result and written back to DynamicItems[i] for hit-testing.
                var tmp_dynamicvalue_i = ConvertEx(this.DynamicItems[i]);

                // For example, with width 400 and unit 20: i = 0 gives 400 + 1, i = 20 gives 0,
                // and i = 21 gives -20.
                tmp_dynamicvalue_i.pointX = (i * this.ActualUnitWidth);
                tmp_dynamicvalue_i.pointX = (this.ActualWidthEx - tmp_dynamicvalue_i.pointX);
                if (tmp_dynamicvalue_i.pointX > 0) {
                    tmp_dynamicvalue_i.pointX = tmp_dynamicvalue_i.pointX + 1d;
                }

                // Zero or negative flows sit just above the bottom (height − 4 after the shift
                // below) so the line stays visible.
                if (tmp_dynamicvalue_i.up_flow_ex <= 0) {
                    tmp_dynamicvalue_i.up_pointY = (this.ActualHeightEx - 3);
                }
                else {
                    // For example, height 200 on the 500 Kbps scale (0.4 px per unit) with 250
                    // units gives 200 − 100 = 100, then 99 after the shift. The result is clamped
                    // to 0 … height − 1.
                    tmp_dynamicvalue_i.up_pointY = tmp_dynamicvalue_i.up_flow_ex * this.UnitHeight;
                    tmp_dynamicvalue_i.up_pointY = this.ActualHeightEx - tmp_dynamicvalue_i.up_pointY;
                }
                tmp_dynamicvalue_i.up_pointY -= 1;//此处需要和边框对齐
                tmp_dynamicvalue_i.up_pointY = tmp_dynamicvalue_i.up_pointY < 0 ? 0 : tmp_dynamicvalue_i.up_pointY;
                tmp_dynamicvalue_i.up_pointY = tmp_dynamicvalue_i.up_pointY > this.ActualHeightEx - 1 ? this.ActualHeightEx - 1 : tmp_dynamicvalue_i.up_pointY;

                if (tmp_dynamicvalue_i.down_flow_ex <= 0) {
                    tmp_dynamicvalue_i.down_pointY = (this.ActualHeightEx - 3);
                }
                else {
                    tmp_dynamicvalue_i.down_pointY = tmp_dynamicvalue_i.down_flow_ex * this.UnitHeight;
                    tmp_dynamicvalue_i.down_pointY = this.ActualHeightEx - tmp_dynamicvalue_i.down_pointY;
                }
                tmp_dynamicvalue_i.down_pointY -= 1;//此处需要和边框对齐
                tmp_dynamicvalue_i.down_pointY = tmp_dynamicvalue_i.down_pointY < 0 ? 0 : tmp_dynamicvalue_i.down_pointY;
                tmp_dynamicvalue_i.down_pointY = tmp_dynamicvalue_i.down_pointY > this.ActualHeightEx - 1 ? this.ActualHeightEx - 1 : tmp_dynamicvalue_i.down_pointY;

                this.DynamicItems[i].pointX = tmp_dynamicvalue_i.pointX;
                this.DynamicItems[i].up_pointY = tmp_dynamicvalue_i.up_pointY;
                this.DynamicItems[i].down_pointY = tmp_dynamicvalue_i.down_pointY;


                // Insert(0) reverses the order, so the path runs from the oldest sample (left) to
                // the newest (right).
                tmp_list.Insert(0, tmp_dynamicvalue_i);

            }

            StreamGeometry tmp_streamgeometry_ex_1 = new StreamGeometry();
            using (StreamGeometryContext ctx = tmp_streamgeometry_ex_1.Open()) {

                for (int i = 0; (i < tmp_list.Count); i = (i + 1)) {
                    Point tmp_point_i;
                    tmp_point_i = new Point();
                    tmp_point_i.X = tmp_list[i].pointX;
                    tmp_point_i.Y = tmp_list[i].up_pointY;

                    if ((i == 0)) {
                        // Each area starts at the bottom under the first point and drops back to
                        // the bottom after the last. The figure is filled but not closed, so the
                        // bottom edge is filled but not stroked.
                        ctx.BeginFigure(new Point {
                                X = tmp_point_i.X, Y = this.ActualHeightEx}, true, false);
                        ctx.LineTo(tmp_point_i, true, false);
                    }
                    else {
                        ctx.LineTo(new Point {
                                X = tmp_point_i.X, Y = tmp_point_i.Y}, true, false);
                        if ((i == (tmp_list.Count - 1))) {
                            ctx.LineTo(new Point {
                                    X = tmp_point_i.X, Y = this.ActualHeightEx}, true, false);
                        }
                    }

                }

            }

            this.pathNetUpFill.Data = tmp_streamgeometry_ex_1;

            StreamGeometry tmp_streamgeometry_ex_2 = new StreamGeometry();
            using (StreamGeometryContext ctx = tmp_streamgeometry_ex_2.Open()) {

                for (int i = 0; (i < tmp_list.Count); i = (i + 1)) {
                    Point tmp_point_i;
                    tmp_point_i = new Point();
                    tmp_point_i.X = tmp_list[i].pointX;
                    tmp_point_i.Y = tmp_list[i].down_pointY;

                    if ((i == 0)) {
                        ctx.BeginFigure(new Point {
                                X = tmp_point_i.X, Y = this.ActualHeightEx}, true, false);
                        ctx.LineTo(tmp_point_i, true, false);
                    }
                    else {
                        ctx.LineTo(new Point {
                                X = tmp_point_i.X, Y = tmp_point_i.Y}, true, false);
                        if ((i == (tmp_list.Count - 1))) {
                            ctx.LineTo(new Point {
                                    X = tmp_point_i.X, Y = this.ActualHeightEx}, true, false);
                        }
                    }

                }

            }

            this.pathNetDownFill.Data = tmp_streamgeometry_ex_2;

            // The points moved under a still mouse, so the hover marker is rebuilt for the current
            // position.
            if ((this.IsMinMode == false)) {
                System.Windows.Point tmp_mouse = Mouse.GetPosition(this.panelBorderParent);
                SetMouseLenged(tmp_mouse);
            }
        }
        private string mouse_key = string.Empty;

        /// <summary>
        /// panelBorderParent_MouseMove
        /// </summary>
        private void panelBorderParent_MouseMove(object sender, MouseEventArgs e) {
            System.Windows.Point tmp_mouse = e.GetPosition(this.panelBorderParent);
            SetMouseLenged(tmp_mouse);
        }

        /// <summary>
        /// panelBorderParent_MouseLeave
        /// </summary>
        private void panelBorderParent_MouseLeave(object sender, MouseEventArgs e) {
            ClearMouseLenged();
        }

        /// <summary>
        /// SetMouseLenged
        /// </summary>
        private void SetMouseLenged(System.Windows.Point mouse_point) {
            if (DynamicItems == null || DynamicItems.Count == 0) {
                ClearMouseLenged();
                return;
            }

            // Outside the plot area the marker is removed.
            if (mouse_point.X < 0 || mouse_point.Y < 0 || mouse_point.X > ActualWidthEx || mouse_point.Y > ActualHeightEx) {
                ClearMouseLenged();
                return;
            }

            // A sample is hit within ±10 px of its X. With 20 px steps the windows touch, and
            // FirstOrDefault takes the newest match.
            double posValue = 10d;
            DynamicValueVO mouse_point_find = DynamicItems.FirstOrDefault(A => ((A.pointX) - posValue) < mouse_point.X && mouse_point.X < ((A.pointX) + posValue));

            if (mouse_point_find == null) {
                ClearMouseLenged();
                return;
            }

            // When the mouse is still over the same sample, the existing marker is kept rather
            // than rebuilt on every move.
            if ((this.mouse_key == mouse_point_find.key)) {
                return;
            }

            // 清除竖线  
            ClearMouseLenged();

            this.mouse_key = mouse_point_find.key;
            var tmp_mouse_x = mouse_point_find.pointX + 1;

            // For example, the newest sample at 401 gives 402, which is beyond width 400, so 399
            // is used; the left-most sample at 0 gives 1.
            tmp_mouse_x = tmp_mouse_x <= 2 ? 1 : tmp_mouse_x;

            tmp_mouse_x = tmp_mouse_x < 0 ? 0 : tmp_mouse_x;
            tmp_mouse_x = tmp_mouse_x > this.ActualWidthEx ? this.ActualWidthEx - 1 : tmp_mouse_x;

            System.Windows.Shapes.Line tmp_mouse_line = new System.Windows.Shapes.Line();
            tmp_mouse_line.Stroke = new SolidColorBrush(Color.FromRgb(103, 147, 243));
            tmp_mouse_line.StrokeThickness = 2;
            tmp_mouse_line.X1 = tmp_mouse_x;
            tmp_mouse_line.X2 = tmp_mouse_x;
            tmp_mouse_line.Y1 = 0;
            tmp_mouse_line.Y2 = this.ActualHeightEx;
            this.panelBorderParent.Children.Add(tmp_mouse_line);

            // 添加圆点  
            double pathCircleRadius = 8;

            double up_pointX = mouse_point_find.pointX - (pathCircleRadius / 2) + 1;
            // Near the left edge the dots are pinned at −4, and near the right at width − 4, so at
            // most half of a dot sticks out.
            if (up_pointX - (pathCircleRadius / 2) < 0) {
                up_pointX = 0 - (pathCircleRadius / 2);
            }
            if (up_pointX + (pathCircleRadius / 2) > this.ActualWidthEx) {
                up_pointX = this.ActualWidthEx - (pathCircleRadius / 2);
            }

            double up_pointY = mouse_point_find.up_pointY - (pathCircleRadius / 2) + 1;
            Ellipse up_path_circle = new Ellipse();
            up_path_circle.HorizontalAlignment = HorizontalAlignment.Left;
            up_path_circle.VerticalAlignment = VerticalAlignment.Top;
            up_path_circle.Effect = new System.Windows.Media.Effects.DropShadowEffect() {
                    ShadowDepth = 0};
            up_path_circle.Height = pathCircleRadius;
            up_path_circle.Width = pathCircleRadius;
            up_path_circle.Stroke = this.NetworkUpBorderBrush;
            up_path_circle.Fill = this.NetworkUpBorderBrush;
            up_path_circle.Margin = new Thickness(up_pointX, up_pointY, 0, 0);
            this.panelBorderParent.Children.Add(up_path_circle);

            double down_pointY = mouse_point_find.down_pointY - (pathCircleRadius / 2) + 1;
            Ellipse down_path_circle = new Ellipse();
            down_path_circle.HorizontalAlignment = HorizontalAlignment.Left;
            down_path_circle.VerticalAlignment = VerticalAlignment.Top;
            down_path_circle.Effect = new System.Windows.Media.Effects.DropShadowEffect() {
                    ShadowDepth = 0};
            down_path_circle.Height = pathCircleRadius;
            down_path_circle.Width = pathCircleRadius;
            down_path_circle.Stroke = this.NetworkDownBorderBrush;
            down_path_circle.Fill = this.NetworkDownBorderBrush;
            // Both dots share up_pointX; only Y differs.
            down_path_circle.Margin = new Thickness(up_pointX, down_pointY, 0, 0);
            this.panelBorderParent.Children.Add(down_path_circle);

            double toolTipWitdh = 220;
            double toolTipHeight = 80;

            // The tooltip sits 10 px right of the sample and flips to its left when it would cross
            // the right edge.
            double err_pointX = mouse_point_find.pointX + 10;
            if ((err_pointX + toolTipWitdh) >= this.ActualWidthEx) {
                err_pointX = mouse_point_find.pointX - toolTipWitdh - 10;
            }

            // Vertically it starts 5 px below the lower dot (the larger Y), and moves up by its
            // height plus 10 when it would cross the bottom.
            var err_max_pointY = mouse_point_find.up_pointY > mouse_point_find.down_pointY ? mouse_point_find.up_pointY : mouse_point_find.down_pointY;
            err_max_pointY += 5;
            if ((err_max_pointY + toolTipHeight) >= this.ActualHeightEx) {
                err_max_pointY = err_max_pointY - toolTipHeight - 10;
            }

            TextBlock err_textblock_ex = new TextBlock();
            err_textblock_ex.Text = getToolTip(mouse_point_find);
            err_textblock_ex.LineHeight = 23;
            err_textblock_ex.TextWrapping = System.Windows.TextWrapping.Wrap;
            err_textblock_ex.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
            err_textblock_ex.HorizontalAlignment = HorizontalAlignment.Center;
            err_textblock_ex.VerticalAlignment = VerticalAlignment.Center;

            Border err_ex = new Border();
            err_ex.HorizontalAlignment = HorizontalAlignment.Left;
            err_ex.VerticalAlignment = VerticalAlignment.Top;
            err_ex.Width = toolTipWitdh;
            err_ex.Height = toolTipHeight;
            err_ex.CornerRadius = new CornerRadius(2d);
            err_ex.BorderThickness = new Thickness(0d);
            err_ex.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(76, 76, 76)) {
                    Opacity = 0.7};
            err_ex.Padding = new Thickness(0d);
            err_ex.Margin = new Thickness(err_pointX, err_max_pointY, 0, 0);
            err_ex.Child = err_textblock_ex;
            this.panelBorderParent.Children.Add(err_ex);
        }

        /// <summary>
        /// 清除鼠标竖线 
        /// </summary>
        private void ClearMouseLenged() {
            // mouse_key is reset so the next hover always rebuilds the marker.
            this.mouse_key = string.Empty;

            // With one child or none, only panelBorder is left to keep.
            if (this.panelBorderParent.Children.Count <= 1) {
                return;
            }
            for (int i = (this.panelBorderParent.Children.Count - 1); (i >= 0); i--) {
                // Everything except the Border named panelBorder is removed: the line, both dots
                // and the tooltip Border.
                if ((this.panelBorderParent.Children[i].GetType().Name.ToLower() != "Border".ToLower())) {
                    this.panelBorderParent.Children.RemoveAt(i);
                    continue;
                }
                if (((this.panelBorderParent.Children[i] as FrameworkElement).Name != "panelBorder")) {
                    this.panelBorderParent.Children.RemoveAt(i);
                }
            }
        }

        public string getTitleDesc() {
            // Returns the scale from the title; for example, "网络流量(500 Kbps)" gives "500 Kbps".
            string tmp_txt = txtTitle.Text;
            tmp_txt = tmp_txt.Replace("网络流量", "");
            tmp_txt = tmp_txt.Replace("(", "");
            tmp_txt = tmp_txt.Replace(")", "");
            return tmp_txt;
        }

        public void UnLoadedUI() {
            IMessengerEx.Unregister(machineId, this.message_recipient_key, eNotifyType.MonitorNetworkNotifyKey);
            if ((this.monitor_network_vm != null)) {
                this.monitor_network_vm.StopTimerCommand.Execute(null);
            }
        }

        /// <summary>
        /// 根据值设置网速  
        /// </summary>
        private void SetNetworkType(double maxValue) {
            // The peak is compared against 1024 multiples, and the first threshold it exceeds
            // picks the scale. UnitHeight maps the top of that scale to the full height. For
            // example, a peak of 200 × 1024 exceeds 100 × 1024, giving the 500 Kbps scale with
            // UnitHeight = height / 500.
            if (maxValue > (1024 * 1024 * 500)) {
                NetworkType = eMaxNetwork.MB1000;
                UnitHeight = ActualHeightEx / 1000;
                this.txtTitle.Text = "网络流量(1000 Mbps)";
                return;
            }
            if (maxValue > (1024 * 1024 * 100)) {
                NetworkType = eMaxNetwork.MB500;
                UnitHeight = ActualHeightEx / 500;
                this.txtTitle.Text = "网络流量(500 Mbps)";
                return;
            }
            if (maxValue > (1024 * 1024 * 50)) {
                NetworkType = eMaxNetwork.MB100;
                UnitHeight = ActualHeightEx / 100;
                this.txtTitle.Text = "网络流量(100 Mbps)";
                return;
            }
            if (maxValue > (1024 * 1024 * 10)) {
                NetworkType = eMaxNetwork.MB50;
                UnitHeight = ActualHeightEx / 50;
                this.txtTitle.Text = "网络流量(50 Mbps)";
                return;
            }
            if (maxValue > (1024 * 1024)) {
                NetworkType = eMaxNetwork.MB10;
                UnitHeight = ActualHeightEx / 10;
                this.txtTitle.Text = "网络流量(10 Mbps)";
                return;
            }
            if (maxValue > (1024 * 500)) {
                NetworkType = eMaxNetwork.KB1024;
                UnitHeight = ActualHeightEx / 1024;
                this.txtTitle.Text = "网络流量(1024 Kbps)";
                return;
            }
            if (maxValue > (1024 * 100)) {
                NetworkType = eMaxNetwork.KB500;
                UnitHeight = ActualHeightEx / 500;
                this.txtTitle.Text = "网络流量(500 Kbps)";
                return;
            }
            if (maxValue > (1024 * 50)) {
                NetworkType = eMaxNetwork.KB100;
                UnitHeight = ActualHeightEx / 100;
                this.txtTitle.Text = "网络流量(100 Kbps)";
                return;
            }
            if (maxValue > (1024 * 10)) {
                NetworkType = eMaxNetwork.KB50;
                UnitHeight = ActualHeightEx / 50;
                this.txtTitle.Text = "网络流量(50 Kbps)";
                return;
            }
            NetworkType = eMaxNetwork.KB10;
            UnitHeight = ActualHeightEx / 10;
            this.txtTitle.Text = "网络流量(10 Kbps)";
        }

        private DynamicValueVO ConvertEx(DynamicValueVO param) {
            DynamicValueVO tmp_dynamicvalue_ex = new DynamicValueVO() {
                    down_flow = param.down_flow,
                    up_flow = param.up_flow};
            // The divisor is chosen by the member name, so an eMaxNetwork member without "KB" or
            // "MB" would leave down_flow_ex and up_flow_ex unset.
            if (this.NetworkType.ToString().ToUpper().IndexOf("MB") != -1) {
                tmp_dynamicvalue_ex.down_flow_ex = param.down_flow / (1024d * 1024d);
                tmp_dynamicvalue_ex.up_flow_ex = param.up_flow / (1024d * 1024d);
            }

            if (this.NetworkType.ToString().ToUpper().IndexOf("KB") != -1) {
                tmp_dynamicvalue_ex.down_flow_ex = param.down_flow / 1024d;
                tmp_dynamicvalue_ex.up_flow_ex = param.up_flow / 1024d;
            }

            return tmp_dynamicvalue_ex;
        }

        /// <summary>
        /// SetDesc
        /// </summary>
        private void SetDesc(DynamicValueVO tmp_network_vo) {
            string up_flow = string.Format("{0}({1})", tmp_network_vo.up_flow_desc, tmp_network_vo.up_flow_ex_desc);

            string down_flow = string.Format("{0}({1})", tmp_network_vo.down_flow_desc, tmp_network_vo.down_flow_ex_desc);

            this.txtMessage.Text = string.Format("采样时间：{0}  出网流量：{1} 入网流量：{2}", tmp_network_vo.CreateTime.ToString("HH:mm:ss"), up_flow, down_flow);
        }

        /// <summary>
        /// getToolTip
        /// </summary>
        private string getToolTip(DynamicValueVO param) {
            string up_flow = string.Format("{0}({1})", param.up_flow_desc, param.up_flow_ex_desc);

            string down_flow = string.Format("{0}({1})", param.down_flow_desc, param.down_flow_ex_desc);

            return string.Format("采样时间：{0}\r\n出网流量：{1}\r\n入网流量：{2}", param.CreateTime.ToString("HH:mm:ss"), up_flow, down_flow);
        }

        private enum eMaxNetwork {

            /// <summary>
            /// KB10
            /// </summary>
            KB10 = 0,

            /// <summary>
            /// KB50
            /// </summary>
            KB50 = 1,

            /// <summary>
            /// KB100
            /// </summary>
            KB100 = 2,

            /// <summary>
            /// KB500
            /// </summary>
            KB500 = 3,

            /// <summary>
            /// KB1024
            /// </summary>
            KB1024 = 4,

            /// <summary>
            /// MB10
            /// </summary>
            MB10 = 5,

            /// <summary>
            /// MB50
            /// </summary>
            MB50 = 6,

            /// <summary>
            /// MB100
            /// </summary>
            MB100 = 7,

            /// <summary>
            /// MB500
            /// </summary>
            MB500 = 8,

            /// <summary>
            /// MB1000
            /// </summary>
            MB1000 = 9,
        }

        /// <summary>
        /// DynamicValueVO
        /// </summary>
        private class DynamicValueVO : MonitorNetworkVO {

            /// <summary>
            /// Identifies a sample for the hover marker; AddValue2 sets it when empty.
            /// </summary>
            public string key {
                get;
                set;
            }

            /// <summary>
            /// Pixel position from SetPathData2, kept so SetMouseLenged can hit-test against it.
            /// </summary>
            public double pointX {
                get;
                set;
            }

            public double up_pointY {
                get;
                set;
            }

            public double down_pointY {
                get;
                set;
            }
        }
    }
}

#pragma warning restore 1591
