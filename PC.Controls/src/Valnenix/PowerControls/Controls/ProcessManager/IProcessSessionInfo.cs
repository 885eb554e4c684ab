/*
 * Declares the bookkeeping for a process run: initial, successful, duplicate and errored object
 * counts, percent and time-remaining queries, pause and resume, and the choice for overwriting
 * during a copy. Initial counts can only be set through SetInitialCounts, and the start time is
 * read-only to callers.
 */
using Valnenix.PowerControls.Types;
using Valnenix.PowerControls.Types.Enumerations;
using System;
using System.Windows.Forms;

namespace Valnenix.PowerControls.Controls.ProcessManager
{
    public interface IProcessSessionInfo
    {
        void SetInitialCounts(ObjectCounts counts);

        ObjectCounts InitialCounts { get; }
        ObjectCounts SuccessfulCounts { get; }
        ObjectCounts DuplicateCounts { get; }
        ObjectCounts ErroredCounts { get; }

        void ClearResults();
        void ResetCounters();
        int GetPercentProcessed();
        int GetTimeRemaining();

        void Pause();
        void Resume();

        ProcessType ProcessType { get; set; }
        IWin32Window ProgressWindow { get; set; }
        CopyOverwriteState OverwriteState { get; set; }
        int ProgID { get; set; }

        DateTime? ProcessStartTime { get; }
        DateTime? LastUpdate { get; set; }
        int LastPercent { get; set; }
    }
}
