/*
 * View model for the add and edit rule dialog. It holds the rule being edited in Content and
 * offers a fixed list of common HTTP request header names for the drop-down. The chosen name is
 * written into Content._attributes.http_key. Save is enabled only for a complete rule; it
 * normalizes max_len to an integer string and closes with DialogResult true. Closing sets false,
 * and HttpHeadVM checks this result before sending anything.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using PC.Common;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace DormeDor.Web.Security
{
    public class HttpHeadEditVM : DialogViewModel
    {
        /// <summary>
        /// Set by HttpHeadVM: false when adding a new rule, true when editing a copy of the
        /// selected rule.
        /// </summary>
        internal bool IsEdit { get; set; }

        /// <summary>
        /// 下拉列表选项集合
        /// </summary>
        private ObservableCollection<KeyValue> sysItems;
        public ObservableCollection<KeyValue> SysItems
        {
            get
            {
                return sysItems;
            }
            set
            {
                if (sysItems != value)
                {
                    sysItems = value;
                    RaisePropertyChanged("SysItems");
                }
            }
        }
        /// <summary>
        /// 编辑信息列表
        /// </summary>
        private HttpHeaderProtectRuleVO content; //当前编辑数据源
        public HttpHeaderProtectRuleVO Content
        {
            get
            {
                return content;
            }
            set
            {
                if (content != value)
                {
                    content = value;
                    RaisePropertyChanged("Content");
                }
            }
        }
        public RelayCommand<object> ComboxItemChangedCommand { get; private set; }
        
        public HttpHeadEditVM(String machieId) : base(machieId)
        {
            // In each entry, Key is the header name that gets stored as http_key, and Value is the
            // description shown next to it.
            SysItems = new ObservableCollection<KeyValue>();
            //_attributes.http_key 匹配HTTP请求头字段 
            SysItems.Add(new KeyValue() { Key = "Cookie", Value = "服务器可以利用Cookies包含信息的任意性来筛选并经常性维护这些信息，以判断在HTTP传输中的状态" });
            SysItems.Add(new KeyValue() { Key = "User-Agent", Value = "是一个特殊字符串头，使得服务器能够识别客户端使用的操作系统及版本、CPU 类型、浏览器及版本、浏览器渲染引擎、浏览器语言、浏览器插件等" });
            SysItems.Add(new KeyValue() { Key = "Content-Type", Value = "一般是指网页中存在的Content-Type，用于定义网络文件的类型和网页的编码" });
            SysItems.Add(new KeyValue() { Key = "X-Forwarded-For", Value = "HTTP的请求端真实的IP，只有在通过了HTTP 代理或者负载均衡服务器时才会添加该项" });
            SysItems.Add(new KeyValue() { Key = "Accept", Value = "表示浏览器所支持的语言类型、编码、MIME类型等" });
            SysItems.Add(new KeyValue() { Key = "Range", Value = "向服务器发送读取剩余Range的请求，服务端只需要发送客户端请求的那部分内容"});
            SysItems.Add(new KeyValue() { Key = "Referer", Value = "当浏览器向web服务器发送请求的时候，告诉服务器的来源页面" });
            SysItems.Add(new KeyValue() { Key = "Host", Value = "表示请求的服务器域名" });

            // Bound to the drop-down's selection change, and the selected KeyValue arrives as the
            // parameter.
            ComboxItemChangedCommand = new RelayCommand<object>(SetComboxText);
        }
        
        protected override void AddToCacheList()
        {
            
        }

        private void SetComboxText(object param)
        {
            // Content and its attributes are created before the parameter is checked. Even a null
            // or non-KeyValue selection therefore leaves a non-null Content for the bindings.
            if(Content == null)
            {
                Content = new HttpHeaderProtectRuleVO();
            }
            if(Content._attributes == null)
            {
                Content._attributes = new HttpHeaderProtectRuleAttributeVO();
            }
            if (param == null || (param is KeyValue) == false) { return; }
            Content._attributes.http_key = (param as KeyValue).Key;
        }

        protected override bool canExecute_Save(object param)
        {
            // A rule needs a header name plus either rule text or a max_len that is neither empty
            // nor "0". For example, rule "" with max_len "0" is rejected, rule "" with max_len
            // "128" passes, and any non-empty rule passes whatever max_len holds.
            if (Content == null || Content._attributes == null || string.IsNullOrEmpty(Content._attributes.http_key))
                return false;
            if (string.IsNullOrEmpty(Content.rule) && Content._attributes.max_len == "0")
            {
                return false;
            }
            else if (string.IsNullOrEmpty(Content.rule) && string.IsNullOrEmpty(Content._attributes.max_len))
            {
                return false;
            }
            return true;
        }

        protected override void execute_Save(object param)
        {
            int tmp_max_len = 0;
            // Text that does not parse as an int, such as "abc", becomes 0. The saved max_len is
            // therefore always a plain integer string, such as "0" or "128".
            int.TryParse(Content._attributes.max_len, out tmp_max_len);
            Content._attributes.max_len = tmp_max_len.ToString();
            // True tells the caller to send the edited Content. The caller treats any other result
            // as a cancel.
            this.DialogResult = true;
        }
        protected override void execute_Closed(object param)
        {
            this.DialogResult = false;
        }

    }
}
