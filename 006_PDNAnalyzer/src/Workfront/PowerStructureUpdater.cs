/*
 * Updates a PowerStructure by running each model's Execute with the structure as one task in a
 * TaskScheduler, in the order the structure yields the models, and logs progress to debug output.
 * CalcTotalCurrentIn sums the maximum load current drawn below a component pair.
 */
using PDNAnalyzer.Common;
using PDNAnalyzer.Data;
using PDNAnalyzer.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PDNAnalyzer.Workfront {
  class PowerStructureUpdater : PowerStructureProcessor{
    public PowerStructureUpdater(PowerStructure powerStructure) { this._powerStructure = powerStructure; }

    #region Util Method

    protected override void DoProcess() {
      TaskScheduler ts = new TaskScheduler();
      ts.OnTaskExecuted += ts_OnTaskExecuted;

      IEnumerable<CompPinModel> models = _powerStructure.GetModelEnumerator();
      foreach ( var model in models ) {
        // Each foreach pass has its own model variable, so every task runs a different model.
        ts.AddTask( () => {
          model.Execute( _powerStructure );
        } );
      }

      ts.Execute();
      
    }

    void ts_OnTaskExecuted(object sender, double processPercent) {
      Debug.WriteLine( "{0}...{1}% finished", State.ToString(), processPercent*100.0 );
    }

    /// <summary>
    /// Walks breadth-first from the pair's reference component through outgoing pairs other than
    /// compPair, skipping visited and excluded components. It then adds the MaxDCCurrent of each
    /// incoming pair of every reached component whose power component is not excluded; a null set
    /// excludes nothing.
    /// </summary>
    protected double CalcTotalCurrentIn(CompPinModel compPair, HashSet<ComponentObject> excludedComp) {
      Queue<ComponentObject> bfsQueue = new Queue<ComponentObject>();
      HashSet<ComponentObject> refSet = new HashSet<ComponentObject>();
      double totalCurrent = 0;

      bfsQueue.Enqueue( compPair.RefComponent );
      while ( bfsQueue.Count > 0 ) {
        ComponentObject comp = bfsQueue.Dequeue();
        if ( !refSet.Contains( comp ) && (excludedComp == null || !excludedComp.Contains( comp )) ) {
          refSet.Add( comp );
          List<CompPinModel> outList = _powerStructure.GetOutComponentPair( comp );
          foreach ( var subComp in outList ) {
            if ( subComp != compPair ) {
              bfsQueue.Enqueue( subComp.RefComponent );
            }
          }
        }
      }

      foreach ( var comp in refSet ) {
        List<CompPinModel> compList = _powerStructure.GetInComponentPair( comp );
        foreach ( var cp in compList ) {
          if(excludedComp == null || !excludedComp.Contains(cp.PwrComponent))
            totalCurrent += cp.LoadSettings.MaxDCCurrent;
        }
      }

      return totalCurrent;
    }
    #endregion
  }
}
