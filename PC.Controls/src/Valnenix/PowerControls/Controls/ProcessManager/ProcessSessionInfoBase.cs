using System;
using System.Windows.Forms;

namespace Valnenix.PowerControls.Controls.ProcessManager
{
	/// <summary>
	///   Encapsulates the results of a copy, update or delete operation.
	/// </summary>
	public abstract class ProcessSessionInfoBase: IProcessSessionInfo
	{
		protected int                    progId   = -1;
		protected DateTime?              processStartTime  = DateTime.Now;
		protected TimeSpan               pausedInterval  = new TimeSpan ( 0 );
		protected DateTime?              lastUpdate  = DateTime.Now;
		protected CopyOverwriteState     overwriteState;
		protected DateTime?              pauseTime;
		protected Types.Enumerations.ProcessType _processType = Types.Enumerations.ProcessType.Other;
		protected abstract double MaxEstimateTime { get; }
		protected          int    lastPercent = 0;

		protected  IWin32Window          _progressWindow;

		protected   Valnenix.PowerControls.Types.ObjectCounts initialCounts;
		protected   Valnenix.PowerControls.Types.ObjectCounts successfulCounts;
		protected   Valnenix.PowerControls.Types.ObjectCounts duplicateCounts;
		protected   Valnenix.PowerControls.Types.ObjectCounts erroredCounts;

		#region Public Methods
		/// <summary>
		///   Set the initial counts at the start of the process
		/// </summary>
		/// <param name="counts"></param>
		public abstract void SetInitialCounts ( Valnenix.PowerControls.Types.ObjectCounts counts );

		/// <summary>
		///   Gets the initial counts 
		/// </summary>
		public abstract Valnenix.PowerControls.Types.ObjectCounts InitialCounts { get; }

		/// <summary>
		///   Gets the counts of successfully processed objects.
		/// </summary>
		public abstract Valnenix.PowerControls.Types.ObjectCounts SuccessfulCounts { get; }

		/// <summary>
		///   Gets the counts of duplicated objects (already existing on target).
		/// </summary>
		public abstract Valnenix.PowerControls.Types.ObjectCounts DuplicateCounts { get; }

		/// <summary>
		///   Gets the counts of objects that failed to process.
		/// </summary>
		public abstract Valnenix.PowerControls.Types.ObjectCounts ErroredCounts { get; }

		/// <summary>
		///   Calculates the number of objects processed so far.
		/// </summary>
		/// <returns></returns>
		protected abstract int CalculateCountsProcessedSoFar();

		/// <summary>
		///   Calculates the percentage complete.
		/// </summary>
		/// <returns>Percentage complete.</returns>
		public int GetPercentProcessed()
		{
			var  totalToProcess = CalculateTotalCountToProcess();

			// The +1 makes the first report non-zero before any object finishes; e.g. 0 done of 40
			// gives 1 * 100 / 40 = 2. Math.Min caps the overshoot when all objects are done, e.g.
			// 40 of 40 gives 41 * 100 / 40 = 102, shown as 100. A total of zero throws
			// DivideByZeroException.
			return Math.Min(100, ( CalculateCountsProcessedSoFar() + 1 ) * 100 / totalToProcess );
		}

		/// <summary>
		///   Clears the cached information.
		/// </summary>
		public virtual void ClearResults()
		  {
			// Only the window reference is dropped here. Counts and timing are kept until
			// ResetCounters is called.
			this._progressWindow = null;
		  }

		/// <summary>
		///   Resets the counters and clears any prior information.
		/// </summary>
		public virtual void ResetCounters()
		{
			this._progressWindow = null;
			// Each new session starts by asking the user about overwrites again rather than
			// keeping the last choice.
			this.overwriteState  = CopyOverwriteState.Prompt;
			this.progId          = -1;
			this.processStartTime = DateTime.Now;
			this.pausedInterval  = new TimeSpan ( 0 );
			this.pauseTime       = null;
			this.lastUpdate      = DateTime.Now;
			this.lastPercent     = 0;

			this._processType     = Valnenix.PowerControls.Types.Enumerations.ProcessType.Other;
		}

		/// <summary>
		///   Pause counters while processing current object.
		/// </summary>
		public virtual void Pause()
		{
			this.pauseTime = DateTime.Now;
		}

