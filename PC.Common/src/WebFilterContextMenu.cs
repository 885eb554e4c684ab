/*
 * Builds a context menu of web-server restart commands for a list of machines. With no machines,
 * it shows three generic restart entries. With several machines, it combines the web servers
 * cached for each machine. With exactly one machine, it shows a placeholder, loads that machine's
 * servers asynchronously, and then lists one entry per server. Every entry's click is forwarded
 * through OnMeunItemClick, where the handler can read the item's OptType, Key and Tag.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC.Common
{
    public class WebFilterContextMenu : ContextMenuEx
    {
        /// <summary>
        /// Raised for every item click, with the clicked MenuItemEx as sender.
        /// </summary>
        public event RoutedEventHandler OnMeunItemClick;

        List<string> machine_ids = null;
        /// <summary>
        /// The list count chooses the layout: null or empty gives generic entries, more than one
        /// gives combined entries, and exactly one gives a per-server list.
        /// </summary>
        public WebFilterContextMenu(List<string> param_machine_ids)
            : base()
        {
            this.machine_ids = param_machine_ids;
            if (machine_ids == null || machine_ids.Count == 0)
            {
                setNormalMenus();
            }
            else if (machine_ids.Count > 1)
            {
                setMultiMenus();
            }
            else
            {
                setSingleMenus();
            }
        }

        private void setNormalMenus()
        {
            this.Items.Clear();
            this.Items.Add(getRightMenus(eMultiOperateType.Web_ResetIIS));
            this.Items.Add(getRightMenus(eMultiOperateType.Web_ResetApache));
            this.Items.Add(getRightMenus(eMultiOperateType.Web_ResetNginx));
        }

        /// <summary>
        /// Uses only view models that already hold web servers and does not start loading any data.
        /// </summary>
        private void setMultiMenus()
        {
            bool has_any_null = false;

            List<WebServiceVO> ws_ls = new List<WebServiceVO>();//获取所有存在的Web容器.
            foreach (var item in this.machine_ids)
            {
                WebFilterViewModel tmp_machine_vm = DialogViewModel.GetViewModel(item, typeof(WebFilterViewModel)) as WebFilterViewModel;
                if (tmp_machine_vm == null || tmp_machine_vm.WebServers == null || tmp_machine_vm.WebServers.Count == 0)
                {
                    // If any one machine has no data, the method falls back to all three generic
                    // entries instead of guessing from the other machines.
                    has_any_null = true;
                    continue;
                }

                ws_ls.AddRange(JsonHelper.JsonCopy<List<WebServiceVO>>(tmp_machine_vm.WebServers));
            }

            if (ws_ls == null)
            {
                ws_ls = new List<WebServiceVO>();
            }

            this.Items.Clear();
            if (has_any_null)
            {
                this.Items.Add(getRightMenus(eMultiOperateType.Web_ResetIIS));
                this.Items.Add(getRightMenus(eMultiOperateType.Web_ResetApache));
                this.Items.Add(getRightMenus(eMultiOperateType.Web_ResetNginx));
            }
            else
            {
                //温馨提示，请保证每个设备都有相同的Web容器，否则操作不生效.
                if (ws_ls.Where(A => A.Type == eWebserverType.IIS).Count() > 0)
                {
                    this.Items.Add(getRightMenus(eMultiOperateType.Web_ResetIIS));
                }
                if (ws_ls.Where(A => A.Type == eWebserverType.Apache).Count() > 0)
                {
                    this.Items.Add(getRightMenus(eMultiOperateType.Web_ResetApache));
                }
                if (ws_ls.Where(A => A.Type == eWebserverType.Nginx).Count() > 0)
                {
                    this.Items.Add(getRightMenus(eMultiOperateType.Web_ResetNginx));
                }
            }

            // Servers of type Other are added in both branches, once per distinct name, with the
            // name used as Key. Example: machine A has IIS, and machine B has Nginx and an Other
            // named X. The result is Restart IIS, Restart Nginx and Restart X.
            var tmp_other = ws_ls.Where(A => A.Type == eWebserverType.Other).Select(A => A.Name).Distinct().ToList();
            tmp_other.ForEach(A =>
            {
                MenuItemEx tmp_menu = new MenuItemEx
                {
                    Key = A,
                    Header = string.Format("重启{0}", A),
                    OptType = eMultiOperateType.Web_ResetOther
                };
                tmp_menu.Click += MenuItemEx_Click;
                this.Items.Add(tmp_menu);
            });
            // Only reached when every machine had servers but none matched a known type or an
            // Other name, so a disabled message is shown in place of an empty menu.
            if (this.Items.Count == 0)
            {
                MenuItemEx tmp_menu = new MenuItemEx
                {
                    Header = "未获取到WEB容器", IsEnabled = false
                };
                this.Items.Add(tmp_menu);
            }
        }

        private void setSingleMenus()
        {
            this.Items.Clear();
            MenuItemEx tmp_web_menu = new MenuItemEx
            {
                Header = "正在获取数据...",
                IsEnabled = false
            };
            this.Items.Add(tmp_web_menu);

            string machineId = this.machine_ids[0];
            WebFilterViewModel tmp_machine_webfilter = WebFilterViewModel.CreateInstance(machineId);
            // The callback goes through the menu's Dispatcher because WPF lets only the owning
            // thread change Items. An empty WebServers list leaves the menu with no items at all,
            // unlike setMultiMenus.
            tmp_machine_webfilter.AsyncLoaded((tmp_call_back) =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Items.Clear();
                    tmp_machine_webfilter.WebServers.ForEach(A =>
                    {
                        AddItem(A);
                    });
                }));
            });
        }

        /// <summary>
        /// Key "-1" marks an entry that is not tied to a named server. Only the three reset types
        /// get a header, so any other type would produce an item with no text.
        /// </summary>
        private MenuItemEx getRightMenus(eMultiOperateType param_opt_type)
        {
            MenuItemEx tmp_web_menu = new MenuItemEx();
            tmp_web_menu.Key = "-1";
            tmp_web_menu.Click += MenuItemEx_Click;
            tmp_web_menu.OptType = param_opt_type;
            switch (param_opt_type)
            {
                case eMultiOperateType.Web_ResetIIS:
                    {
                        tmp_web_menu.Header = "重启IIS";
                    }
                    break;
                case eMultiOperateType.Web_ResetApache:
                    {
                        tmp_web_menu.Header = "重启Apache";
                    }
                    break;
                case eMultiOperateType.Web_ResetNginx:
                    {
                        tmp_web_menu.Header = "重启Nginx";
                    }
                    break;
            }
            return tmp_web_menu;
        }

        /// <summary>
        /// Tag holds the server record for the click handler. The tooltip shows the server's RPC
        /// command when it has one. Types other than IIS, Apache and Nginx become Web_ResetOther.
        /// </summary>
        private void AddItem(WebServiceVO param_web_item)
        {
            MenuItemEx tmp_web_menu = new MenuItemEx
            {
                Key = param_web_item.Name,
                Header = string.Format("重启{0}", param_web_item.Name)
            };
            tmp_web_menu.Click += MenuItemEx_Click;
            tmp_web_menu.Tag = param_web_item;
            if (param_web_item.WebServiceRpc != null &&
                !string.IsNullOrEmpty(param_web_item.WebServiceRpc.command))
            {
                tmp_web_menu.ToolTip = param_web_item.WebServiceRpc.command;
            }

            switch (param_web_item.Type)
            {
                case eWebserverType.IIS:
                    tmp_web_menu.OptType = eMultiOperateType.Web_ResetIIS;
                    break;
                case eWebserverType.Apache:
                    tmp_web_menu.OptType = eMultiOperateType.Web_ResetApache;
                    break;
                case eWebserverType.Nginx:
                    tmp_web_menu.OptType = eMultiOperateType.Web_ResetNginx;
                    break;
                default:
                    tmp_web_menu.OptType = eMultiOperateType.Web_ResetOther;
                    break;
            }
            this.Items.Add(tmp_web_menu);
        }


        private void MenuItemEx_Click(object sender, RoutedEventArgs e)
        {
            if (this.OnMeunItemClick != null)
            {
                this.OnMeunItemClick(sender, e);
            }
        }
    }
}
