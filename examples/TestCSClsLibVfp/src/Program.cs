using System;
using CSClsLibVfp;

namespace TestCSClsLibVfp {
    /// <summary>
    /// Does the COM client's part: creates TestVfpApp as its ProgId would and calls RunWork.
    /// </summary>
    class Program {
        static void Main(string[] args) {
            try {
                TestVfpApp testVfpApp = new TestVfpApp();
                object[] methodArgs = { "Hello", 10 };
                testVfpApp.RunWork(methodArgs);
                // The worker is a foreground thread, so the process ends only when it has.
                Console.WriteLine("RunWork has returned; the worker is still running.");
            }
            catch (Exception x) {
                Console.WriteLine("*** Error: " + x.ToString());
            }
        }
    }
}
