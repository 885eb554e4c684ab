/*
 * Constructs the ShowSysDetailUI view by loading its markup-defined components.
 */
using PC.Common;

namespace DormeDor.ServerPage
{
    public partial class ShowSysDetailUI
    {
        public ShowSysDetailUI()
        {
            InitializeComponent();
        }
    }
}
