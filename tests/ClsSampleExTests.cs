/*
 * Drives ClsSampleEx.RunWork through its eventStep callbacks, recording each step as "status count
 * completed" and, when asked, pressing the progress dialog's cancel button from inside a step. Run
 * blocks until the completed step arrives and then joins the thread that raised it, so each test
 * reads a final event list. The tests cover a full run, an early cancel and two argument sets that
 * end at step zero.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CSClsLibEx;
using Xunit;

namespace CSClsLib.Tests
{
    /// <summary>
    /// Each run shows ProgressDlg; the tests stay in this one class so that no two dialogs run at
    /// once.
    /// </summary>
    public class ClsSampleExTests
    {
        /// <summary>
        /// Written from the event thread under a lock; the tests read it without one, only after
        /// Run has joined that thread.
        /// </summary>
        private readonly List<string> events = new List<string>();
        private readonly ManualResetEvent completed = new ManualResetEvent(false);
        private readonly List<object> unhandled = new List<object>();
        /// <summary>
        /// Captured in the completed callback, so Run joins the thread that actually raised the
        /// events.
        /// </summary>
        private Thread worker;

        private ClsSampleEx Run(object[] arg, int cancelAtCount)
        {
            ClsSampleEx clsSampleEx = new ClsSampleEx();
            clsSampleEx.eventStep += (sender, e) =>
            {
                lock (events)
                {
                    events.Add(((ClsSampleEx)sender).status + " " + e.count + " " + e.completed);
                }
                // A cancelAtCount of -1 never matches, since the recorded counts start at 0, so
                // those runs go to the end.
                if (e.count == cancelAtCount && !e.completed)
                {
                    Form dlg = Application.OpenForms["ProgressDlg"];
                    // The click is posted to the dialog's own UI thread with BeginInvoke rather
                    // than done on this event thread, and the step does not wait for it.
                    dlg.BeginInvoke(new MethodInvoker(dlg.CancelButton.PerformClick));
                }
                if (e.completed)
                {
                    worker = Thread.CurrentThread;
                    completed.Set();
                }
            };
            // The test host survives an exception that leaves a thread; a COM client's process
            // does not, so any such exception fails the run.
            UnhandledExceptionEventHandler onUnhandled = (sender, e) => unhandled.Add(e.ExceptionObject);
            AppDomain.CurrentDomain.UnhandledException += onUnhandled;
            try
            {
                clsSampleEx.RunWork(arg);
                // The worker closes the dialog before it sends the completed event.
                Assert.True(completed.WaitOne(10000));
                // Join checks that the worker really ends, not only that it signalled.
                Assert.True(worker.Join(10000));
            }
            finally
            {
                AppDomain.CurrentDomain.UnhandledException -= onUnhandled;
            }
            // Checked after the handler is removed, so a failed assertion above still unhooks it.
            Assert.Empty(unhandled);
            return clsSampleEx;
        }

        [Fact]
        public void RunWorkRaisesEachStepThenCompleted()
        {
            ClsSampleEx clsSampleEx = Run(new object[] { "Hi", 3 }, -1);

            // Three steps give four events: counts 0 to 2 not completed, then count 3 completed.
            Assert.Equal(new[] { "Hi 0 False", "Hi 1 False", "Hi 2 False", "Hi 3 True" }, events);
            Assert.False(clsSampleEx.terminated);
        }

        [Fact]
        public void CancelButtonStopsRunEarly()
        {
            ClsSampleEx clsSampleEx = Run(new object[] { "Hi", 50 }, 2);

            Assert.True(clsSampleEx.terminated);
            string last = events[events.Count - 1];
            Assert.EndsWith(" True", last);
            // Cancelling at count 2 of 50 must stop well short of 10 events.
            Assert.True(events.Count < 10, last);
        }

        [Theory]
        [InlineData("", 5)]
        [InlineData("Hi", 0)]
        public void InvalidArgumentEndsWorkerWithCompletedAtStepZero(string status, int count)
        {
            Run(new object[] { status, count }, -1);

            // Empty status or a zero count yields one event, at count 0, already completed.
            Assert.Equal(new[] { status + " 0 True" }, events);
        }
    }
}
