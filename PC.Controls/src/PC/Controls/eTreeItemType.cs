/*
 * Tree node kinds: Disk, Folder and File take 0–2, root kinds count down from 999, and Root is an
 * alias for PhyRoot.
 */
namespace PC.Controls
{
    public enum eTreeItemType
    {
        Disk,
        Folder,
        File,
        PhyRoot = 999,
        WebRoot = 998,
        WebSitePath = 997,
        Root = PhyRoot
    }
}
