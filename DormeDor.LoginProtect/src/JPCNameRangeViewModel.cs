/*
 * Backs a dialog for entering one computer name. Save is allowed only once PCName holds
 * non-whitespace text, and it closes with DialogResult true, while closing sets it false.
 */
using PC.Common;

namespace DormeDor.LoginProtect
{
    public class JPCNameRangeViewModel : DialogViewModel
    {
        public string PCName
        {
            get { return pcName; }
            set
            {
                // Change notification is raised only when the value differs, so setting the same
                // name again does not notify listeners.
                if (pcName != value)
                {
                    pcName = value;
                    RaisePropertyChanged("PCName");
                }
            }
        }
        private string pcName = string.Empty;

        public JPCNameRangeViewModel()
        {
            DlgTitle = "设置计算机名";
        }

        protected override void AddToCacheList()
        {

        }

        protected override bool canExecute_Save(object param)
        {
            return !string.IsNullOrWhiteSpace(PCName);
        }

        protected override void execute_Save(object param)
        {
            DialogResult = true;
        }

        protected override void execute_Closed(object param)
        {
            DialogResult = false;
        }

    }
}
