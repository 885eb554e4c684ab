/*
 * Builds a context-menu item whose children restart web servers on one or more terminals. The
 * constructor chooses the children by how many machine ids it is given. With none it adds the
 * three fixed choices. With several it merges the web-server lists already cached in each
 * terminal's WebFilterViewModel. With one it shows a placeholder and fills in per-server items
 * after an asynchronous load. Every child's click is routed through this item's own Click event,
 * so one handler serves all of them and reads the child's Key, OptType and Tag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;

namespace PC.Common
{
    /// <summary>
    /// The machine-id list given to the constructor is kept and decides the submenu content once,
    /// at construction time.
    /// </summary>
    public class WebFilterMenuItemEx : MenuItemEx
    {
        /// <summary>
        /// 右键菜单单击事件
        /// </summary>
        public event System.Windows.RoutedEventHandler Click;

        /// <summary>
        /// 终端ID集合
        /// </summary>
        private List<string> machine_ids = null;

        /// <summary>
        /// -1 未知; 较高权限菜单构造函数
        /// </summary>
        /// <param name="param_machine_ids">终端ID集合</param>
        public WebFilterMenuItemEx(List<string> param_machine_ids)
        {
            // The style is looked up in application resources. It is null if the key is missing,
            // because of the "as" cast.
            this.Style = Application.Current.Resources["CommonMenuItemStyle"] as Style;
            this.machine_ids = param_machine_ids;
            this.Header = "重启WEB";
            this.OptType = eMultiOperateType.Nomal;
            // Null or empty input gives generic entries, more than one id gives merged entries,
            // and exactly one gives entries loaded for that terminal.
            if (this.machine_ids == null || this.machine_ids.Count == 0)
            {
                this.setNormalMenus();
            }
            else if (this.machine_ids.Count > 1)
            {
                this.setMultiMenus();
            }
            else
            {
                this.setSingleMenus();
            }
        }

        /// <summary>
        /// -1 未知; 设置normal菜单
        /// </summary>
        private void setNormalMenus()
        {
            this.Items.Clear();
            this.Items.Add(this.getRightMenus(eMultiOperateType.Web_ResetIIS));
            this.Items.Add(this.getRightMenus(eMultiOperateType.Web_ResetApache));
            this.Items.Add(this.getRightMenus(eMultiOperateType.Web_ResetNginx));
        }

        /// <summary>
        /// -1 未知; 设置multi菜单
        /// </summary>
        private void setMultiMenus()
        {
            bool tmp_is_queued = false;
            List<WebServiceVO> tmp_list = new List<WebServiceVO>();

            foreach (string tmp_machine_id in this.machine_ids)
            {
                // Uses only view models already cached. If any terminal has no cached model or no
                // servers, its contents are unknown and the fixed choices are used.
                WebFilterViewModel tmp_vmodel = DialogViewModel.GetViewModel(tmp_machine_id, typeof(WebFilterViewModel)) as WebFilterViewModel;
                if (tmp_vmodel == null || tmp_vmodel.WebServers == null || tmp_vmodel.WebServers.Count == 0)
                {
                    tmp_is_queued = true;
                }
                else
                {
                    // Servers are added as JSON copies, so the list built here is independent of
                    // the cached view models.
                    tmp_list.AddRange(JsonHelper.JsonCopy<List<WebServiceVO>>(tmp_vmodel.WebServers));
                }
            }

            if (tmp_list == null)
            {
                tmp_list = new List<WebServiceVO>();
            }

            this.Items.Clear();
            // If any terminal's data was missing, all three fixed choices are shown. Otherwise
            // only types present on at least one terminal appear, each at most once.
            if (tmp_is_queued)
            {
                this.Items.Add(this.getRightMenus(eMultiOperateType.Web_ResetIIS));
                this.Items.Add(this.getRightMenus(eMultiOperateType.Web_ResetApache));
                this.Items.Add(this.getRightMenus(eMultiOperateType.Web_ResetNginx));
            }
            else
            {
                if (tmp_list.Where(A => A.Type == eWebserverType.IIS).Count() > 0)
                {
                    this.Items.Add(this.getRightMenus(eMultiOperateType.Web_ResetIIS));
                }
                if (tmp_list.Where(A => A.Type == eWebserverType.Apache).Count() > 0)
                {
                    this.Items.Add(this.getRightMenus(eMultiOperateType.Web_ResetApache));
                }
                if (tmp_list.Where(A => A.Type == eWebserverType.Nginx).Count() > 0)
                {
                    this.Items.Add(this.getRightMenus(eMultiOperateType.Web_ResetNginx));
                }
            }

            // Other servers from every loaded terminal are deduplicated by name. For example, a
            // name "svc" found on two machines yields one item whose Key is "svc". These are added
            // even when the fixed choices were used.
            List<string> tmp_list_server_names = tmp_list.Where(A => A.Type == eWebserverType.Other).Select(A => A.Name).Distinct().ToList();
            tmp_list_server_names.ForEach((A) =>
            {
                MenuItemEx tmp_item1 = new MenuItemEx();
                tmp_item1.Key = A;               
                tmp_item1.Header = string.Format("重启{0}", A);
                tmp_item1.OptType = eMultiOperateType.Web_ResetOther;
                tmp_item1.Click += new RoutedEventHandler(this.MenuItemEx_Click);

                this.Items.Add(tmp_item1);
            });

            // If nothing was added, a disabled item is shown so the submenu is never empty.
            if (this.Items.Count == 0)
            {
                MenuItemEx tmp_item = new MenuItemEx();
                tmp_item.Header = "未获取到WEB容器";
                tmp_item.IsEnabled = false;
                this.Items.Add(tmp_item);
            }
        }

        /// <summary>
        ///  -1 未知; 设置single菜单
        /// </summary>
        private void setSingleMenus()
        {
            // A disabled placeholder is shown while the single terminal's servers load.
            this.Items.Clear();
            MenuItemEx tmp_item = new MenuItemEx();
            tmp_item.Header = "正在获取数据...";
            tmp_item.IsEnabled = false;
            this.Items.Add(tmp_item);

            string tmp_ref_id = this.machine_ids[0];
            WebFilterViewModel tmp_machine_webfilter = WebFilterViewModel.CreateInstance(tmp_ref_id);
            tmp_machine_webfilter.AsyncLoaded((tmp_call_back) =>
            {
                // The load callback may arrive off the UI thread, so the items are replaced
                // through the Dispatcher. Clearing first removes the placeholder.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Items.Clear();
                    tmp_machine_webfilter.WebServers.ForEach((A) =>
                    {
                        this.AddItem(A);
                    });
                }));
            });
        }

        /// <summary>
        /// -1 未知; 获取menu项目
        /// </summary>
        /// <param name="param_opt_type">操作类型</param>
        /// <returns>菜单项</returns>
        private MenuItemEx getRightMenus(eMultiOperateType param_opt_type)
        {
            MenuItemEx tmp_item = new MenuItemEx();
            // Key "-1" marks a generic entry. Per-server items use the server name as Key instead.
            tmp_item.Key = "-1";
            tmp_item.OptType = param_opt_type;
            tmp_item.Click += new RoutedEventHandler(this.MenuItemEx_Click);
            // Only the three fixed types get a header. Any other type leaves the item without one.
            switch (param_opt_type)
            {
                case eMultiOperateType.Web_ResetIIS:
                    tmp_item.Header = "重启IIS";
                    break;
                case eMultiOperateType.Web_ResetApache:
                    tmp_item.Header = "重启Apache";
                    break;
                case eMultiOperateType.Web_ResetNginx:
                    tmp_item.Header = "重启Nginx";
                    break;
            }

            return tmp_item;
        }

        /// <summary>
        /// -1 未知; 添加menu菜单项目
        /// </summary>
        /// <param name="param_web_item">WEB容器信息</param>
        private void AddItem(WebServiceVO param_web_item)
        {
            MenuItemEx tmp_item = new MenuItemEx();
            tmp_item.Key = param_web_item.Name;        
            tmp_item.Header = string.Format("重启{0}", param_web_item.Name);
            // Tag carries the whole server record so the click handler can reach it. The tooltip
            // shows its command when one is set.
            tmp_item.Tag = param_web_item;
            tmp_item.Click += new RoutedEventHandler(this.MenuItemEx_Click);
            if (param_web_item.WebServiceRpc != null && !string.IsNullOrEmpty(param_web_item.WebServiceRpc.command))
            {
                tmp_item.ToolTip = param_web_item.WebServiceRpc.command;
            }
            // IIS, Apache and Nginx map to their own operation types. Every other server type
            // becomes Web_ResetOther.
            switch (param_web_item.Type)
            {
                case eWebserverType.IIS:
                    tmp_item.OptType = eMultiOperateType.Web_ResetIIS; break;
                case eWebserverType.Apache:
                    tmp_item.OptType = eMultiOperateType.Web_ResetApache; break;
                case eWebserverType.Nginx:
                    tmp_item.OptType = eMultiOperateType.Web_ResetNginx; break;
                default:
                    tmp_item.OptType = eMultiOperateType.Web_ResetOther; break;
            }
            this.Items.Add(tmp_item);
        }

        /// <summary>
        /// -1 未知; 右键菜单单击事件
        /// </summary>      
        private void MenuItemEx_Click(object sender, RoutedEventArgs e)
        {
            // Re-raises the child's click with the child as sender, so subscribers to this item
            // see which entry was chosen.
            if (this.Click != null)
            {
                this.Click(sender, e);
            }
        }
    }
}
