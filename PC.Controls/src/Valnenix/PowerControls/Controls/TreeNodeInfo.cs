/*
 * Tag payload holding the 1-based index a PowerControlsRootNode assigns to a child.
 */
namespace Valnenix.PowerControls.Controls
{
    public struct TreeNodeInfo
    {
        public int StoreIndex;

        public TreeNodeInfo(int storeIndex)
        {
            this.StoreIndex = storeIndex;
        }
    }
}
