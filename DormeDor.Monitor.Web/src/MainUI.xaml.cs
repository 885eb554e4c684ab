/*
 * Shows a tabbed monitor of one machine's web servers, with one tab for each kind of server found.
 * The constructor builds the filter and monitor view models and runs the monitor's LoadCommand on
 * the first Loaded event. When the monitor view model reports it has loaded, MainUI_Loaded_Ex is
 * queued on the dispatcher. It removes tabs for server types that are absent and labels the
 * "other" tab, then either shows a no-server message or hooks tab switching. Selecting a tab maps
 * its element name to eMonitorWebType, and SetContent shows that type's view, building each view
 * once and caching it in tmp_dic.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

using GalaSoft.MvvmLight.Command;

using PC.Common;


namespace DormeDor.Monitor.Web
{
  /// <summary>
  /// Values are explicit and not contiguous (12, 18 and 19 are unassigned), so casting any other
  /// integer gives an unnamed value.
  /// </summary>
  public enum eShortColumn
  {
    Name = 10,
    PV = 11,
    Request = 13,
    NetFlowIn = 14,
    NetFlowInTotal = 15,

    NetFlowOut = 16,
    NetFlowOutTotal = 17,

    CPU_Use = 20,
    Memory_Use = 21
  };

  /// <summary>
  /// One value per content tab; IISSites is zero, so cur_select_type starts as IISSites before any
  /// tab is examined.
  /// </summary>
  public enum eMonitorWebType
  {
    IISSites,
    IISPool,
    ApacheSites,
    NginxSites,
    OtherSites,
  }

  public partial class MainUI : UserControl
  {
    #region Signal Variable
    /// <summary>
    /// WPF can raise Loaded more than once, for example when the control is re-added to the visual
    /// tree, so this flag keeps LoadCommand to a single run.
    /// </summary>
    private bool isInit;
    private readonly String machineId;
    private WebFilterViewModel tmp_filter_filter;
    private MainViewModel tmp_monitor_vm;
    /// <summary>
    /// Content views keyed by tab type: the first selection of a tab builds its view, and later
    /// selections reuse that instance so its state survives tab switches.
    /// </summary>
    private Dictionary<eMonitorWebType, UIElement> tmp_dic;
    private eMonitorWebType cur_select_type;
    #endregion

    public MainUI(String machineId)
    {
      InitializeComponent();

      this.machineId = machineId;
      tmp_filter_filter = WebFilterViewModel.CreateInstance(machineId);
      tmp_dic = new Dictionary<eMonitorWebType, UIElement>();

      tmp_monitor_vm = DialogViewModel.CreateViewModel(machineId, typeof(MainViewModel)) as MainViewModel;
      // BeginInvoke queues the tab pruning on this control's dispatcher, so it runs on the UI
      // thread whichever thread raises the event.
      tmp_monitor_vm.OnViewModel_Loaded += delegate
      {
        this.Dispatcher.BeginInvoke(new Action(() =>
        {
          MainUI_Loaded_Ex();
        }));
      };
      this.DataContext = tmp_monitor_vm;
      this.Loaded += new RoutedEventHandler(MainUI_Loaded);
    }

    private void MainUI_Loaded(object sender, RoutedEventArgs e)
    {
      if (isInit) return;
      isInit = true;

      tmp_monitor_vm.LoadCommand.Execute(e);
    }

    private void MainUI_Loaded_Ex()
    {
      if (tmp_filter_filter != null)
      {
        // Only the first Other server whose name contains php-cgi is dropped, before the counting
        // below, so it neither keeps the other tab alive nor adds to its count.
        WebServiceVO tmp_phpCgi = tmp_filter_filter.WebServers.FirstOrDefault(A => (A.Type == eWebserverType.Other && A.Name.Contains("php-cgi")));
        tmp_filter_filter.WebServers.Remove(tmp_phpCgi);
      }

      if (tmp_filter_filter != null)
      {
        WebServiceVO tmp_web_filter = tmp_filter_filter.WebServers.FirstOrDefault(A => A.Type == eWebserverType.Other);
        if (tmp_web_filter != null)
        {
          Int32 tmp_webs_ct = tmp_filter_filter.WebServers.Where(A => (A.Type == eWebserverType.Other)).ToList().Count;
          // With more than one Other server the header shows a count, for example 3 for three
          // servers; with exactly one it shows that server's name. The tooltip repeats the text
          // because the header trims with an ellipsis.
          String tmp_other_serv_name = (tmp_webs_ct > 1) ? String.Format("其他{0}项", tmp_filter_filter.WebServers.Where(A => (A.Type == eWebserverType.Other)).ToList().Count) : tmp_filter_filter.WebServers.Where(A => (A.Type == eWebserverType.Other)).ToList()[0].Name;
          this.tabItem_other.Header = new TextBlock() { Text = String.Format("性能监控({0})", tmp_other_serv_name), HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis, ToolTip = tmp_other_serv_name };
        }
      }

      if (tmp_filter_filter != null)
      {
        WebServiceVO tmp_other = tmp_filter_filter.WebServers.FirstOrDefault(A => A.Type == eWebserverType.Other);
        if (tmp_other == null) this.tabControl.Items.Remove(tabItem_other);
      }

      // Each tab is removed when no server of its type remains; IIS alone owns two tabs, sites and
      // application pools.
      if (tmp_filter_filter != null)
      {
        WebServiceVO tmp_nginx = tmp_filter_filter.WebServers.FirstOrDefault(A => A.Type == eWebserverType.Nginx);
        if (tmp_nginx == null) this.tabControl.Items.Remove(tabItem_nginx);
      }

      if (tmp_filter_filter != null)
      {
        WebServiceVO tmp_apache = tmp_filter_filter.WebServers.FirstOrDefault(A => A.Type == eWebserverType.Apache);
        if (tmp_apache == null) this.tabControl.Items.Remove(tabItem_apache);
      }

      if (tmp_filter_filter != null)
      {
        WebServiceVO tmp_iis = tmp_filter_filter.WebServers.FirstOrDefault(A => A.Type == eWebserverType.IIS);
        if (tmp_iis == null)
        {
          this.tabControl.Items.Remove(tabItem_iis_pool);
          this.tabControl.Items.Remove(tabItem_iis);
        }
      }

      // When every tab has been removed, a gray message is shown and the method returns before
      // SelectionChanged is hooked or any content view is built.
      if (tabControl.Items.Count == 0)
      {
        this.borderContent.BorderThickness = new Thickness(0, 1, 0, 0);
        this.panelContent.Children.Clear();
        this.panelContent.Children.Add(
          new TextBlock()
          {
            Text = "您的服务器上未发现任何WEB服务器软件.",
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            Foreground = new SolidColorBrush(Colors.Gray),
            FontSize = 16,
          });
        return;
      }

      this.tabControl.Opacity = 1;
      // The handler is attached only after pruning, so removing tabs above cannot trigger content
      // switches.
      this.tabControl.SelectionChanged += new SelectionChangedEventHandler(tabControl_SelectionChanged);
      // Syncs cur_select_type with whichever tab stayed selected after pruning; SetContent then
      // shows its view, because the handler did not run for that selection.
      setSelectTabItem();
      SetContent();
    }

    #region Action Method
    void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      TabItem selTab = this.tabControl.SelectedItem as TabItem;
      this.cur_select_type = ConvertEx(selTab.Name);
      SetContent();
      e.Handled = true;
    }

    private void SetContent()
    {
      // Recreates the cache if it is null, so a lookup never fails on a missing dictionary.
      if (tmp_dic == null) { tmp_dic = new Dictionary<eMonitorWebType, UIElement>(); }

      UIElement ui = null;

      if (tmp_dic.ContainsKey(cur_select_type))
      {
        ui = tmp_dic[cur_select_type];
        this.borderContent.BorderThickness = new Thickness(0, 0, 0, 0);
        this.panelContent.Children.Clear();
        this.panelContent.Children.Add(ui);
        return;
      }

      switch (cur_select_type)
      {
        case eMonitorWebType.IISSites:
          ui = new MonitorIISWebSiteUI(machineId);
          break;
        case eMonitorWebType.IISPool:
          ui = new MonitorAppPoolUI(machineId);
          break;
        case eMonitorWebType.ApacheSites:
          ui = new MonitorApacheWebSiteUI(machineId);
          break;
        case eMonitorWebType.NginxSites:
          ui = new MonitorNginxWebsiteUI(machineId);
          break;
        case eMonitorWebType.OtherSites:
          ui = new MonitorOtherWebsiteUI(machineId);
          break;
        // Reached only by a value outside the five named types, such as a cast integer.
        default:
          ui = new TextBlock() { Text = "参数错误", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, FontSize = 16, Foreground = new SolidColorBrush(Colors.Gray) };
          break;
      }

      if (ui == null) return;

      tmp_dic.Add(cur_select_type, ui);
      this.borderContent.BorderThickness = new Thickness(0, 0, 0, 0);
      this.panelContent.Children.Clear();
      this.panelContent.Children.Add(ui);
    }

    private void setSelectTabItem()
    {
      TabItem selTab = this.tabControl.SelectedItem as TabItem;
      // Example: with the IIS tabs removed and the nginx tab selected, en is NginxSites, which
      // differs from the initial IISSites, so it is stored; with the IIS tab selected the method
      // returns early.
      eMonitorWebType en = ConvertEx(selTab.Name);

      if (cur_select_type == en) return;

      cur_select_type = en;

      for (int i = 0; i < tabControl.Items.Count; ++i)
      {
        eMonitorWebType tmp_type = ConvertEx((tabControl.Items[i] as TabItem).Name);
        if (tmp_type == cur_select_type)
        {
          // The handler is detached while SelectedIndex is set, so SetContent is not called here;
          // the caller calls it once itself.
          this.tabControl.SelectionChanged -= new SelectionChangedEventHandler(tabControl_SelectionChanged);
          this.tabControl.SelectedIndex = i;
          this.tabControl.SelectionChanged += new SelectionChangedEventHandler(tabControl_SelectionChanged);
          break;
        }
      }

    }

    /// <summary>
    /// Maps a tab's element name to its content type; any unrecognised name falls back to IISSites.
    /// </summary>
    private eMonitorWebType ConvertEx(String tabItem_Name)
    {
      switch (tabItem_Name)
      {
        case "tabItem_iis": return eMonitorWebType.IISSites;
        case "tabItem_iis_pool": return eMonitorWebType.IISPool;
        case "tabItem_apache": return eMonitorWebType.ApacheSites;
        case "tabItem_nginx": return eMonitorWebType.NginxSites;
        case "tabItem_other": return eMonitorWebType.OtherSites;
        default: return eMonitorWebType.IISSites;
      }
    }
    #endregion
  }
}
