/*
 * Declares a factory building an IListProvider from an object or from a store index.
 */
using Valnenix.Controls;
using Valnenix.PowerControls.Types;

namespace Valnenix.PowerControls.Controls
{
    public interface IListProviderFactory
    {
        IListProvider Create(IPowerControlsObject pcObj);
        IListProvider Create(int storeIndex);
    }
}
