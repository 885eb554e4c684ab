/*
 * Declares a readable and writable integer StoreIndex property for implementers.
 */
namespace Valnenix.PowerControls.Controls
{
    public interface IStoreIndex
    {
        int StoreIndex
        {
            get;
            set;
        }
    }
}
