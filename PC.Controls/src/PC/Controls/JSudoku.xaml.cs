/*
 * Implements a nine-point drag-to-connect pattern input. On load it caches the centre of each cell
 * chk1–chk9 in panelMove coordinates, keyed "1"–"9". Pressing on a cell starts the pattern. Moving
 * onto each unchecked cell checks it, appends its Tag to Password and draws segments between cell
 * centres. ExistPoint also picks up a cell that lies midway on a straight run, so it is not
 * skipped. Releasing with at least four characters raises OnJoinCompleted with Password; shorter
 * patterns, leaving the panel or moving with the button up clear lines, checks and Password
 * through ResetLine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using System.Windows.Resources;
using PC.Common;

namespace PC.Controls
{
    /// <summary>
    /// 数独
    /// </summary>
    public partial class JSudoku : UserControl
    {
        #region public value
        public bool ShowMask
        {
            get { return (bool)GetValue(ShowMaskProperty); }
            set { SetValue(ShowMaskProperty, value); }
        }

        public static readonly DependencyProperty ShowMaskProperty =
            DependencyProperty.Register("ShowMask", typeof(bool), typeof(JSudoku), new PropertyMetadata(OnShowMaskPropertyChanged));

        /// <summary>
        /// Forwards the new value to jLoading1.ShowMask; the cast relies on the property being
        /// registered as bool.
        /// </summary>
        public static void OnShowMaskPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
            { return; }
            JSudoku soFabric = sender as JSudoku;
            soFabric.jLoading1.ShowMask = (bool)e.NewValue;
        }


        /// <summary>
        /// 默认提示
        /// </summary>
        private const string DefaultMessage = "请连接至少4个点";

        /// <summary>
        /// 提示
        /// </summary>
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(JSudoku), new PropertyMetadata(OnMessagePropertyChanged));

        /// <summary>
        /// Mirrors Message into txtMsg, so assigning Message (including the DefaultMessage resets
        /// below) is how the on-screen prompt changes.
        /// </summary>
        private static void OnMessagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            JSudoku objSudo = sender as JSudoku;
            if ((string)e.NewValue == (string)e.OldValue)
            { return; }
            objSudo.txtMsg.Text = e.NewValue.ToString();
        }

        /// <summary>
        /// 宽
        /// </summary>
        public double WidthEx
        {
            get { return (double)GetValue(WidthExProperty); }
            set { SetValue(WidthExProperty, value); }
        }

        public static DependencyProperty WidthExProperty =
            DependencyProperty.Register("WidthEx", typeof(double), typeof(JSudoku), new PropertyMetadata(OnWidthExPropertyChanged));

        /// <summary>
        /// Applies the value to panelLayout rather than to the control itself; with no default in
        /// the metadata the property starts at 0, so the callback first runs when a non-zero width
        /// is assigned.
        /// </summary>
        private static void OnWidthExPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            JSudoku objSudo = sender as JSudoku;
            if ((double)e.NewValue == (double)e.OldValue)
            { return; }
            objSudo.panelLayout.Width = (double)e.NewValue;
        }

        /// <summary>
        /// 高
        /// </summary>
        public double HeightEx
        {
            get { return (double)GetValue(HeightExProperty); }
            set { SetValue(HeightExProperty, value); }
        }

        public static DependencyProperty HeightExProperty =
            DependencyProperty.Register("HeightEx", typeof(double), typeof(JSudoku), new PropertyMetadata(OnHeightExPropertyChanged));

        /// <summary>
        /// Same pattern as WidthEx: the value sizes panelLayout.Height and is skipped when
        /// unchanged.
        /// </summary>
        private static void OnHeightExPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            JSudoku objSudo = sender as JSudoku;
            if ((double)e.NewValue == (double)e.OldValue)
            { return; }
            objSudo.panelLayout.Height = (double)e.NewValue;
        }

        #endregion

        #region [内部变量]

        /// <summary>
        /// 九宫格坐标
        /// </summary>
        private Dictionary<string, Point> LstPoint { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// 是否初始化
        /// </summary>
        private bool isInit = false;

        /// <summary>
        /// 半径
        /// </summary>
        private double UnitRadius;

        #endregion

        #region event
        /// <summary>
        /// Raised on mouse release once Password holds four or more characters, with this control
        /// and the Password string as arguments.
        /// </summary>
        public event EventHandlerEx2 OnJoinCompleted;
        #endregion

        /// <summary>
        /// LstPoint starts empty here because the cell centres depend on layout (TranslatePoint,
        /// ActualWidth), which is only available once Loaded fires.
        /// </summary>
        public JSudoku()
        {
            this.InitializeComponent();
            this.LstPoint = new Dictionary<string, Point>();
            this.Loaded += JSudoku_Loaded;
        }

        private void JSudoku_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once; without this guard the mouse handlers would be
            // attached twice and LstPoint.Add would throw on the duplicate key "1".
            if (isInit)
            { return; }


            isInit = true;

            // The default prompt is only applied when nothing was set, so a Message given in
            // markup is kept.
            if (string.IsNullOrEmpty(this.Message))
            { this.Message = DefaultMessage; }

            // Marks left presses as handled so they stop bubbling past this control.
            this.MouseLeftButtonDown += (ws,we)=>
            {
                we.Handled = true;
            };

            #region Init

            this.UnitRadius = this.chk1.Width / 2;

            this.panelMove.MouseLeftButtonDown += panelMove_MouseLeftButtonDown;
            this.panelMove.MouseMove += panelMove_MouseMove;
            this.panelMove.MouseLeftButtonUp += panelMove_MouseLeftButtonUp;
            this.panelMove.MouseLeave += panelMove_MouseLeave;

            // Fills keys "1" to "9" with the centre of chk1 to chk9; cell Tags must use these same
            // strings for GetPointByKey to find the cached points.
            for (int i = 1; i < 10; i++)
            {
                this.LstPoint.Add(i.ToString(), this.SetPointByKey(i.ToString()));
            }
            #endregion
        }

        #region Event
        /// <summary>
        /// 左键按下
        /// </summary>
        private void panelMove_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a press whose source is a JUnitSudoku starts a pattern; presses on empty panel
            // area do nothing.
            JUnitSudoku objSudo = e.Source as JUnitSudoku;
            if (objSudo == null)
            { return; }

            //重置线
            this.ResetLine();

            this.Message = DefaultMessage;

            // The cell's Tag is used as the LstPoint key; a Tag outside "1"–"9" falls through to
            // SetPointByKey, which yields (0,0).
            Point objNewPoint = this.GetPointByKey(objSudo.Tag.ToString());
            //创建线条
            Line objLine = this.CreateLine();
            // The first line starts with zero length at the cell centre; MouseMove then drags its
            // end point after the cursor.
            objLine.X1 = objNewPoint.X;
            objLine.Y1 = objNewPoint.Y;
            objLine.X2 = objNewPoint.X;
            objLine.Y2 = objNewPoint.Y;
            this.panelMove.Children.Add(objLine);

            objSudo.IsChecked = true;

            // Password grows by one Tag per cell, e.g. cells tagged 1, 5, 9 give "159".
            this.Password += objSudo.Tag.ToString();
        }

        /// <summary>
        /// 移动
        /// </summary>
        private void panelMove_MouseMove(object sender, MouseEventArgs e)
        {
            e.Handled = true;

            // A move with the button up (e.g. released outside the panel) abandons the pattern.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                this.ResetLine();
                return;
            }

            // The last child is treated as the live line that follows the cursor; after ResetLine
            // no Line is left at the end, so moves before a press are ignored here.
            Line objLine = this.panelMove.Children[this.panelMove.Children.Count - 1] as Line;

            if (objLine == null)
            { return; }

            Point objNewPoint = e.GetPosition(this.panelMove);

            JUnitSudoku objSudo = e.Source as JUnitSudoku;
            // Over empty space or an already checked cell the live line only follows the cursor,
            // so a cell is never added to Password twice.
            if (objSudo == null || objSudo.IsChecked)
            {
                //当前选中点
                objLine.X2 = objNewPoint.X;
                objLine.Y2 = objNewPoint.Y;
                return;
            }

            objSudo.IsChecked = true;

            //获取新坐标
            Point objNewSudo = this.GetPointByKey(objSudo.Tag.ToString());

            #region [是否处于直线某点] [Linq]
            //是否处于线的某点
            string strExist = this.ExistPoint(new Point(objLine.X1, objLine.Y1), new Point(objNewSudo.X, objNewSudo.Y));
            // ExistPoint returns the key of a cell lying between the last checked cell (the live
            // line's start) and the new cell, e.g. going from 1 straight to 3 returns "2".
            if (!string.IsNullOrEmpty(strExist))
            {
                JUnitSudoku objExist = GetUnitSudokuByKey(strExist);
                // If the in-between cell is already checked, the live line is simply ended at the
                // new cell and nothing extra is added.
                if (objExist.IsChecked)
                {
                    //当前选中点
                    objLine.X2 = objNewSudo.X;
                    objLine.Y2 = objNewSudo.Y;
                }
                else
                {
                    // Otherwise the skipped cell is checked and recorded before the new one, so
                    // dragging 1→3 yields "123": one segment ends at 2 and a fresh segment runs
                    // from 2 to 3.
                    objExist.IsChecked = true;

                    this.Password += strExist;
                    //某点
                    objNewSudo = this.GetPointByKey(strExist);
                    objLine.X2 = objNewSudo.X;
                    objLine.Y2 = objNewSudo.Y;

                    objLine = this.CreateLine();
                    objLine.X1 = objNewSudo.X;
                    objLine.Y1 = objNewSudo.Y;

                    // objNewSudo is pointed back at the new cell so the cursor-following line
                    // created below starts from it, not from the skipped cell.
                    objNewSudo = this.GetPointByKey(objSudo.Tag.ToString());
                    objLine.X2 = objNewSudo.X;
                    objLine.Y2 = objNewSudo.Y;
                    panelMove.Children.Add(objLine);
                }
            }
            else
            {
                //当前选中点
                objLine.X2 = objNewSudo.X;
                objLine.Y2 = objNewSudo.Y;
            }
            #endregion

            //线条
            objLine = this.CreateLine();
            objLine.X1 = objNewSudo.X;
            objLine.Y1 = objNewSudo.Y;
            objLine.X2 = objNewPoint.X;
            objLine.Y2 = objNewPoint.Y;
            this.panelMove.Children.Add(objLine);

            this.Password += objSudo.Tag.ToString();
        }

        /// <summary>
        /// 鼠标释放
        /// </summary>
        private void panelMove_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Password is null until the first ResetLine, hence the null coalescing; fewer than
            // four cells clears the pattern and restores the default prompt.
            if ((this.Password ?? string.Empty).Length < 4)
            {
                this.ResetLine();
                this.Message = DefaultMessage;
                return;
            }

            // Without a subscriber the pattern is just cleared. With one, this method leaves
            // lines, checks and Password in place after raising the event; ResetLine is public, so
            // the handler can clear them.
            if (OnJoinCompleted == null)
            {
                this.ResetLine();
                return;
            }

            //密码
            this.OnJoinCompleted.Invoke(this, this.Password);
        }

        /// <summary>
        /// Leaving the drawing panel cancels any pattern in progress and restores the default
        /// prompt.
        /// </summary>
        private void panelMove_MouseLeave(object sender, MouseEventArgs e)
        {
            this.ResetLine();
            this.Message = DefaultMessage;
        }
        #endregion

        #region [逻辑处理]

        #region [计算坐标]
        /// <summary>
        /// 九宫点格计算坐标
        /// </summary>
        /// <param name="key">点</param>
        private Point SetPointByKey(string key)
        {
            // Translates the cell's top-left corner into panelMove coordinates and adds half its
            // actual size to get the centre, e.g. a 30×30 cell at (40,40) gives (55,55); any key
            // other than "1"–"9" returns the default (0,0).
            Point objNewPoint = new Point();

            switch (key)
            {
                case "1":
                    objNewPoint = this.chk1.TranslatePoint(new Point(0, 0), this.panelMove);
                    objNewPoint.X += this.chk1.ActualWidth / 2; objNewPoint.Y += this.chk1.ActualHeight / 2;
                    break;
                case "2":
                    objNewPoint = this.chk2.TranslatePoint(new Point(0, 0), this.panelMove);
                    objNewPoint.X += this.chk2.ActualWidth / 2; objNewPoint.Y += this.chk2.ActualHeight / 2;
                    break;
                case "3":
                    objNewPoint = this.chk3.TranslatePoint(new Point(0, 0), this.panelMove);
                    objNewPoint.X += this.chk3.ActualWidth / 2; objNewPoint.Y += this.chk3.ActualHeight / 2;
                    break;
                case "4":
                    objNewPoint = this.chk4.TranslatePoint(new Point(0, 0), this.panelMove);
                    objNewPoint.X += this.chk4.ActualWidth / 2; objNewPoint.Y += this.chk4.ActualHeight / 2;
                    break;
                case "5":
                    objNewPoint = this.chk5.TranslatePoint(new Point(0, 0), this.panelMove);
                    objNewPoint.X += this.chk5.ActualWidth / 2; objNewPoint.Y += this.chk5.ActualHeight / 2;
                    break;
                case "6":
                    objNewPoint = this.chk6.TranslatePoint(new Point(0, 0), this.panelMove);
                    objNewPoint.X += this.chk6.ActualWidth / 2; objNewPoint.Y += this.chk6.ActualHeight / 2;
                    break;
                case "7":
                    objNewPoint = this.chk7.TranslatePoint(new Point(0, 0), this.panelMove);
                    objNewPoint.X += this.chk7.ActualWidth / 2; objNewPoint.Y += this.chk7.ActualHeight / 2;
                    break;
                case "8":
                    objNewPoint = this.chk8.TranslatePoint(new Point(0, 0), this.panelMove);
                    objNewPoint.X += this.chk8.ActualWidth / 2; objNewPoint.Y += this.chk8.ActualHeight / 2;
                    break;
                case "9":
                    objNewPoint = this.chk9.TranslatePoint(new Point(0, 0), this.panelMove);
                    objNewPoint.X += this.chk9.ActualWidth / 2; objNewPoint.Y += this.chk9.ActualHeight / 2;
                    break;
            }

            return objNewPoint;
        }

        /// <summary>
        /// 计算当前点
        /// </summary>
        private Point GetPointByKey(string key)
        {
            // Returns the cached centre when present and otherwise computes it from the current
            // layout without caching it.
            if (this.LstPoint.Keys.Contains(key))
            { return this.LstPoint[key]; }

            return this.SetPointByKey(key);
        }
        
        /// <summary>
        /// 通过当前选择点 判断是否在九宫格于中间某点
        /// </summary>
        /// <param name="startPoint">起点坐标</param>
        /// <param name="endPoint">当前选择点</param>
        private string ExistPoint(Point startPoint,Point endPoint)
        {
            // Returns the key of a cell strictly between startPoint and endPoint, or null when
            // none matches, since FirstOrDefault yields a default pair whose Key is null.
            // Comparisons use exact double equality, so cells in one row or column must have
            // identical centre coordinates.
            string strKey = string.Empty;

            #region  [垂直或水平]
            // Same row: any cell with that Y whose X lies strictly between the two ends, e.g.
            // (20,20)→(120,20) finds the cell at (70,20). Equal start and end also land here and
            // find nothing.
            if (startPoint.Y == endPoint.Y)
            { //判断水平区域
                strKey = this.LstPoint.ToList().Where(A => A.Value.Y == startPoint.Y &&
                    ((A.Value.X > startPoint.X && A.Value.X < endPoint.X) ||
                     (A.Value.X < startPoint.X && A.Value.X > endPoint.X))).FirstOrDefault().Key;

                return strKey;
            }
            else if (startPoint.X == endPoint.X)
            { //判断垂直区域
                strKey = this.LstPoint.ToList().Where(A => A.Value.X == startPoint.X &&
                    ((A.Value.Y > startPoint.Y && A.Value.Y < endPoint.Y) ||
                     (A.Value.Y < startPoint.Y && A.Value.Y > endPoint.Y))).FirstOrDefault().Key;

                return strKey;
            }
            #endregion

            #region  [四个方向]
            // Diagonal moves look only at the exact midpoint, e.g. (20,20)→(120,120) finds the
            // cell at (70,70); a move like 1→6 has no cell at its midpoint and returns null.
            if (startPoint.X < endPoint.X && startPoint.Y < endPoint.Y)
            {//向右下
                strKey = this.LstPoint.ToList().Where(A => A.Value.X == (endPoint.X - startPoint.X) / 2 + startPoint.X &&
                     A.Value.Y == ((endPoint.Y - startPoint.Y) / 2 + startPoint.Y)).FirstOrDefault().Key;

                return strKey;
            }
            else if (startPoint.X < endPoint.X && startPoint.Y > endPoint.Y)
            {//向右上
                strKey = this.LstPoint.ToList().Where(A => A.Value.X == (endPoint.X - startPoint.X) / 2 + startPoint.X &&
                     A.Value.Y == ((startPoint.Y - endPoint.Y) / 2 + endPoint.Y)).FirstOrDefault().Key;

                return strKey;
            }
            else if (startPoint.X > endPoint.X && startPoint.Y > endPoint.Y)
            {//向左上
                strKey = this.LstPoint.ToList().Where(A => A.Value.X == (startPoint.X - endPoint.X) / 2 + endPoint.X &&
                     A.Value.Y == ((startPoint.Y - endPoint.Y) / 2 + endPoint.Y)).FirstOrDefault().Key;

                return strKey;
            }
            else if (startPoint.X > endPoint.X && startPoint.Y < endPoint.Y)
            {//向左下
                strKey = this.LstPoint.ToList().Where(A => A.Value.X == (startPoint.X - endPoint.X) / 2 + endPoint.X &&
                     A.Value.Y == ((endPoint.Y - startPoint.Y) / 2 + startPoint.Y)).FirstOrDefault().Key;

                return strKey;
            }
            #endregion


            return strKey;
        }
        #endregion

        #region []
        /// <summary>
        /// 创建线条
        /// </summary>
        /// <returns></returns>
        private Line CreateLine()
        {
            Line objLine = new Line();
            // The stroke comes from the application resource "ControlNormalBrush"; if that key is
            // absent or not a SolidColorBrush the cast yields null and the line has no stroke.
            // Z-index 100 keeps lines above the cells.
            objLine.Stroke = Application.Current.Resources["ControlNormalBrush"] as SolidColorBrush;
            objLine.SnapsToDevicePixels = true;
            objLine.StrokeThickness = 2;
            Panel.SetZIndex(objLine, 100);

            return objLine;
        }

        /// <summary>
        /// 通过key 获取当前控件
        /// </summary>
        private JUnitSudoku GetUnitSudokuByKey(string key)
        {
            // Searches panelSudo's children for the JUnitSudoku whose Tag string equals key;
            // returns null when none matches.
            foreach (UIElement item in this.panelSudo.Children)
            {
                JUnitSudoku objSudo = item as JUnitSudoku;

                if (objSudo != null && objSudo.Tag != null && objSudo.Tag.ToString() == key)
                {
                    return objSudo;
                }
            }

            return null;

        }

        /// <summary>
        /// 重置线
        /// </summary>
        public void ResetLine()
        {
            //清空密码
            this.Password = string.Empty;

            //清空选中状态
            foreach (UIElement item in this.panelSudo.Children)
            {
                // Every JUnitSudoku in panelSudo is unchecked, whether or not it was part of the
                // pattern.
                if (item is JUnitSudoku)
                { (item as JUnitSudoku).IsChecked = false; }
            }

            //清空点之间的线条
            for (int i = this.panelMove.Children.Count - 1; i >= 0; i--)
            {
                // Iterating backwards keeps indices valid while RemoveAt shifts later children;
                // only Line children are removed, so other elements in panelMove stay.
                if (this.panelMove.Children[i] is Line)
                { this.panelMove.Children.RemoveAt(i); }
            }
        }
        #endregion

        #endregion



    }
}
