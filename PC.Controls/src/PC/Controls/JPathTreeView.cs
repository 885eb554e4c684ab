/*
 * Shows the web sites and file system of the machine named by MachineId as a lazily filled tree,
 * built on Loaded from DefaultMode as a web root, a system root or both. Expanding a root fills
 * its first level from WebSiteViewModel's cached sites or from the machine's top-level entries.
 * Expanding a deeper node fetches its children through a Windows or Unix file client chosen by
 * ServerOS. Each reply is marshalled onto the Dispatcher before nodes change, and
 * ShowMask/RemoveMask bracket every fetch. MachineId must be set before Loaded, because the
 * machine info and site cache are read only there.
 */
using JRpc.UnixSysInfoFile;
using JRpc.WinSysInfoFile;
using PC.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PC.Controls
{
    /// <summary>
    /// Tree nodes are TreeItemExt items in ItemsSource; a node holding a single placeholder child
    /// shows an expand arrow before its real children have been fetched.
    /// </summary>
    public class JPathTreeView : JTreeView
    {
        #region 多路径访问目录通知

        /// <summary>
        /// 开始刷新事件
        /// </summary>
        public event EventHandler OnRefreshBegin;

        /// <summary>
        /// 结束刷新事件
        /// </summary>
        public event EventHandler OnRefreshEnd;

        #endregion

        #region 自定义属性

        /// <summary>
        /// 是否显示文件
        /// </summary>
        public bool IsShowFile
        {
            // Read by AddToSubItems and call_get_subitem_async; the property has no change
            // callback, so changing it does not reload nodes that are already loaded.
            get { return (bool)GetValue(IsShowFileProperty); }
            set { SetValue(IsShowFileProperty, value); }
        }

        /// <summary>
        /// 配置标识
        /// </summary>
        public string MachineId
        {
            // No change callback is registered, so MachineId only takes effect if it is set before
            // the Loaded handler runs.
            get { return (string)GetValue(MachineIdProperty); }
            set { SetValue(MachineIdProperty, value); }
        }

        /// <summary>
        /// 根目录地址
        /// </summary>
        public string RootPath
        {
            get { return (string)GetValue(RootPathProperty); }
            set { SetValue(RootPathProperty, value); }
        }

        /// <summary>
        /// 刷新根目录地址通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnRootPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A null or empty path is ignored, so clearing RootPath leaves the current tree as it
            // is.
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
                return;

            var cus = sender as JPathTreeView;
            // Only SysDic mode reacts here; in MIX mode a new RootPath is not applied after load.
            if (cus.DefaultMode != JCusPathType.SysDic) return;
            // Before Loaded has run, the Loaded handler builds the tree from the current RootPath
            // itself, so nothing is done here.
            if (cus.isInit == false)
                return;

            if (cus.ItemsSource == null)
                cus.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<TreeItemExt>();

            // Clearing everything drops any web nodes as well, so the tree holds just the new
            // system root.
            cus.ItemsSource.Clear();
            cus.CreateSysRootPath();
        }

        /// <summary>
        /// web根目录地址
        /// </summary>
        public WebSiteInfo RootSite
        {
            get { return (WebSiteInfo)GetValue(RootSiteProperty); }
            set { SetValue(RootSiteProperty, value); }
        }

        /// <summary>
        /// 刷新Web根目录地址通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void OnRootSitePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null || string.IsNullOrEmpty(e.NewValue.ToString()))
                return;

            var cus = sender as JPathTreeView;
            // Only WEB mode rebuilds on a new RootSite; MIX and SysDic ignore it after load.
            if (cus.DefaultMode != JCusPathType.WEB) return;
            if (cus.isInit == false)
                return;

            if (cus.ItemsSource == null)
                cus.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<TreeItemExt>();

            // Because a null value returned above, CreateWebRootPath adds a single WebSitePath
            // node for RootSite here rather than the general site root.
            cus.ItemsSource.Clear();
            cus.CreateWebRootPath();
        }

        /// <summary>
        /// 默认树类型
        /// </summary>
        public JCusPathType DefaultMode
        {
            get { return (JCusPathType)GetValue(DefaultModeProperty); }
            set { SetValue(DefaultModeProperty, value); }
        }

        /// <summary>
        /// 排除配置
        /// </summary>
        public List<WebSiteInfo> ExceptWeb { get; set; }

        #region 全局参数

        /// <summary>
        /// 当前缓存配置
        /// </summary>
        private WebSiteViewModel vm_sites { get; set; }

        #endregion
        #endregion
        #region 构造方法

        /// <summary>
        /// 构造方法
        /// </summary>
        public JPathTreeView()
        {
            InitializeComponent();
            // Tree construction waits for Loaded so that MachineId, DefaultMode, RootPath and
            // RootSite values set in XAML are already in place.
            this.Loaded += JCusPathTreeView_Loaded;
        }

        /// <summary>
        /// 初始化加载完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void JCusPathTreeView_Loaded(object sender, RoutedEventArgs e)
        {
            //  加载一次根目录查询
            if (isInit)
                return;
            // isInit is set before the MachineId check, so a control loaded without MachineId
            // stays empty and later Loaded events do not retry.
            isInit = true;

            if (string.IsNullOrEmpty(MachineId))
                return;

            // Both fetch paths dereference tmp_current_server and vm_sites, which exist only after
            // this point.
            tmp_current_server = Resource.GetMachineInfo(MachineId);
            vm_sites = WebSiteViewModel.CreateInstance(MachineId);

            // A fresh collection replaces any earlier ItemsSource before the roots are added.
            ItemsSource = new System.Collections.ObjectModel.ObservableCollection<TreeItemExt>();

            // In MIX mode the web root is added before the system root, so it appears first; any
            // other mode value leaves the tree empty.
            if (DefaultMode == JCusPathType.MIX)
            {
                CreateWebRootPath();
                CreateSysRootPath();
            }
            else if (DefaultMode == JCusPathType.SysDic)
            {
                CreateSysRootPath();
            }
            else if (DefaultMode == JCusPathType.WEB)
            {
                CreateWebRootPath();
            }
        }
        #endregion
        #region 全局变量

        /// <summary>
        /// 当前配置
        /// </summary>
        private MachineInfo tmp_current_server;

        /// <summary>
        /// 是否初始化
        /// </summary>
        private bool isInit;

        /// <summary>
        /// web目录是否第一次加载
        /// </summary>
        private bool isWebFirstLoaded;

        /// <summary>
        /// sys目录是否第一次加载
        /// </summary>
        private bool isSysFirstLoaded;

        #endregion
        #region 继承方法

        /// <summary>
        /// 刷新当前所选的treeview中的节点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            //  获取当前刷新节点
            var refreshItem = (sender as FrameworkElement).Tag as TreeItemExt;
            // Only the general site root offers a refresh; clicks from other nodes are ignored.
            if (refreshItem == null || refreshItem.JType != eTreeItemType.WebRoot)
                return;

            // Refresh runs two fetches: this one passes true to getWebSitesAsync, and
            // CreateWebFirstPath then fetches again with false to rebuild the site list.
            ShowMask();
            //  查询节点信息然后再走查询逻辑
            vm_sites.getWebSitesAsync(true, () =>
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    CreateWebFirstPath("");
                    RemoveMask();

                    // The search box is found by the name txtSearch inside the button's parent and
                    // is cleared because the rebuilt list is unfiltered.
                    System.Windows.Controls.TextBox Text1 = (((sender as System.Windows.Controls.Button).Parent as FrameworkElement).FindName("txtSearch") as System.Windows.Controls.TextBox);
                    Text1.Text = "";
                }));
            });
        }

        /// <summary>
        /// 查询逻辑
        /// </summary>
        /// <param name="searchText"></param>
        protected override void Search(string searchText, TreeItemExt treeSource)
        {
            // Search applies only to the site root; CreateWebFirstPath matches the text against
            // site names.
            if (treeSource == null || treeSource.JType != eTreeItemType.WebRoot)
                return;
            CreateWebFirstPath(searchText);
        }

        /// <summary>
        /// 节点展开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void treePath_Expanded(object sender, RoutedEventArgs e)
        {
            base.treePath_Expanded(sender, e);

            // The node is taken from OriginalSource because the Expanded event bubbles up from
            // nested items.
            var treeItem = (e.OriginalSource as System.Windows.Controls.TreeViewItem).DataContext as TreeItemExt;
            if (treeItem.SubItems == null)
                treeItem.SubItems = new System.Collections.ObjectModel.ObservableCollection<TreeItemExt>();
            if (treeItem == null || treeItem.IsExpanded == false)
                return;
            // IsLoaded makes each node fetch once; collapsing and re-expanding afterwards shows
            // the children already held.
            if (treeItem.IsLoaded)
                return;
            //  由于标记为已加载就不会再次取消，那么点击搜索需要将当前节点重置，所以存在根站点url为空字符串
            treeItem.SubItems.Clear();
            // The flag is set before the asynchronous fetch, so a second expansion starts no new
            // request, and an empty reply leaves the node empty while IsLoaded stays true.
            treeItem.IsLoaded = true;
            // Roots refill their first level through their own builders instead of the generic
            // path fetch below.
            if (treeItem.JType == eTreeItemType.WebRoot)
            {
                CreateWebFirstPath("");
                return;
            }
            if (treeItem.JType == eTreeItemType.PhyRoot)
            {
                CreateSysFirstPath();
                return;
            }

            // The path is passed through Resource.LinuxConvert for this MachineId and stored back
            // on the node before it is used as the query path.
            treeItem.Path = Resource.LinuxConvert(treeItem.Path, this.MachineId, true);

            // Without machine info, which is set only when MachineId was present at load, no fetch
            // is made and the node stays empty.
            if (tmp_current_server == null)
                return;
            ShowMask();

            Action<List<WinSysInfo_File_Data>> callBack = (List<WinSysInfo_File_Data> file_info) =>
            {
                //  加载文件列表
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The mask is removed before the empty-result check, so it is cleared even
                    // when nothing comes back.
                    RemoveMask();

                    if (file_info == null || file_info.Count == 0)
                        return;
                    foreach (var item in file_info)
                    {
                        // AddToSubItems filters by type and IsShowFile, so fewer nodes may be
                        // added than entries returned.
                        AddToSubItems(treeItem, item);
                    }
                }));
            };
            call_get_subitem_async(treeItem.Path, callBack);
        }

        #endregion
        #region 私有方法

        /// <summary>
        /// 增加数据
        /// </summary>
        /// <param name="treeItem"></param>
        /// <param name="sysFile"></param>
        private void AddToSubItems(TreeItemExt treeItem, WinSysInfo_File_Data sysFile)
        {
            //  查询是否有效
            if (sysFile.type != 0 && sysFile.type != 1)
                return;
            // Entries other than type 0 (folder) or 1 (file) were rejected above; files are also
            // dropped here unless IsShowFile is on.
            if (IsShowFile == false && sysFile.type == 1)
                return;
            // Key and Path append the entry name to the parent's; for example, parent Key data and
            // name logs give Key data/logs before LinuxConvert, while a PhyRoot parent gives
            // /logs.
            var subItem = new TreeItemExt
            {
                DisplayName = sysFile.name,
                Key = treeItem.JType == eTreeItemType.PhyRoot ? "/" + sysFile.name : treeItem.Key + "/" + sysFile.name
            };
            subItem.Key = Resource.LinuxConvert(subItem.Key, this.MachineId, true);
            subItem.Path = treeItem.Path + "/" + sysFile.name;
            subItem.Path = Resource.LinuxConvert(subItem.Path, this.MachineId, true);
            if (sysFile.type == 0)
                subItem.JType = eTreeItemType.Folder;
            else
                subItem.JType = eTreeItemType.File;

            // has_sub_item is read as bits: 0 gives no arrow, bit 0x01 adds a placeholder child,
            // otherwise bit 0x02 adds one only when files are shown; for example, 2 with
            // IsShowFile off leaves SubItems null.
            if (sysFile.has_sub_item == 0)
            {
                subItem.SubItems = null;
            }
            else if ((sysFile.has_sub_item & 0x01) != 0)
            {
                //  加载占位信息来获取箭头
                subItem.SubItems = new System.Collections.ObjectModel.ObservableCollection<TreeItemExt> { new TreeItemExt() };
            }
            else if ((sysFile.has_sub_item & 0x02) != 0)
            {
                subItem.SubItems = IsShowFile ? new System.Collections.ObjectModel.ObservableCollection<TreeItemExt> { new TreeItemExt() } : null;
            }
            // treePath_Expanded created the parent's SubItems if it was missing, so this Add has a
            // collection to use.
            treeItem.SubItems.Add(subItem);
        }

        /// <summary>
        /// 创建web根目录
        /// </summary>
        private void CreateWebRootPath()
        {
            // Iterating backwards keeps the indexes valid while removing; only web nodes are
            // removed, so a MIX-mode system root survives.
            for (int i = ItemsSource.Count - 1; i >= 0; i--)
            {
                if (ItemsSource[i].JType == eTreeItemType.WebRoot || ItemsSource[i].JType == eTreeItemType.WebSitePath)
                    ItemsSource.RemoveAt(i);
            }

            TreeItemExt rootItem;
            // With no RootSite the root is the general site root with refresh and search and no
            // children yet; with RootSite it is that one site, given a placeholder child for an
            // expand arrow.
            if (RootSite == null)
            {
                rootItem = new TreeItemExt
                {
                    DisplayName = "服务器站点",
                    IsShowRefresh = true,
                    IsShowSearch = true,
                    JType = eTreeItemType.WebRoot,
                    SubItems = new System.Collections.ObjectModel.ObservableCollection<TreeItemExt>()
                };
            }
            else
            {
                rootItem = new TreeItemExt
                {
                    Key = RootSite.SiteName,
                    DisplayName = RootSite.SiteName,
                    Path = RootSite.Path,
                    JType = eTreeItemType.WebSitePath,
                    Tag = RootSite,
                    SubItems = new System.Collections.ObjectModel.ObservableCollection<TreeItemExt> { new TreeItemExt() { DisplayName = "" } }
                };
            }

            rootItem.IsExpanded = true;
            ItemsSource.Add(rootItem);
        }

        /// <summary>
        /// 创建一级目录结构
        /// </summary>
        private void CreateWebFirstPath(string searchText = "")
        {
            // Clearing the flag makes a MIX-mode RemoveMask keep the mask up until this fetch
            // completes.
            isWebFirstLoaded = false;

            ShowMask();
            //  查询Web再并且延时查询wcf
            vm_sites.getWebSitesAsync(false, () =>
            {
                //  获取远程配置方法再执行获取wcf信息
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The flag is set before RemoveMask so the MIX-mode check there sees this load
                    // as finished.
                    isWebFirstLoaded = true;
                    RemoveMask();
                    // With no cached sites the method returns before clearing, so the root keeps
                    // its previous children.
                    if (vm_sites.CacheWebSites == null || vm_sites.CacheWebSites.Count == 0)
                        return;
                    // Sites are added only under the general site root; when RootSite is set there
                    // is none, and nothing is added.
                    var rootItem = ItemsSource.FirstOrDefault(A => A.JType == eTreeItemType.WebRoot);
                    if (rootItem == null)
                        return;
                    rootItem.SubItems.Clear();
                    foreach (var str in vm_sites.CacheWebSites)
                    {
                        // A site is excluded only when both its SiteName and its Path equal those
                        // of an ExceptWeb entry.
                        if (ExceptWeb != null)
                        {
                            if (ExceptWeb.Where(A => A.SiteName == str.SiteName && A.Path == str.Path).FirstOrDefault() != null)
                                continue;
                        }
                        if (string.IsNullOrEmpty(searchText) == false)
                        {
                            // string.Contains is ordinal and case-sensitive: the search text shop
                            // keeps myshop but drops Shop.
                            if (str.SiteName.Contains(searchText) == false)
                                continue;
                        }
                        // Each site gets a blank placeholder child so it shows an expand arrow;
                        // expanding it clears the placeholder and fetches the site's Path.
                        rootItem.SubItems.Add(new TreeItemExt
                        {
                            Key = str.SiteName,
                            DisplayName = str.SiteName,
                            JType = eTreeItemType.WebSitePath,
                            Path = str.Path,
                            Tag = str,

                            //  设置占位子集信息，获取下拉箭头
                            SubItems = new System.Collections.ObjectModel.ObservableCollection<TreeItemExt> { new TreeItemExt() { DisplayName = "" } }
                        });
                    }
                }));
            });
        }

        /// <summary>
        /// 创建系统根目录
        /// </summary>
        private void CreateSysRootPath()
        {
            // Only top-level PhyRoot and Folder nodes are removed, which leaves the web root in
            // MIX mode; the Folder case removes a root built earlier from RootPath.
            for (int i = ItemsSource.Count - 1; i >= 0; i--)
            {
                if (ItemsSource[i].JType == eTreeItemType.PhyRoot || ItemsSource[i].JType == eTreeItemType.Folder)
                    ItemsSource.RemoveAt(i);
            }

            TreeItemExt rootItem;
            // With no RootPath the root is the computer node, whose first level comes from
            // CreateSysFirstPath; otherwise it is a Folder at RootPath that loads like any other
            // folder when expanded.
            if (string.IsNullOrEmpty(RootPath))
            {
                rootItem = new TreeItemExt
                {
                    DisplayName = "计算机",
                    JType = eTreeItemType.PhyRoot,
                    SubItems = new System.Collections.ObjectModel.ObservableCollection<TreeItemExt>()
                };
            }
            else
            {
                rootItem = new TreeItemExt()
                {
                    Key = RootPath,
                    DisplayName = RootPath,
                    JType = eTreeItemType.Folder,
                    Path = RootPath,
                    SubItems = new System.Collections.ObjectModel.ObservableCollection<TreeItemExt>()
                };
            }

            rootItem.IsExpanded = true;
            ItemsSource.Add(rootItem);
        }

        /// <summary>
        /// 创建一级目录结构
        /// </summary>
        private void CreateSysFirstPath()
        {
            // Clearing the flag makes a MIX-mode RemoveMask wait for this fetch.
            isSysFirstLoaded = false;
            ShowMask();
            call_get_root_subitem_async((List<WinSysInfo_File_Data> file_info) =>
            {
                //  获取远程配置方法再执行获取wcf信息
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The flag is set before RemoveMask so the MIX-mode check there counts this
                    // load as done.
                    isSysFirstLoaded = true;
                    RemoveMask();
                    var rootItem = ItemsSource.FirstOrDefault(A => A.JType == eTreeItemType.PhyRoot);
                    if (rootItem == null)
                        return;
                    // Old children, including any placeholder, are replaced by the fresh listing.
                    rootItem.SubItems.Clear();
                    // Each entry becomes a Disk node whose Key, DisplayName and Path are its name;
                    // expanding it goes through the generic fetch in treePath_Expanded.
                    file_info.ForEach(A =>
                    {
                        var item = new TreeItemExt
                        {
                            Key = A.name,
                            DisplayName = A.name,
                            JType = eTreeItemType.Disk,
                            Path = A.name,
                            SubItems = new System.Collections.ObjectModel.ObservableCollection<TreeItemExt>()
                        };
                        item.Path = Resource.LinuxConvert(item.Path, this.MachineId, true);
                        //  选择后判断的依据
                        if (A.has_sub_item != 0)
                            item.SubItems.Add(new TreeItemExt { DisplayName = "" });
                        rootItem.SubItems.Add(item);
                    });
                }));
            });
        }

        /// <summary>
        /// 获取磁盘信息
        /// </summary>
        private void call_get_root_subitem_async(Action<List<WinSysInfo_File_Data>> callBack)
        {
            // The handlers below capture file_info and reassign it on each batch; the end handler
            // reads the captured variable, so it sees the latest sorted list.
            var file_info = new List<WinSysInfo_File_Data>();
            //  系统操作信息
            if (tmp_current_server.ServerOS == OSType.WIN)
            {
                var sysFile = new WinSysInfoFile();
                // Entries may arrive in several batches; each non-empty batch is appended, and the
                // whole list is re-sorted by name.
                sysFile.get_subitem += (lt, ec, user_param) =>
                {
                    if (lt == null || lt.Length == 0)
                        return;
                    file_info.AddRange(lt);
                    file_info = file_info.OrderBy(A => A.name).ToList();
                };
                // The end event hands the accumulated list, possibly empty, to callBack on the
                // Dispatcher; the error code is not checked.
                sysFile.get_subitem_end += (ec, user_param) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        callBack(file_info);
                    }));
                };
                //  实现获取磁盘文件列表
                sysFile.call_get_subitem_async(tmp_current_server.hids, "/", (byte)2, "", null);
            }
            else
            {
                var unixSysFile = new UnixSysInfoFile();
                unixSysFile.get_sub_item += (fds, ec, user_param) =>
                {
                    if (fds == null || fds.Length == 0)
                        return;
                    // Unix entries are mapped to the Windows record shape, each marked type 0 with
                    // has_sub_item 3, so every top-level entry gets an expand arrow.
                    fds.ToList().ForEach(A => file_info.Add(new WinSysInfo_File_Data
                    {
                        name = A.f_name,
                        type = (byte)0,
                        has_sub_item = 3
                    }));
                    file_info = file_info.OrderBy(A => A.name).ToList();
                };
                unixSysFile.get_sub_item_end += (ec, user_param) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        callBack(file_info);
                    }));
                };
                //  实现获取文件列表
                unixSysFile.call_get_sub_item_async(tmp_current_server.hids, "/", (byte)0x61, null);
            }
        }

        /// <summary>
        /// 获取子目录信息
        /// </summary>
        /// <param name="parent_path"></param>
        /// <param name="callBack"></param>
        private void call_get_subitem_async(string parent_path, Action<List<WinSysInfo_File_Data>> callBack)
        {
            //  获取磁盘文件夹
            var file_info = new List<WinSysInfo_File_Data>();
            //  系统操作信息
            if (tmp_current_server.ServerOS == OSType.WIN)
            {
                // Uses the same batching and end delivery as call_get_root_subitem_async, but
                // lists parent_path and picks the request flag from IsShowFile.
                var sysFile = new WinSysInfoFile();
                sysFile.get_subitem += (lt, ec, user_param) =>
                {
                    if (lt == null || lt.Length == 0)
                        return;
                    file_info.AddRange(lt);
                    file_info = file_info.OrderBy(A => A.name).ToList();
                };
                sysFile.get_subitem_end += (ec, user_param) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        callBack(file_info);
                    }));
                };
                //  实现获取磁盘文件列表
                if (IsShowFile) 
                    sysFile.call_get_subitem_async(tmp_current_server.hids, parent_path, (byte)0x03, "", null);
                else
                    sysFile.call_get_subitem_async(tmp_current_server.hids, parent_path, (byte)0x00, "", null);
            }
            else
            {
                var unixSysFile = new UnixSysInfoFile();
                unixSysFile.get_sub_item += (fds, ec, user_param) =>
                {
                    if (fds == null || fds.Length == 0)
                        return;
                    // An f_type of 0x64 becomes type 0, which AddToSubItems turns into a Folder;
                    // any other f_type becomes a file, and f_has_sub_item passes through
                    // unchanged.
                    fds.ToList().ForEach(A => file_info.Add(new WinSysInfo_File_Data
                    {
                        name = A.f_name,
                        type = (byte)(A.f_type == 0x64 ? 0 : 1),
                        has_sub_item = A.f_has_sub_item
                    }));
                    file_info = file_info.OrderBy(A => A.name).ToList();
                };
                unixSysFile.get_sub_item_end += (ec, user_param) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        callBack(file_info);
                    }));
                };
                //  实现获取文件列表
                if (IsShowFile)
                    unixSysFile.call_get_sub_item_async(tmp_current_server.hids, parent_path, (byte)0x61, null);
                else
                    unixSysFile.call_get_sub_item_async(tmp_current_server.hids, parent_path, (byte)0x64, null);
            }
        }

        /// <summary>
        /// 显示等待
        /// </summary>
        private void ShowMask()
        {
            // The change is queued on the Dispatcher, so ShowMask can be called from a worker
            // callback and runs after work queued earlier.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // When OnRefreshBegin has subscribers they replace the built-in mask, and jMask1
                // is not shown.
                if (OnRefreshBegin != null)
                {
                    OnRefreshBegin(this, new EventArgs());
                    return;
                }
                this.jMask1.ShowMask = true;
            }));
        }

        /// <summary>
        /// 关闭等待
        /// </summary>
        private void RemoveMask()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    if (this.DefaultMode == JCusPathType.MIX)
                    {
                        // In MIX mode the mask is cleared only after the first loads of the web and
                        // system roots present in the tree have finished.
                        if ((isWebFirstLoaded == false && ItemsSource.Any(A => A.JType == eTreeItemType.WebRoot))
                            || (isSysFirstLoaded == false && ItemsSource.Any(A => A.JType == eTreeItemType.PhyRoot)))
                            return;
                    }
                    // As in ShowMask, an OnRefreshEnd subscriber takes over from jMask1.
                    if (OnRefreshEnd != null)
                    {
                        OnRefreshEnd(this, new EventArgs());
                        return;
                    }
                    this.jMask1.ShowMask = false;
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, so a failure here stays inside the
                    // Dispatcher callback.
                    ClientLog.ConsoleLog(ex);
                }
            }));
        }
        #endregion
        #region 回调

        /// <summary>
        /// 注册默认开关
        /// </summary>
        public static readonly DependencyProperty IsShowFileProperty =
            DependencyProperty.Register("IsShowFile", typeof(bool), typeof(JPathTreeView));

        /// <summary>
        /// 注册配置标识
        /// </summary>
        public static readonly DependencyProperty MachineIdProperty =
            DependencyProperty.Register("MachineId", typeof(string), typeof(JPathTreeView));

        /// <summary>
        /// 注册根目录开关
        /// </summary>
        public static readonly DependencyProperty RootPathProperty =
            DependencyProperty.Register("RootPath", typeof(string), typeof(JPathTreeView)
                , new PropertyMetadata(OnRootPathPropertyChanged));

        /// <summary>
        /// 注册web根目录站点开关
        /// </summary>
        public static readonly DependencyProperty RootSiteProperty =
            DependencyProperty.Register("RootSite", typeof(WebSiteInfo), typeof(JPathTreeView)
                , new PropertyMetadata(OnRootSitePropertyChanged));

        /// <summary>
        /// 注册默认目录类型
        /// </summary>
        public static readonly DependencyProperty DefaultModeProperty =
            DependencyProperty.Register("DefaultMode", typeof(JCusPathType), typeof(JPathTreeView));
        #endregion
    }
}
