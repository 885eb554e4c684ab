/*
 * Enumerates four wizard page routes, with explicit values 0 through 3.
 */
namespace Valnenix.PowerControls.Controls.DataWizard
{
    public enum WizardPath
    {
        SourceOnly = 0,
        TargetOnly = 1,
        AllPages = 2,
        SourceOnlyAutoClose = 3
    }
}
