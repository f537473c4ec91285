/*
 * Takes an argument array from a COM caller, keeps its first element as the status text, and
 * raises the step event once per step for the count given by the second element. Each event
 * carries the zero-based step index, and COM clients receive it through the dispatch source
 * interface.
 */
using System;

using System.Runtime.InteropServices;



namespace CSClsLib
{
    [ComVisible(true)]
    public class StepEventArgs : EventArgs
    {

        public int count { get; protected set; }

        public StepEventArgs(int count)
        {
            this.count = count;
        }
    }

    [ComVisible(true)]
    [ProgId("CSClsLib.ClsSample")]
    [Guid("366218FB-4869-4DB8-903A-FC6A9F2EEB1E")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComSourceInterfaces(typeof(StepEvent))]
    public class ClsSample
    {
        public event EventStep eventStep = null;

        /// <summary>
        /// STATUS 情報
        /// </summary>
        public string status { get; protected set; }

        public void RunWork([MarshalAs(UnmanagedType.SafeArray,
            SafeArraySubType=VarEnum.VT_VARIANT
            )]object[] arg)
        {
            // The array must hold at least two elements, or indexing throws
            // IndexOutOfRangeException.
            status = Convert.ToString(arg[0]);
            int count = Convert.ToInt32(arg[1]);
            // A count of zero or less raises no events, and a count of 3 raises steps 0, 1 and 2.
            for (int i = 0; i < count; ++i)
            {
                OnEventStep(new StepEventArgs(i));
            }
        }

        protected void OnEventStep(StepEventArgs args)
        {
            // With no subscriber the delegate is null, so the step is skipped.
            if (eventStep != null)
            {
                eventStep(this, args);
            }
        }
    }

    public delegate void EventStep(object sender, StepEventArgs e);

    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("A3467FAD-AB4C-4884-BCE1-7C32F424D412")]
    public interface StepEvent
    {
        void eventStep(object sender, StepEventArgs args);
    }

}
