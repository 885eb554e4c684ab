/*
 * Helpers for walking WPF trees. One searches the visual tree recursively for descendants of an
 * exact type, optionally filtered by Name. One climbs logical parents to the topmost element. One
 * converts an element's origin to screen coordinates through its window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Automation.Peers;
using System.Windows.Media.Media3D;
using System.Windows.Markup;

namespace PC.Common
{
    /// <summary>
    /// 可视化树，工具集合
    /// </summary>
    public static class VisualTreeTool
    {
        /// <summary>
        /// 获取某类型所有的子对象集
        /// </summary>
        /// <typeparam name="T">控件对象类型</typeparam>
        /// <param name="obj">控件父级DependencyObject对象</param>
        /// <param name="typename">指定控件对象类型的Type</param>
        /// <returns>控件对象集合</returns>
        public static List<T> GetChildObjects<T>(DependencyObject obj, Type typename) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> children_list = new List<T>();
            // The search is depth-first and pre-order: each child is tested before its own
            // descendants, so results come in child index order. A child is kept only when it is a
            // T and its runtime type equals typename exactly. Subclasses of typename are skipped,
            // yet their descendants are still searched.
            for (Int32 i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {
                    T tmp_child = (T)child;
                    if (tmp_child.GetType() == typename)
                    {
                        children_list.Add((T)child);
                    }
                }
                children_list.AddRange(GetChildObjects<T>(child, typename));
            }
            return children_list;
        }

        /// <summary>
        /// 获取某类型的单个子对象
        /// </summary>
        /// <typeparam name="T">控件对象类型</typeparam>
        /// <param name="obj">控件父级DependencyObject对象</param>
        /// <param name="typename">指定控件对象类型的Type</param>
        /// <param name="name">控件的Name</param>
        /// <returns>控件对象，如果查找失败则返回null</returns>
        public static T GetChildObjects<T>(this DependencyObject obj, Type typename, string name) where T : FrameworkElement
        {
            // Searches the whole subtree, then picks the first element with the given Name in that
            // depth-first order; returns null when nothing matches.
            List<T> items = GetChildObjects<T>(obj, typename);
            if (items == null || items.Count == 0)
            {
                return null;
            }
            else
            {
                return items.Where(A => A.Name == name).FirstOrDefault();
            }
        }

        /// <summary>
        /// 获取最根级别的FrameworkElement
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public static FrameworkElement GetParentFramework(this FrameworkElement child)
        {
            // Follows logical Parent links, not the visual tree. If a parent is not a
            // FrameworkElement, the as cast gives null and the recursion returns null instead of a
            // root.
            if (child == null)
            {
                return null;
            }
            else if (child.Parent == null)
            {
                return child;
            }
            else
            {
                return (child.Parent as FrameworkElement).GetParentFramework();
            }
        }

        /// <summary>
        /// 获取控件相对于屏幕的位置
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public static Point GetPointToScreen(this UIElement child)
        {
            Point child_point = new Point(0, 0);
            if (child == null || !(child is FrameworkElement))
            {
                return child_point;
            }
            Window root_window = Resource.GetWindow((child as FrameworkElement));
            if (root_window == null)
            {
                return child_point;
            }
            // TranslatePoint gives the element's top-left corner in window coordinates. Adding the
            // window's Left and Top moves it into screen coordinates, in device-independent units.
            // A non-FrameworkElement, or an element with no window, yields (0, 0).
            child_point = child.TranslatePoint(new Point(0, 0), root_window);
            child_point.X += root_window.Left;
            child_point.Y += root_window.Top;
            return child_point;
        }
    }
}
