/*
 * A website monitor view model for Apache: it reuses all of the base class's behaviour and only
 * fixes the server type.
 */
using System;
using System.Windows;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

using PC.Common;




namespace DormeDor.Monitor.Web
{
  public class MonitorApacheViewModel : BaseWebsiteMonitorViewModel
  {
    public MonitorApacheViewModel(String machineId)
      : base(machineId)
    { }

    /// <summary>
    /// Sets sitesMode to Apache, the only thing that sets this class apart from the base view
    /// model.
    /// </summary>
    protected override void SetSitesMode()
    {
      this.sitesMode = eWebserverType.Apache;
    }
  }
}
