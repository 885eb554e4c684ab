/*
 * Defines warning-history records and two grouping shapes for them, all built on BaseVO.
 * WarningWindowEx holds one warning with its machine, type, read and notify flags, time and text.
 * WarningWindowEx2 gathers records under a machine id with a count and a tag. WarningWindowEx3
 * gathers them under a machine id and type with a remind flag and a status. Each property setter
 * compares before storing and then calls OnPropertyChanged with a name string. No class here fills
 * a group's list from the records, so callers must build the groups themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PC.Common
{
    /// <summary>
    /// 报警历史
    /// </summary>
    public class WarningWindowEx : BaseVO
    {
        /// <summary>
        /// Each new record gets a fresh GUID as its id; a caller that loads stored records
        /// overwrites it through the setter.
        /// </summary>
        private string _id = System.Guid.NewGuid().ToString();
        /// <summary>
        /// Holds the same kind of key as machineId on the two grouping classes, so records can be
        /// matched to a group by this string, but nothing here enforces that match.
        /// </summary>
        private string _machineId;
        private string _type;
        /// <summary>
        /// Defaults to None until a function type is assigned.
        /// </summary>
        private eFuncType _funcType = eFuncType.None;
        /// <summary>
        /// These three flags start false, so a new record begins unread, not muted and with no
        /// notice sent.
        /// </summary>
        private bool _noRemind;
        private bool _isRead;
        private bool _isSendNotify;
        private string _time;
        private string _desc;
        private string _propose;
        private string _from;
        private string _fromIP;
        /// <summary>
        /// Any object can be stored here, and nothing in this file reads it.
        /// </summary>
        private object tag;

        public string id
        {
            get { return _id; }
            set
            {
                // Like every setter here, a notification is raised only when the new value differs
                // from the stored one.
                if (_id != value)
                {
                    _id = value;
                    // The string passed must equal the property name exactly. If the property is
                    // renamed and this literal is not, bindings to it stop refreshing without any
                    // error.
                    OnPropertyChanged("id");
                }
            }
        }
        public string machineId
        {
            get { return _machineId; }
            set
            {
                if (_machineId != value)
                {
                    _machineId = value;
                    OnPropertyChanged("machineId");
                }
            }
        }
        public string type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("type");
                }
            }
        }
        /// <summary>
        /// Enum values compare by value, so setting the same member again raises no notification.
        /// </summary>
        public eFuncType funcType
        {
            get { return _funcType; }
            set
            {
                if (_funcType != value)
                {
                    _funcType = value;
                    OnPropertyChanged("funcType");
                }
            }
        }
        /// <summary>
        /// Setting this flag on one record does not touch the noRemind flag on a WarningWindowEx3
        /// group; the two are kept separately.
        /// </summary>
        public bool noRemind
        {
            get { return _noRemind; }
            set
            {
                if (_noRemind != value)
                {
                    _noRemind = value;
                    OnPropertyChanged("noRemind");
                }
            }
        }
        /// <summary>
        /// 是否已读，当用户主动删除时，此值为true
        /// </summary>
        public bool isRead
        {
            get { return _isRead; }
            set
            {
                if (_isRead != value)
                {
                    // Only the stored flag changes. The record is not removed from any list it
                    // sits in.
                    _isRead = value;
                    OnPropertyChanged("isRead");
                }
            }
        }

        /// <summary>
        /// 是否已经发送过邮件
        /// </summary>
        public bool isSendNotify
        {
            get { return _isSendNotify; }
            set
            {
                if (_isSendNotify != value)
                {
                    // Nothing in this class sets this flag. It changes only when a caller assigns
                    // it.
                    _isSendNotify = value;
                    OnPropertyChanged("isSendNotify");
                }
            }
        }
        /// <summary>
        /// Time is held as a string, so any sorting or comparison of records is textual unless the
        /// caller parses it.
        /// </summary>
        public string time
        {
            get { return _time; }
            set
            {
                if (_time != value)
                {
                    _time = value;
                    OnPropertyChanged("time");
                }
            }
        }
        public string desc
        {
            get { return _desc; }
            set
            {
                // Text fields compare with string equality. A null and an empty string count as
                // different values, so switching between them raises a notification.
                if (_desc != value)
                {
                    _desc = value;
                    OnPropertyChanged("desc");
                }
            }
        }
        public string propose
        {
            get { return _propose; }
            set
            {
                if (_propose != value)
                {
                    _propose = value;
                    OnPropertyChanged("propose");
                }
            }
        }
        /// <summary>
        /// 告警源
        /// </summary>
        public string from
        {
            get { return _from; }
            set
            {
                if (_from != value)
                {
                    _from = value;
                    OnPropertyChanged("from");
                }
            }
        }
        public string fromIP
        {
            get { return _fromIP; }
            set
            {
                if (_fromIP != value)
                {
                    _fromIP = value;
                    OnPropertyChanged("fromIP");
                }
            }
        }

        /// <summary>
        /// Tag compares by reference, so assigning an equal but distinct object still raises a
        /// notification.
        /// </summary>
        public object Tag
        {
            get { return tag; }
            set
            {
                if (tag != value)
                {
                    tag = value;
                    OnPropertyChanged("Tag");
                }
            }
        }
    }



    /// <summary>
    /// Groups warning records per machine; subCount is a separate field and is not derived from
    /// subItems, so callers must keep the two in step.
    /// </summary>
    public class WarningWindowEx2 : BaseVO
    {
        private string _machineId;
        private int _subCount;
        /// <summary>
        /// Starts null until assigned, so code that counts or loops over subItems must allow for
        /// null.
        /// </summary>
        private List<WarningWindowEx> _subItems;
        /// <summary>
        /// Held as object, so equality in the setter below is by reference, the same as Tag on
        /// WarningWindowEx.
        /// </summary>
        private Object _tag;


        public string machineId
        {
            get { return _machineId; }
            set
            {
                // As in WarningWindowEx, the notification is raised only when the stored value
                // actually changes.
                if (_machineId != value)
                {
                    _machineId = value;
                    OnPropertyChanged("machineId");
                }
            }
        }

        public int subCount
        {
            get { return _subCount; }
            set
            {
                if (_subCount != value)
                {
                    // Assigning a count that does not match subItems.Count is accepted, and
                    // bindings will show that value.
                    _subCount = value;
                    OnPropertyChanged("subCount");
                }
            }
        }


        /// <summary>
        /// Replacing the list notifies, but changes inside a plain List do not reach bindings.
        /// </summary>
        public List<WarningWindowEx> subItems
        {
            get { return _subItems; }
            set
            {
                if (_subItems != value)
                {
                    _subItems = value;
                    OnPropertyChanged("subItems");
                }
            }
        }

        /// <summary>
        /// This property is lowercase "tag", unlike "Tag" on WarningWindowEx, and its notification
        /// uses the same lowercase name. Binding paths must match that case.
        /// </summary>
        public object tag
        {
            get { return _tag; }
            set
            {
                if (_tag != value)
                {
                    _tag = value;
                    OnPropertyChanged("tag");
                }
            }
        }
    }

    /// <summary>
    /// Groups warnings by machine and type with a status flag; as above, subCount is set
    /// independently of subItems.
    /// </summary>
    public class WarningWindowEx3 : BaseVO
    {
        private string _machineId;
        private string _type;

        /// <summary>
        /// Both flags start false on a new group.
        /// </summary>
        private bool _noRemind;
        private bool _status;
        private int _subCount;
        /// <summary>
        /// Also starts null, like the list in WarningWindowEx2.
        /// </summary>
        private List<WarningWindowEx> _subItems;


        public string machineId
        {
            get { return _machineId; }
            set
            {
                if (_machineId != value)
                {
                    _machineId = value;
                    OnPropertyChanged("machineId");
                }
            }
        }
        public string type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("type");
                }
            }
        }


        public bool noRemind
        {
            get { return _noRemind; }
            set
            {
                if (_noRemind != value)
                {
                    _noRemind = value;
                    OnPropertyChanged("noRemind");
                }
            }
        }

        /// <summary>
        /// Holds a plain true/false with no middle state. Any meaning of the value is set by
        /// callers.
        /// </summary>
        public bool status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged("status");
                }
            }
        }

        public int subCount
        {
            get { return _subCount; }
            set
            {
                if (_subCount != value)
                {
                    // The count is stored as given and is not checked against the list.
                    _subCount = value;
                    OnPropertyChanged("subCount");
                }
            }
        }


        /// <summary>
        /// Replacing the list notifies, but items added to or removed from the same list are not
        /// reported to bindings.
        /// </summary>
        public List<WarningWindowEx> subItems
        {
            get { return _subItems; }
            set
            {
                if (_subItems != value)
                {
                    _subItems = value;
                    OnPropertyChanged("subItems");
                }
            }
        }
    }
}
