/*
 * Template for one step over a PowerStructure: process marks State InProcess, runs PreProcess,
 * DoProcess and PostProcess in that order, then marks Finished and raises OnFinished, with Time
 * stamped at start and end.
 */
using PDNAnalyzer.Common;
using PDNAnalyzer.Data;
using System;

namespace PDNAnalyzer.Workfront {
  abstract class PowerStructureProcessor {

    protected PowerStructure _powerStructure;

    public void process() {
      State = ProcessState.InProcess;
      Time = DateTime.Now;

      // If a stage throws, State stays InProcess and OnFinished is not raised.
      PreProcess();
      DoProcess();
      PostProcess();

      State = ProcessState.Finished;
      Time = DateTime.Now;

      if ( OnFinished != null ) {
        OnFinished( this, EventArgs.Empty );
      }
    }

    public enum ProcessState {
      Initing,
      InProcess,
      Finished,
      Stoped
    }

    public ProcessState State { get; protected set; }
    public DateTime Time { get; private set; }

    #region Event
    public event EventHandler OnFinished;
    #endregion

    #region Exec Method
    protected virtual void PreProcess() { }
    abstract protected void DoProcess();
    protected virtual void PostProcess() { }
    #endregion
  }
}
