/*
 * Plain success flag, message and optional payload returned by operations; ResetSystemEx fills
 * Result and Message from the RPC outcome.
 */
namespace PC.Common
{
    /// <summary>
    /// 操作结果
    /// </summary>
    public class JResult
    {
        public bool Result
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        public object Tag
        {
            get;
            set;
        }
    }
}
