/*
 * Carries a worker's arguments and its Thread object between ClsSampleEx and the worker.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CSClsLibEx
{
    public class ThreadInfo
    {
        private Object[] _arg = null;
        public Object[] arg
        {
            get
            {
                return _arg;
            }

            protected set
            {
                _arg = value;
            }
        }

        private Thread _thread = null;
        /// <summary>
        /// Set by ClsSampleEx and cleared by ThreadCompleted once the thread is joined.
        /// </summary>
        public Thread thread
        {
            get
            {
                return _thread;
            }

            set
            {
                _thread = value;
            }
            
        }

        /// <summary>
        /// Copies arg into a new array, so later changes to the caller's array do not reach the
        /// worker; a null arg throws here.
        /// </summary>
        public ThreadInfo(Object[] arg)
        {
            this.arg = new Object[arg.Length];
            arg.CopyTo(this.arg, 0);
        }
    }
}
