/*
 * Holds one saved monitoring entry: a machine, a monitor type, its text and when it was created.
 * Each setter stores the value and raises OnPropertyChanged only when the new value differs from
 * the old one. CloudMonitorViewModel reads MonitorType, MachineId and CreateTime to keep one entry
 * per machine and type. It clears TitleDesc, Tag and Server before each write to file.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PC.Common
{
    public class CloudMonitorVO : BaseVO
    {
        /// <summary>
        /// Each new instance gets its own random identifier. CloudMonitorViewModel.Remove finds the
        /// entry to delete by this value.
        /// </summary>
        private string key = Guid.NewGuid().ToString();
        public string Key
        {
            get { return key; }
            set
            {
                // For strings, != compares the text, so assigning the same text again raises no
                // notification.
                if (key != value)
                {
                    key = value;
                    OnPropertyChanged("Key");
                }
            }
        }

        private string machineId;
        public string MachineId
        {
            get { return machineId; }
            set
            {
                if (machineId != value)
                {
                    machineId = value;
                    this.OnPropertyChanged("MachineId");
                }
            }
        }
        private string title;
        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        private string titleDesc;
        public string TitleDesc
        {
            get { return titleDesc; }
            set
            {
                if (titleDesc != value)
                {
                    titleDesc = value;
                    this.OnPropertyChanged("TitleDesc");
                }
            }
        }


        private eCloudMonitorType monitorType;
        public eCloudMonitorType MonitorType
        {
            get { return monitorType; }
            set
            {
                if (monitorType != value)
                {
                    this.monitorType = value;
                    OnPropertyChanged("MonitorType");
                }
            }
        }

        private string desc;
        public string Desc
        {
            get { return desc; }
            set
            {
                if (desc != value)
                {
                    desc = value;
                    OnPropertyChanged("Desc");
                }
            }
        }

        /// <summary>
        /// Set to null by CloudMonitorViewModel before saving, so a loaded entry has no Server
        /// until one is assigned again.
        /// </summary>
        private MachineInfo server;
        public MachineInfo Server
        {
            get { return server; }
            set
            {
                if (server != value)
                {
                    server = value;
                    this.OnPropertyChanged("Server");
                }
            }
        }

        private object tag;
        public object Tag
        {
            get { return tag; }
            set
            {
                // On object, != compares references, so an equal but separate object still counts
                // as a change.
                if (tag != value)
                {
                    tag = value;
                    this.OnPropertyChanged("Tag");
                }
            }
        }
        /// <summary>
        /// Kept as free text, separate from CreateTime; the view model never reads or sets it.
        /// </summary>
        private string dataTime;
        public string DataTime
        {
            get { return dataTime; }
            set
            {
                if (dataTime != value)
                {
                    dataTime = value;
                    this.OnPropertyChanged("DataTime");
                }
            }
        }

        /// <summary>
        /// CloudMonitorViewModel.Add sets this to DateTime.Now. The view model uses it to sort
        /// entries newest first and to choose the survivor when two entries share a machine and
        /// type.
        /// </summary>
        private DateTime createTime;
        public DateTime CreateTime
        {
            get { return createTime; }
            set
            {
                if (createTime != value)
                {
                    createTime = value;
                    this.OnPropertyChanged("CreateTime");
                }
            }
        }

    }
}
