using System;
using CSClsLib;

namespace TestCSClsLib {
    class Program {
        static void Main(string[] args) {
            try {
                ClsSample clsSample = new ClsSample();
                // Attached before RunWork so that step events raised during the run reach the
                // handler.
                clsSample.eventStep += new EventStep(clsSample_eventStep);
                object[] methodArgs = { "Hello", 10 };
                clsSample.RunWork(methodArgs);
                Console.WriteLine("Ok! Test was successfully completed!");
            }
            catch (Exception x) {
                // Any exception from setup or RunWork skips the success line and is printed here.
                Console.WriteLine("*** Error: " + x.ToString());
            }

            Console.WriteLine("Press any key to exit...");
            // Keeps the console open whichever way the run ended.
            Console.ReadKey();
        }

        private static void clsSample_eventStep(object sender, StepEventArgs args) {
            // For a sender of another type the cast yields null, and status prints as empty.
            ClsSample clsSample = sender as ClsSample;
            Console.WriteLine("--- clsSample_eventStep: status = " + (clsSample != null ? clsSample.status : string.Empty) + ", count = " + args.count);
        }
    }
}
