/*
 * Carries the reply of an HTTPS call: a response code string, its description, an extra message
 * string and an untyped data payload, each raising OnPropertyChanged only when its value changes.
 * ServerFilterViewModel.ResetSystem reads errorcode, treats anything other than "0" as a refusal
 * and passes errormeg on as the message for the caller.
 */
namespace PC.Common
{
    public class HttpsResult : BaseVO
    {
        /// <summary>
        /// 返回应答码
        /// </summary>
        private string _errorcode;
        /// <summary>
        /// 返回应答码
        /// </summary>
        public string errorcode
        {
            get
            {
                return _errorcode;
            }
            set
            {
                // The name given to OnPropertyChanged must match the lower-case property name
                // exactly, since bindings listen for that spelling.
                if (_errorcode != value)
                {
                    _errorcode = value;
                    OnPropertyChanged("errorcode");
                }
            }
        }

        /// <summary>
        /// 返回说明
        /// </summary>
        private string _errormeg;
        /// <summary>
        /// 返回说明
        /// </summary>
        public string errormeg
        {
            get
            {
                return _errormeg;
            }
            set
            {
                if (_errormeg != value)
                {
                    _errormeg = value;
                    OnPropertyChanged("errormeg");
                }
            }
        }

        /// <summary>
        /// 返回设备管理页面地址
        /// </summary>
        private string _extramsg;
        /// <summary>
        /// 返回设备管理页面地址
        /// </summary>
        public string extramsg
        {
            get
            {
                return _extramsg;
            }
            set
            {
                if (_extramsg != value)
                {
                    _extramsg = value;
                    OnPropertyChanged("extramsg");
                }
            }
        }

        /// <summary>
        /// 返回数据
        /// </summary>
        private object _data;
        /// <summary>
        /// 返回数据
        /// </summary>
        public object data
        {
            get
            {
                return _data;
            }
            set
            {
                // For object, != is reference comparison: a different instance with equal content
                // still counts as a change and notifies, while reassigning the same instance does
                // not.
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("data");
                }
            }
        }


    }
}
