/*
 * Code-behind for a settings control that has no logic of its own beyond loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using PC.Common;
using GalaSoft.MvvmLight.Command;
using System.Windows.Media.Animation;

namespace DormeDor.Monitor.Web
{
  public partial class MonitorMaxConnectionCountSettingUI : UserControl
  {
    public MonitorMaxConnectionCountSettingUI()
    {
      InitializeComponent();
    }
  }
}
