/*
 * Numeric log categories; values are spaced apart, and the last one marks no type.
 */
namespace DormeDor.Log
{
    public enum LogType
    {
        eLOG_TYPE_KERNEL = 0,
        eLOG_TYPE_OPERATE = 10,
        eLOG_TYPE_LOGIN = 20,
        eLOG_TYPE_WEB = 30,
        eLOG_TYPE_DIAGNOSTIC = 50,
        eLOG_TYPE_MONITOR = 60,
        eLog_TYPE_NONE = 61
    }
}
