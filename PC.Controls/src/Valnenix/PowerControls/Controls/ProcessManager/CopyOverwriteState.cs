/*
 * Lists ways to settle copy conflicts: prompt, or overwrite, rename or skip every one.
 */
namespace Valnenix.PowerControls.Controls.ProcessManager
{
    public enum CopyOverwriteState
    {
        Prompt,
        OverwriteAll,
        RenameAll,
        SkipAll
    }
}
