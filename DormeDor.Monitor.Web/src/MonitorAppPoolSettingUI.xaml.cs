/*
 * Panel that edits an IISPoolMonitor: the constructor binds the control to the given monitor, or
 * to a new one when null, and the first Loaded event wires Cancel and Save to JElementHelper.Close
 * with false or true.
 */
using System.Windows;
using System.Windows.Controls;
using PC.Common;

namespace DormeDor.Monitor.Web
{
    public partial class MonitorAppPoolSettingUI : UserControl
    {
        /// <summary>
        /// Set by the first Loaded event so the button handlers are attached only once, even when
        /// the control is loaded again.
        /// </summary>
        bool isInit = false;
        
        public IISPoolMonitor AppPoolSource { get; private set; }

        public MonitorAppPoolSettingUI(IISPoolMonitor tmp_AppPool)
        {
            InitializeComponent();
            if (tmp_AppPool == null)
                tmp_AppPool = new IISPoolMonitor();
            AppPoolSource = tmp_AppPool;
            this.DataContext = AppPoolSource;
            this.Loaded += new RoutedEventHandler(MonitorAppPoolSettingUI_Loaded);
        }

        void MonitorAppPoolSettingUI_Loaded(object sender, RoutedEventArgs e)
        {
            if (isInit)
                return;
            isInit = true;

            this.btnCancel.Click += (object by, RoutedEventArgs @as) =>
            {
                JElementHelper.Close(this, false);
            };
            this.btnSave.Click += (object @do, RoutedEventArgs @as) =>
            {
                JElementHelper.Close(this, true);
            };
        }
    }
}
