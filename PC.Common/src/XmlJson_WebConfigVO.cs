/*
 * Holds a local sites string and a list of child page items, with each setter notifying only on
 * change.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PC.Common
{
    public class XmlJson_WebConfigVO : BaseVO
    {
        private string _local_sites;
        /// <summary>
        /// 本地白名单信息
        /// </summary>
        public string local_sites
        {
            get
            {
                return _local_sites;
            }
            set
            {
                if (_local_sites != value)
                {
                    _local_sites = value;
                    OnPropertyChanged("local_sites");
                }
            }
        }

        private List<XmlJsonItemVO> _child_pages;
        /// <summary>
        /// 子页面
        /// </summary>
        public List<XmlJsonItemVO> child_pages
        {
            get
            {
                return _child_pages;
            }
            set
            {
                // Only replacing the list raises child_pages. List<T> has no change events, so
                // edits to its items go unseen by bindings until a new list is assigned.
                if (_child_pages != value)
                {
                    _child_pages = value;
                    OnPropertyChanged("child_pages");
                }
            }
        }
    }
}
