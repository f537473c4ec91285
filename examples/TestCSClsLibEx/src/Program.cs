using System;
using CSClsLibEx;

namespace TestCSClsLibEx {
    /// <summary>
    /// Does the COM client's part: creates ClsSampleEx as its ProgId would, listens to eventStep
    /// and calls RunWork, which returns once the progress dialog has closed.
    /// </summary>
    class Program {
        [STAThread]
        static void Main(string[] args) {
            try {
                ClsSampleEx clsSampleEx = new ClsSampleEx();
                clsSampleEx.eventStep += new EventStep(clsSampleEx_eventStep);
                object[] methodArgs = { "Hello", 20 };
                clsSampleEx.RunWork(methodArgs);
                Console.WriteLine("Ok! Test was successfully completed!");
            }
            catch (Exception x) {
                Console.WriteLine("*** Error: " + x.ToString());
            }
        }

        private static void clsSampleEx_eventStep(object sender, StepEventArgs args) {
            ClsSampleEx clsSampleEx = sender as ClsSampleEx;
            Console.WriteLine("--- clsSampleEx_eventStep: status = " + (clsSampleEx != null ? clsSampleEx.status : string.Empty) + ", count = " + args.count + ", completed = " + args.completed);
        }
    }
}
