/*
 * Looks up a link address by type in other_config.xml, reading the value attribute of the element
 * named after the LinkType under the link_address node. The config file is loaded again on every
 * call.
 */
using System;
using System.Xml;

namespace PC.Common
{
    /// <summary>
    /// 链接地址
    /// </summary>
    public class LinkHelper
    {
        /// <summary>
        /// 链接地址 路径。
        /// </summary>
        private const string LinkXpath = "/root/process_protect/link_address";

        /// <summary>
        /// 获取链接地址
        /// </summary>
        /// <param name="linkType"></param>
        /// <returns></returns>
        public static string GetLinkAddress(LinkType linkType)
        {
            try
            {
                string configPath = Resource.GetFullPath("other_config.xml");
                XmlDocument doc = new XmlDocument();
                // A null XmlResolver stops the loader from resolving external DTDs or entities
                // referenced by the file.
                doc.XmlResolver = null;
                doc.PreserveWhitespace = true;
                doc.Load(configPath);
                // The enum member's name becomes the last path step, so a member X selects
                // /root/process_protect/link_address/X.
                string address = XmlDocumentHelper.getAttributeValue(doc, LinkXpath + "/" + linkType.ToString(), "value");
                return address;
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or malformed XML, is logged and returned as
                // an empty string, so callers check for empty rather than catch.
                ClientLog.ConsoleLog(ex);
                return string.Empty;
            }
        }
    }
}
