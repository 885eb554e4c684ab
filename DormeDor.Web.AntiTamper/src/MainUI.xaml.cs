/*
 * Hosts the main view. Both constructors build a MainViewModel through
 * PC.Common.DialogViewModel.CreateViewModel for a machine id, with the parameterless one using a
 * fixed built-in id, and set it as DataContext.
 */
using System.Windows.Controls;
namespace DormeDor.Web.AntiTamper
{
    public partial class MainUI : UserControl
    {
        #region 变量
        private MainViewModel tmp_vm;
        #endregion 变量

        #region 构造函数
        public MainUI()
        {
            MainUIEx("SYVIZA-DORMEDOR-2015");
        }
        public MainUI(string machieId)
        {
            MainUIEx(machieId);
        }
        private void MainUIEx(string machieId)
        {
            this.InitializeComponent();
            tmp_vm = PC.Common.DialogViewModel.CreateViewModel(machieId, typeof(MainViewModel)) as MainViewModel;
            this.DataContext = tmp_vm;
        }
        #endregion 构造函数
    }
}
