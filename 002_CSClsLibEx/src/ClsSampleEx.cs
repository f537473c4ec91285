/*
 * Runs a progress job that COM clients can call: RunWork shows a ProgressDlg on the calling
 * thread, starts an STA worker thread in RunWorkEx, and then pumps messages with Application.Run
 * until the dialog closes. The worker raises eventStep once per step, every THREAD_SLEEP
 * milliseconds, and the class's own handler turns each step into a percentage on the dialog's bar.
 * Terminate, called from the dialog's Cancel button or by a client, sets a flag that the worker
 * checks after each sleep. When the worker ends, it closes the dialog, raises a final completed
 * event and hands off to ThreadCompleted on a pool thread, which joins the worker and removes the
 * handler that RunWork added.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;


namespace CSClsLibEx
{
    /// <summary>
    /// Exposed to COM with a dual interface; COM clients receive eventStep through the StepEvent
    /// source interface.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ComSourceInterfaces(typeof(StepEvent)), Guid("89CE323D-979E-4154-A733-07C3105B7CDA"), ProgId("CSClsLibEx.ClsSampleEx")]
    public class ClsSampleEx
    {
        /// <summary>
        /// Used twice: as the delay in milliseconds between steps and as the 100 scale of the
        /// percentage given to the progress bar.
        /// </summary>
        private const int THREAD_SLEEP = 100;

        /// <summary>
        /// Backing delegate for eventStep; OnEventStep reads it on the worker thread.
        /// </summary>
        private EventStep _eventStep;
        private ProgressDlg progressDlg = null;
        private ThreadInfo threadInfo = null;
        private EventHandler threadCompleted;

        private string _status;

        public string status
        {
            get
            {
                return _status;
            }

            protected set
            {
                _status = value;
            }
        }

        private int _maxCount;

        public int maxCount
        {
            get
            {
                return _maxCount;
            }

            protected set
            {
                _maxCount = value;
            }
        }

        private bool _terminated;

        public bool terminated
        {
            get
            {
                return _terminated;
            }

            protected set
            {
                _terminated = value;
            }
        }

        private bool _useAppRun;

        public bool useAppRun
        {
            get
            {
                return _useAppRun;
            }

            protected set
            {
                _useAppRun = value;
            }
        }

        /// <summary>
        /// Add and remove swap the delegate with compare-and-exchange, retrying when another thread
        /// changed _eventStep between the read and the swap, so concurrent subscriptions are not
        /// lost.
        /// </summary>
        public event EventStep eventStep
        {
            add
            {
                EventStep savehandler;
                EventStep tmphandler = this._eventStep;
                do
                {
                    savehandler = tmphandler;
                    EventStep newhandler = (EventStep)Delegate.Combine(savehandler, value);
                    tmphandler = Interlocked.CompareExchange<EventStep>(ref this._eventStep, newhandler, savehandler);
                }
                while (tmphandler != savehandler);
            }
            remove
            {
                EventStep savehandler;
                EventStep tmphandler = this._eventStep;
                do
                {
                    savehandler = tmphandler;
                    EventStep newhandler = (EventStep)Delegate.Remove(savehandler, value);
                    tmphandler = Interlocked.CompareExchange<EventStep>(ref this._eventStep, newhandler, savehandler);
                }
                while (tmphandler != savehandler);
            }
        }

        /// <summary>
        /// アクチャックスの処理を中断する。
        /// </summary>
        public void Terminate()
        {
            // Only raises the flag; the worker sees it after its current sleep, so stopping takes
            // up to THREAD_SLEEP ms, and the worker then closes the dialog itself.
            if(this.terminated == false)
            {
                this.terminated = true;
            }
        }

        public void RunWork([MarshalAs(UnmanagedType.SafeArray , SafeArraySubType = VarEnum.VT_VARIANT ) ] object[] arg)
        {
            // Cleared on each run so that an earlier Cancel does not stop the new worker.
            this.terminated = false;

            // arg must hold at least two items: arg[0] is the status text and arg[1] is the step
            // count; the worker checks both again.
            this.maxCount = Convert.ToInt32(arg[1]);

            // One handler is added per call; ThreadCompleted removes it, so repeated runs do not
            // stack handlers.
            this.eventStep += new EventStep(this.ClsSampleEx_eventStep);

            this.threadInfo = new ThreadInfo(arg);
            this.threadInfo.thread = new Thread(RunWorkEx);
            this.threadCompleted = new EventHandler(this.ThreadCompleted);

            // Must come before Start, because the apartment state cannot be changed once the
            // thread runs.
            this.threadInfo.thread.SetApartmentState(ApartmentState.STA);
            // Created on this thread, so the worker must marshal every update and the close back
            // here.
            this.progressDlg = new ProgressDlg(this);
            this.progressDlg.Show();
            this.useAppRun = true;
            Application.DoEvents();

            this.threadInfo.thread.Start(this.threadInfo);

            // Waits until the thread has started (it may have ended already), so Application.Run
            // does not begin before the worker exists.
            while((this.threadInfo.thread != null) && (this.threadInfo.thread.ThreadState == ThreadState.Unstarted))
            {
                Thread.Sleep(0);
            }

            // Application.Run pumps messages on the calling thread and blocks RunWork until the
            // dialog closes, either when the worker ends or when Cancel is pressed.
            if((this.useAppRun == true) && (this.progressDlg != null))
            {
                Application.Run(this.progressDlg);
            }
        }

        private void ClsSampleEx_eventStep(Object sender, StepEventArgs e)
        {
            // A count of 0 or below has no scale; the worker ends at once without progress.
            if((this.progressDlg != null) && (this.maxCount > 0))
            {
                // Example: maxCount 20 and count 4 give 100*5/20 = 25; integer division rounds
                // down, so with maxCount 200 the first step gives 0.
                this.progressDlg.ResetProgressBar(sender, ClsSampleEx.THREAD_SLEEP * (e.count + 1) / this.maxCount, e.completed);
            }
        }

        protected void OnEventStep(StepEventArgs args)
        {
            // Handlers run on the raising thread, which here is the worker and not the dialog's
            // thread.
            if(this._eventStep != null)
            {
                this._eventStep(this, args);
            }
        }

        private void RunWorkEx(object objThreadInfo)
        {
            int step = 0;
            int maxCount = -1;
            ThreadInfo threadInfo = null;

            try
            {
                // Each check throws into the catch below, so bad input still ends with the dialog
                // closed and a completed event raised.
                if((threadInfo = (objThreadInfo as ThreadInfo)) == null)
                {
                    throw new NullReferenceException("threadInfo");
                }

                if(String.IsNullOrEmpty(this.status = Convert.ToString(threadInfo.arg[0])) == true)
                {
                    throw new ArgumentNullException("threadInfo.arg[0]");
                }

                if((maxCount = Convert.ToInt32(threadInfo.arg[1])) <= 0)
                {
                    throw new ArgumentOutOfRangeException("threadInfo.arg[1] = " + maxCount);
                }

                // Creates a dialog from this thread only if none exists yet.
                if(this.progressDlg == null)
                {
                    this.progressDlg = new ProgressDlg(this);
                    this.progressDlg.Show();
                    Application.DoEvents();
                }

                if(this.progressDlg == null)
                {
                    throw new NullReferenceException("this.progressDlg");
                }

                while(step < maxCount)
                {
                    this.OnEventStep(new StepEventArgs(step, false));
                    Thread.Sleep(THREAD_SLEEP);

                    if((this.terminated == true) || (this.progressDlg == null))
                    {
                        break;
                    }

                    step++;
                }
            }
            catch(Exception e)
            {
                // Swallowed: an exception leaving this thread would end the caller's process.
            }
            finally
            {
                // Progress Dlg Close
                if(this.progressDlg != null)
                {
                    // True when the dialog was made on RunWork's thread; CloseEx posts the close
                    // there, and closing the form that Application.Run is running ends that loop.
                    if(this.progressDlg.InvokeRequired == true)
                    {
                        this.progressDlg.CloseEx(this);
                    }
                    else
                    {
                        this.progressDlg.Close();
                    }
                }
                // Raised after the close with the step reached, so listeners get completed = true
                // even after a cancel or an error.
                this.OnEventStep(new StepEventArgs(step, true));
                
                // Invoked asynchronously on a pool thread: ThreadCompleted waits for this thread
                // to die, so calling it directly here would wait forever.
                this.threadCompleted.BeginInvoke(this, new System.EventArgs(), null, null);
            }
        }

        private void ThreadCompleted(object sender, EventArgs e)
        {
            // Spins until the worker has returned from RunWorkEx; after that, Join only reclaims
            // the thread.
            while(
                    (threadInfo.thread != null) &&
                    (threadInfo.thread.IsAlive == true)
                )
            {
                Thread.Sleep(0);
            }

            if(threadInfo.thread != null)
            {
                threadInfo.thread.Join();
                threadInfo.thread = null;
            }

            // Undoes the subscription made in RunWork, so the next call starts with a single
            // handler.
            this.eventStep -= new EventStep(this.ClsSampleEx_eventStep);
        }
    }
}
