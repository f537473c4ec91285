using System;
using System.Threading;

namespace CSClsLibVfp
{
    public partial class TestVfpApp
    {
        /// <summary>
        /// Worker body: runs arg[1] steps of THREAD_SLEEP ms. Whatever way it ends, it starts
        /// threadCompleted, which joins and clears this thread.
        /// </summary>
        void RunWorkEx(object objThreadInfo)
        {
            try
            {
                int maxCount = Convert.ToInt32(((ThreadInfo)objThreadInfo).arg[1]);
                for (int step = 0; step < maxCount; step++)
                {
                    Thread.Sleep(THREAD_SLEEP);
                }
            }
            catch (Exception)
            {
                // A count that is not valid ends the worker at once; an exception leaving this
                // thread would end the whole process.
            }
            finally
            {
                // Runs on a thread-pool thread, because this thread cannot Join itself.
                threadCompleted.BeginInvoke(this, EventArgs.Empty, null, null);
            }
        }
    }
}
