/*
 * Stand-in helper for the XNA 3.1 Begin/End pairs (Guide, NetworkSession, Gamer.BeginGetProfile):
 * every operation here completes at once, so the result is ready when Begin returns and the
 * callback has already run.
 */
using System;
using System.Threading;

namespace Microsoft.Xna.Framework
{
    internal sealed class CompletedAsyncResult : IAsyncResult
    {
        private static readonly WaitHandle Done = new ManualResetEvent(true);

        /// <summary>
        /// What the matching End method hands back.
        /// </summary>
        public readonly object Result;

        private CompletedAsyncResult(object result, object state)
        {
            this.Result = result;
            this.AsyncState = state;
        }

        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return Done; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }

        /// <summary>
        /// Makes the finished result and invokes the callback (if any) before returning it.
        /// </summary>
        public static IAsyncResult Complete(object result, AsyncCallback callback, object state)
        {
            var asyncResult = new CompletedAsyncResult(result, state);
            if (callback != null)
                callback(asyncResult);
            return asyncResult;
        }

        /// <summary>
        /// The result a Begin call stored, for its End call.
        /// </summary>
        public static object ResultOf(IAsyncResult result)
        {
            return ((CompletedAsyncResult)result).Result;
        }
    }
}
