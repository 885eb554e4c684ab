/*
 * Provides a menu item and a context menu that take their Style from application resources.
 * MenuItemEx also carries Key and OptType so a click handler can tell which operation was chosen.
 * These two properties raise no change notification.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC.Common
{
    public class MenuItemEx : MenuItem
    {

        private string key;
        public string Key
        {
            get { return key; }
            set
            {
                if (key != value)
                {
                    key = value;
                }
            }
        }

        /// <summary>
        /// Every item starts as Nomal until a builder sets an operation.
        /// </summary>
        private eMultiOperateType optType = eMultiOperateType.Nomal;
        public eMultiOperateType OptType
        {
            get { return optType; }
            set
            {
                if (optType != value)
                {
                    optType = value;
                }
            }
        }

        public MenuItemEx()
            : base()
        {
            // If the resource key is missing, the lookup gives null and the item keeps its default
            // look.
            this.Style = Application.Current.Resources["CommonMenuItemStyle"] as Style;
        }
    }

    public class ContextMenuEx : ContextMenu
    {
        public ContextMenuEx()
            : base()
        {
            this.Style = Application.Current.Resources["CommonContextMenuStyle"] as Style;
        }
    }
}
