/*
 * Ties a view to its view model for one machine through a key, a machine id, a view name, the view
 * Type and the view-model object, all stored as unchecked auto-properties.
 */
using System;

namespace PC.Common
{
    public class ViewModelVO
    {
        public string Key
        {
            get;
            set;
        }

        public string MachineId
        {
            get;
            set;
        }

        public string ViewName
        {
            get;
            set;
        }

        public Type ViewType
        {
            get;
            set;
        }

        public object ViewModel
        {
            get;
            set;
        }
    }
}
