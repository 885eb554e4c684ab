/*
 * Settings dialog content bound to a CommSiteMonitor, which is a new empty one when null is
 * passed. On its first load it sizes the host window by login mode and rights, hiding the inbound
 * and outbound network panels when it shrinks. Cancel and Save each close the dialog with false or
 * true, and the caller can read the edited values back through SitesSource.
 */
using System.Windows;
using System.Windows.Controls;

using PC.Common;


namespace DormeDor.Monitor.Web
{
  public partial class MonitorWebsiteSettingUI : UserControl
  {
    #region Signal Variable
    private bool isRights;
    private bool isInit;
    #endregion
    #region Public Property
    public CommSiteMonitor SitesSource { get; private set; }
    #endregion
    public MonitorWebsiteSettingUI(CommSiteMonitor con, bool isRights = false)
    {
      InitializeComponent();

      this.isRights = isRights;
      if (con == null) { con = new CommSiteMonitor(); }
      SitesSource = con;
      this.DataContext = SitesSource;

      this.Loaded += new RoutedEventHandler(MonitorSetting_Loaded);
    }

    #region Event Handler


    void MonitorSetting_Loaded(object sender, RoutedEventArgs e)
    {
      if (isInit) return;
      isInit = true;

      Window win = Resource.GetWindow(this);
      // A single login mode or missing rights gives a 150-high window without the network panels;
      // otherwise the window is 210 high and shows them.
      if (Resource.LoginMode == eLoginMode.Single || !this.isRights)
      {
        win.MinHeight = 150;
        win.Height = 150;
        this.panelNetIn.Visibility = Visibility.Collapsed;
        this.panelNetOut.Visibility = Visibility.Collapsed;
      }
      else
      {
        win.MinHeight = 210;
        win.Height = 210;
      }
      // Handlers are attached only inside the isInit guard, so a repeated Loaded event does not
      // add a second close call per click.
      this.btnCancel.Click += delegate
      {
        JElementHelper.Close(this, false);
      };
      this.btnSave.Click += delegate
      {
        JElementHelper.Close(this, true);
      };
    }
    #endregion
  }
}
