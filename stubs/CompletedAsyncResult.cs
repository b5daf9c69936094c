// Part of the stand-ins (see the README): an IAsyncResult that is complete when it is made, for the
// Begin/End calls of the sign-in and storage stand-ins, which finish at once.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    internal class CompletedAsyncResult : IAsyncResult
    {
        private ManualResetEvent _waitHandle = new ManualResetEvent(true);

        public CompletedAsyncResult(object asyncState, object result)
        {
            AsyncState = asyncState;
            Result = result;
        }

        public object Result { get; private set; }
        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return _waitHandle; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        /// <summary>
        /// Makes the completed result and runs the callback with it at once.
        /// </summary>
        public static IAsyncResult Complete(AsyncCallback callback, object state, object result)
        {
            CompletedAsyncResult asyncResult = new CompletedAsyncResult(state, result);
            if (callback != null)
            {
                callback(asyncResult);
            }
            return asyncResult;
        }
    }
}
