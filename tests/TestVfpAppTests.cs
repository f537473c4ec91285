/*
 * Checks that TestVfpApp.RunWork returns while its worker thread is still alive. It then polls the
 * private threadInfo every 10 ms, for up to 10 seconds, until the thread field is cleared. After
 * that the worker must be dead and at least 300 ms must have passed.
 */
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using CSClsLibVfp;
using Xunit;

namespace CSClsLib.Tests
{
    public class TestVfpAppTests
    {
        [Fact]
        public void RunWorkReturnsAtOnceThenWorkerEndsAndIsCleared()
        {
            TestVfpApp testVfpApp = new TestVfpApp();
            Stopwatch watch = Stopwatch.StartNew();
            testVfpApp.RunWork(new object[] { "Hello", 3 });

            // threadInfo is private: the COM client cannot see the worker, so the test looks in.
            ThreadInfo threadInfo = (ThreadInfo)typeof(TestVfpApp).GetField("threadInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(testVfpApp);
            // Kept in a local because the field is set to null once the worker finishes.
            Thread worker = threadInfo.thread;
            Assert.True(worker.IsAlive);

            while (threadInfo.thread != null && watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(10);
            }
            Assert.Null(threadInfo.thread);
            Assert.False(worker.IsAlive);
            Assert.True(watch.ElapsedMilliseconds >= 300);
        }
    }
}
