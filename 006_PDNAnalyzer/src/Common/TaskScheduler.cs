/*
 * Runs queued actions one at a time on the calling thread, oldest first, telling OnTaskExecuted
 * the fraction finished before each action and 1 after the last; tasks must be added before
 * Execute.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PDNAnalyzer.Common {
  public class TaskScheduler {
    public delegate void TaskExecuted(object sender, double processPercent);

    public event TaskExecuted OnTaskExecuted;

    public void Execute() {
      while ( this._finishedCount < this.TotalCount ) {
        if ( this.OnTaskExecuted != null ) {
          // The fraction counts only finished tasks, so with 4 tasks the reports are 0, 0.25, 0.5,
          // 0.75 and then 1.
          this.OnTaskExecuted( this, (double)_finishedCount / TotalCount );
        }
        Action act = _tasks.Dequeue();

        act();

        ++_finishedCount;
      }

      if ( this.OnTaskExecuted != null ) {
        this.OnTaskExecuted( this, 1 );
      }
    }

    public int TotalCount { get; private set; }

    public void AddTask(Action act) {
      if ( act != null ) {
        _tasks.Enqueue( act );
        ++TotalCount;
      }
    }

    public void AddTask(Action act, int count) {
      if ( act != null ) {
        for ( int i = 0; i < count; ++i ) {
          _tasks.Enqueue( act );
        }
        TotalCount += count;
      }
    }

    private int _finishedCount = 0;
    private Queue<Action> _tasks = new Queue<Action>();
  }
}
