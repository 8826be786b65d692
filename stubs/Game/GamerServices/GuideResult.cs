// Stand-in helper (no XNA counterpart by this name): the IAsyncResult handed back by the Guide
// and storage stand-ins. Their work finishes before the Begin call returns, so it is always
// complete and carries the answer for the matching End call.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    internal sealed class GuideResult : IAsyncResult
    {
        private readonly object state;
        private readonly ManualResetEvent waitHandle = new ManualResetEvent(true);

        public GuideResult(object state, object value)
        {
            this.state = state;
            Value = value;
        }

        /// <summary>
        /// What the operation produced (the chosen button, the device, the container...).
        /// </summary>
        public object Value { get; private set; }

        public object AsyncState
        {
            get { return state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return waitHandle; }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }
    }
}
