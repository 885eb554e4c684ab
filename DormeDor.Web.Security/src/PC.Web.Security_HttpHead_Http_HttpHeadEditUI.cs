/*
 * The code-behind for the HTTP header edit view; it only loads the XAML, and all behavior lives in
 * the bound data context.
 */
namespace DormeDor.Web.Security
{
    #region Using Directives

    using JRpc;
    using JRpc.DataTransfer;
    using TcpUis;
    using PC.Common;
    using System.Windows.Controls;
    using System.Windows;

    #endregion Using Directives

    public partial class HttpHeadEditUI : UserControl
    {
        public HttpHeadEditUI()
        {
            this.InitializeComponent();
        }
    }
}
