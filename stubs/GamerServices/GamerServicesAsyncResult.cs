// Stand-in for XNA's Gamer Services (Xbox LIVE): the IAsyncResult handed out by the Begin/End calls.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Carries the caller's state and, once complete, the answer that the matching End call
    /// returns. End waits for completion when the work runs on another thread.
    /// </summary>
    internal class GamerServicesAsyncResult : IAsyncResult
    {
        private object m_pAsyncState;
        private object m_pResult;
        private volatile bool m_bCompleted;
        private bool m_bCompletedSynchronously;
        private ManualResetEvent m_pWaitHandle = new ManualResetEvent(false);

        internal GamerServicesAsyncResult(object pAsyncState)
        {
            m_pAsyncState = pAsyncState;
        }

        public object AsyncState
        {
            get { return m_pAsyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return m_pWaitHandle; }
        }

        public bool CompletedSynchronously
        {
            get { return m_bCompletedSynchronously; }
        }

        public bool IsCompleted
        {
            get { return m_bCompleted; }
        }

        /// <summary>
        /// Stores the answer, marks the call complete and then runs the callback, so the callback
        /// sees IsCompleted true and can call End at once.
        /// </summary>
        internal void complete(object pResult, bool bSynchronously, AsyncCallback pCallback)
        {
            m_pResult = pResult;
            m_bCompletedSynchronously = bSynchronously;
            m_bCompleted = true;
            m_pWaitHandle.Set();

            if (pCallback != null)
            {
                pCallback(this);
            }
        }

        /// <summary>
        /// Blocks until the call is complete, then returns its answer.
        /// </summary>
        internal object end()
        {
            if (!m_bCompleted)
            {
                m_pWaitHandle.WaitOne();
            }
            return m_pResult;
        }
    }
}
