// Stand-in for the MSTSCLib COM interop of the Windows remote-desktop ActiveX (mstscax.dll):
// only the advanced-settings interfaces that DormeDor.Desktop sets before connecting.
namespace MSTSCLib
{
    public interface IMsRdpClientAdvancedSettings
    {
        bool RedirectPrinters { get; set; }
        bool RedirectSmartCards { get; set; }
        bool RedirectPorts { get; set; }
        bool RedirectDrives { get; set; }
        bool ConnectToServerConsole { get; set; }
        int RDPPort { get; set; }
        string ClearTextPassword { set; }
    }

    public interface IMsRdpClientAdvancedSettings7 : IMsRdpClientAdvancedSettings
    {
        bool RedirectClipboard { get; set; }
        bool ConnectToAdministerServer { get; set; }
    }
}
