/*
 * Base for view objects that tell bindings about property changes; subclasses call
 * OnPropertyChanged with the name of the property that changed.
 */
using System.ComponentModel;

namespace PC.Common
{
    public class BaseVO : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged = null;

        #region INotifyPropertyChanged 成员

        public void OnPropertyChanged(string propertyName)
        {
            // The event is null when nothing has subscribed, and invoking it then would throw.
            if (this.PropertyChanged != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);

                this.PropertyChanged(this, e);
            }
        }

        #endregion
    }
}
