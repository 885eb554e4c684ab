namespace PC.Common
{
    /// <summary>
    /// 请求参数
    /// </summary>
    public class HttpsPostParam
    {
        /// <summary>
        /// 参数名
        /// </summary>
        public string Key
        {
            // Post parameter name.
            get;
            set;
        }

        /// <summary>
        /// 参数值
        /// </summary>
        public string Value
        {
            get;
            set;
        }

        /// <summary>
        /// 是否为整数
        /// </summary>
        public bool IsInt32
        {
            // When true, Value is meant to be sent as an integer.
            get;
            set;
        }
    }
}
