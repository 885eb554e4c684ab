/*
 * Wraps a loaded XmlDocument and records which machine it belongs to, the path it came from and
 * when the wrapper was made. Each setter calls OnPropertyChanged with its property name only when
 * the new value differs from the stored one.
 */
using System;
using System.Xml;

namespace PC.Common
{
    public class XmlDocumentEx : BaseVO
    {
        private string machineId;
        public string MachineId
        {
            get { return machineId; }
            set
            {
                if (machineId != value)
                {
                    machineId = value;
                    OnPropertyChanged("MachineId");
                }
            }
        }

        private string xmlPath;
        public string XmlPath
        {
            get { return xmlPath; }
            set
            {
                if (xmlPath != value)
                {
                    xmlPath = value;
                    OnPropertyChanged("XmlPath");
                }
            }
        }

        /// <summary>
        /// Set when the object is constructed, so by default it marks the wrapper's creation, not
        /// the time the file was read.
        /// </summary>
        private DateTime createTime = DateTime.Now;
        public DateTime CreateTime
        {
            get { return createTime; }
            set
            {
                if (createTime != value)
                {
                    createTime = value;
                    OnPropertyChanged("CreateTime");
                }
            }
        }

        private XmlDocument document;
        public XmlDocument Document
        {
            get { return document; }
            set
            {
                if (document != value)
                {
                    document = value;
                    OnPropertyChanged("Document");
                }
            }
        }
    }
}
