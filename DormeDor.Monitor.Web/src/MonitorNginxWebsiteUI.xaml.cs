/*
 * Nginx website monitor view: it inherits all display behaviour from BaseWebsiteMonitorUI and
 * supplies only its view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using PC.Common;

namespace DormeDor.Monitor.Web
{
  public partial class MonitorNginxWebsiteUI : BaseWebsiteMonitorUI
  {
    public MonitorNginxWebsiteUI(String machineId)
      :base(machineId)
    {
      InitializeComponent();
    }

    protected override void CreateViewModel()
    {
      // tmp_vm is assigned before the base call, so the base setup works with the Nginx view model
      // for this machine.
      tmp_vm = DialogViewModel.CreateViewModel(machineId, typeof(MonitorNginxViewModel)) as MonitorNginxViewModel;
      base.CreateViewModel();
    }
  }
}
