/*
 * Declares a contract mapping a power-controls object to an image list index.
 */
using Valnenix.PowerControls.Types;

namespace Valnenix.PowerControls.Controls
{
    public interface IImageListIndexProvider
    {
        int GetListImageIndex(IPowerControlsObject pcObject);
    }
}
