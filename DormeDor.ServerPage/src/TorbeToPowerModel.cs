/*
 * Holds ten boolean flags as notifying properties on a BaseVO subclass. Each property keeps its
 * value in its own private backing field. Each setter stores the new value first and then calls
 * the inherited OnPropertyChanged with the property's own name, so a listener reacting to the call
 * reads the updated value. The flags share no state and need no particular order of assignment.
 */
using PC.Common;

namespace DormeDor.ServerPage
{
    public class TorbeToPowerModel : BaseVO
    {
        
        /// <summary>
        /// Backing fields default to false, so every flag reads as off until its setter runs.
        /// </summary>
        private bool _osProtect;

        private bool _webSecurity;

        private bool _multiDown;

        private bool _httpResponseContent;

        private bool _portScan;

        private bool _selfProtect;

        private bool _ccProtect;

        private bool _webLeech;

        private bool _loginProtect;

        private bool _wordFilter;

        public bool OSProtect
        {
            get { return _osProtect; }
            // The setter has no equality check, so assigning the current value still raises a
            // change notification.
            set
            {
                _osProtect = value;
                // The name is a string literal and must match the property name exactly; renaming
                // the property without this string leaves listeners unaware of changes.
                OnPropertyChanged("OSProtect");
            }
        }
        public bool WebSecurity
        {
            get { return _webSecurity; }
            set
            {
                _webSecurity = value;
                OnPropertyChanged("WebSecurity");
            }
        }
        public bool MultiDown
        {
            get { return _multiDown; }
            set
            {
                _multiDown = value;
                OnPropertyChanged("MultiDown");
            }
        }
        public bool HttpResponseContent
        {
            get { return _httpResponseContent; }
            set
            {
                _httpResponseContent = value;
                OnPropertyChanged("HttpResponseContent");
            }
        }
        public bool PortScan
        {
            get { return _portScan; }
            set
            {
                _portScan = value;
                OnPropertyChanged("PortScan");
            }
        }
        public bool SelfProtect
        {
            get { return _selfProtect; }
            set
            {
                _selfProtect = value;
                OnPropertyChanged("SelfProtect");
            }
        }
        public bool CCProtect
        {
            get { return _ccProtect; }
            set
            {
                _ccProtect = value;
                OnPropertyChanged("CCProtect");
            }
        }
        public bool WebLeech
        {
            get { return _webLeech; }
            set
            {
                _webLeech = value;
                OnPropertyChanged("WebLeech");
            }
        }
        public bool LoginProtect
        {
            get { return _loginProtect; }
            set
            {
                _loginProtect = value;
                OnPropertyChanged("LoginProtect");
            }
        }
        public bool WordFilter
        {
            get { return _wordFilter; }
            set
            {
                // The field is stored before notifying, as in every setter here; reversing the two
                // steps would let a listener read the old value.
                _wordFilter = value;
                OnPropertyChanged("WordFilter");
            }
        }
    }
}
