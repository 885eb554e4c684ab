namespace DormeDor
{
    public partial class MainWindow
    {
        partial void ShowMultiManage()
        {
            this.panelCloud.Child = new MultiManage();
        }
    }
}
