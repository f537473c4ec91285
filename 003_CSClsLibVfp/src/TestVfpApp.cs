/*
 * Exposes a COM-creatable class whose RunWork copies the caller's variant array into a ThreadInfo
 * and starts RunWorkEx on a new single-threaded-apartment thread, passing that ThreadInfo as its
 * argument. ThreadCompleted, wrapped in the threadCompleted delegate, waits for that same thread
 * to stop, joins it and clears the reference. Both methods share the threadInfo field, so a second
 * RunWork call replaces the record of the first thread.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace CSClsLibVfp
{
    [ComVisible(true)]
    [Guid("B6FCD7CD-CB65-442F-84DC-8C85F8182ED6")]
    [ProgId("CSClsLibVfp.TestVfpApp")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class TestVfpApp
    {
        const int THREAD_SLEEP = 100;
        private ThreadInfo threadInfo;
        EventHandler threadCompleted;

        public void RunWork([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] object[] arg)
        {
            threadInfo = new ThreadInfo(arg);
            threadInfo.thread = new Thread(new ParameterizedThreadStart(RunWorkEx));
            // The apartment must be set before Start, because a started thread's apartment state
            // can no longer be changed.
            threadInfo.thread.SetApartmentState(ApartmentState.STA);
            threadCompleted = new EventHandler(ThreadCompleted);

            threadInfo.thread.Start(threadInfo);
            // RunWork returns only once the worker has started; it may have ended already. Sleep(0)
            // yields the time slice without a fixed delay.
            while (threadInfo.thread != null && threadInfo.thread.ThreadState == ThreadState.Unstarted)
            {
                Thread.Sleep(0);
            }
        }

        void ThreadCompleted(object sender, EventArgs e)
        {
            // Spins until the worker has stopped, so the Join below returns at once.
            while (threadInfo.thread != null && threadInfo.thread.IsAlive)
            {
                Thread.Sleep(0);
            }

            if (threadInfo.thread != null)
            {
                threadInfo.thread.Join();
                threadInfo.thread = null;
            }
        }
    }

    public class ThreadInfo
    {
        private object[] _arg;
        private Thread _thread;
        public object[] arg {
            get
            { 
                return _arg; 
            }
            protected set { _arg = value; }
        }

        public Thread thread {
            get { return _thread; }
            set { _thread = value; }
        }

        public ThreadInfo(object[] arg)
        {
            // A shallow copy, so later changes to the caller's array do not reach the worker; a
            // null argument throws here.
            this.arg = new object[arg.Length];
            arg.CopyTo(this.arg, 0);
        }
    }
}