		/// <summary>
		///   Resume accumulation of total power control process time.
		/// </summary>
		public virtual void Resume()
		{
			// A Resume without a Pause, or a second Resume, is ignored. Calling Pause twice moves
			// the pause start, so the earlier part of the pause is counted as working time.
			if ( this.pauseTime.HasValue )
			{
				TimeSpan  elapsed = DateTime.Now.Subtract ( this.pauseTime.Value );

				this.pausedInterval = this.pausedInterval.Add ( elapsed );

				this.pauseTime = null;
			}
		}

		#region Time to finish calculations

		/// <summary>
		///   Gets time to finish processing in milliseconds (-1 if not available).
		/// </summary>
		/// <returns>Time to end in milliseconds.</returns>
		public int GetTimeRemaining ()
		{
			int     total       = CalculateTotalCountToProcess();
			int     selected    = CalculateCountsProcessedSoFar();

			TimeSpan  now       = DateTime.Now.Subtract ( this.processStartTime.Value );
			// Paused time is removed so that waits such as overwrite prompts do not inflate the
			// per-object rate.
			TimeSpan  elapsed   = now.Subtract ( this.pausedInterval );

			// An estimate is given only once more than 5% is done, or once MaxEstimateTime seconds
			// of unpaused time have passed with at least one object done. The percent uses integer
			// division, so 3 of 50 gives 6 and passes, while 2 of 50 gives 4 and does not. A total
			// of zero throws here too.
			if ( (( selected * 100 / total ) > 5 ) || 
				 (( elapsed.TotalSeconds > this.MaxEstimateTime ) && ( selected > 0 )) )
			{
				// The average time per object is scaled by the objects left. For example, 20 of
				// 100 done in 40000 ms gives 40000 / 20 * 80 = 160000 ms.
				return ( int ) ( elapsed.TotalMilliseconds / selected * ( total - selected ) );
			}

			return ( -1 );
		}
		#endregion

		protected int CalculateTotalCountToProcess()
		{
			Int32     totalToProcess = 0;

			// The total is the sum of the initial counts over every known object type, so
			// SetInitialCounts must run before any percent or time is calculated.
			foreach ( Types.Enumerations.PowerControlsObjectType type in Types.ObjectCounts.ObjectTypes )
			{
				totalToProcess += this.InitialCounts[type];
			}

			return ( totalToProcess );
		}
		#endregion

		#region Public Properties
		/// <summary>
		///   Gets or sets the type of the process.
		/// </summary>
		/// <value>The type of the process.</value>
		public Valnenix.PowerControls.Types.Enumerations.ProcessType ProcessType
		{
			get { return this._processType; }
			set { this._processType = value; }
		}

		public IWin32Window ProgressWindow
		{
			get { return ( this._progressWindow ); }
			set { this._progressWindow = value; }
		}

		/// <summary>
		///   Gets or sets the state of the overwrite.
		/// </summary>
		/// <value>The state of the overwrite.</value>
		public CopyOverwriteState OverwriteState
		{
			get { return this.overwriteState; }
			set { this.overwriteState = value; }
		}

		/// <summary>
		///   Get/setter for the process tracking ID.
		/// </summary>
		/// <value>The prog ID.</value>
		public Int32 ProgID
		{ 
			get { return this.progId; }
			// The ID can be set only once while it is -1. ResetCounters restores -1 so that a new
			// session can assign its own ID.
			set { if ( this.progId == -1 ) this.progId = value; }
		}

		/// <summary>
		///   Gets the process start time.
		/// </summary>
		/// <value>The process start time.</value>
		public DateTime? ProcessStartTime
		{
			get { return this.processStartTime; }
		}

		/// <summary>
		///   Gets or sets the last update.
		/// </summary>
		/// <value>The last update.</value>
		public DateTime? LastUpdate
		{
			get { return this.lastUpdate; }
			set { this.lastUpdate = value; }
		}

		/// <summary>
		///   Get/setter for the last percent.
		/// </summary>
		/// <value>The last percent.</value>
		public int LastPercent
		{
			get { return this.lastPercent; }
			// Values outside 0 to 100 are ignored and the previous percent is kept.
			set { if ( ( value >= 0 ) && ( value <= 100 ) ) this.lastPercent = value; }
		}
		#endregion
	}
}
