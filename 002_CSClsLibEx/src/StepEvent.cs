/*
 * Defines the step notification: StepEventArgs carries the step number and whether the run has
 * ended, EventStep is the .NET delegate for it, and StepEvent is the COM source interface through
 * which clients receive it.
 */
using System;
using System.Runtime.InteropServices;


namespace CSClsLibEx
{
    [ComVisible(true)]
    public class StepEventArgs : EventArgs
    {
        private int _count;

        public int count
        {
            get
            {
                return _count;
            }

            protected set
            {
                _count = value;
            }
        }

        private bool _completed;

        public bool completed
        {
            get
            {
                return _completed;
            }

            protected set
            {
                _completed = value;
            }
        }

        /// <summary>
        /// count is the zero-based step; completed is false for each step and true once, after the
        /// worker stops.
        /// </summary>
        public StepEventArgs(int count, bool completed)
        {
            this.count = count;
            this.completed = completed;
        }
    }

    public delegate void EventStep(Object sender, StepEventArgs e);

    /// <summary>
    /// IDispatch source interface that COM clients implement to receive eventStep; the method
    /// name must match the event name in ClsSampleEx.
    /// </summary>
    [ComVisible(true), Guid("C76AE6CD-2F96-4DB7-BB0C-A37392AC8176"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface StepEvent
    {
        void eventStep(Object sender, StepEventArgs args);
    }
}
