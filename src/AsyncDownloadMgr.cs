/*
 * Runs downloads through two dictionaries keyed by a rising ID: an active set capped at
 * m_uiMaxActive and a waiting set capped at m_uiMaxWaiting. The download overloads build a GET
 * request with a 60 second timeout and hand it to downloadWithDownload. That method assigns the
 * next ID and then starts the download, queues it, or reports the limit through bIsMaxDownload.
 * When an active download ends, notifyComplete must be called; it removes the entry, then moves
 * one waiting download into the active set and starts it. retryDownload and cancelDownload act on
 * active entries and call notifyComplete when the download stops.
 */
using ADM_Dictionary = System.Collections.Generic.Dictionary<uint, Implode.AsyncDownload>;

namespace Implode
{
	public class AsyncDownloadMgr
	{
		private uint m_uiMaxActive = 10;
		private uint m_uiMaxWaiting = 320;
		/// <summary>
		/// Incremented before use, so the first ID is 1, and 0 can serve as the failure return.
		/// </summary>
		private uint m_uiCurrentID;
		private ADM_Dictionary m_pActiveDownloads = null;
		private ADM_Dictionary m_pQueuedDownloads = null;
		/// <summary>
		/// Compared with each download's m_ui8NumDownloadAttempts in retryDownload.
		/// </summary>
		private byte m_ui8MaxNumDownloadAttempts = 2;

		~AsyncDownloadMgr()
		{
            if (m_pActiveDownloads != null)
            {
                m_pActiveDownloads.Clear();
                m_pActiveDownloads = null;
            }

            if (m_pQueuedDownloads != null)
            {
                m_pQueuedDownloads.Clear();
                m_pQueuedDownloads = null;
            }
		}

		public static AsyncDownloadMgr createInstance()
		{
			AsyncDownloadMgr pDownloadMgr = new AsyncDownloadMgr();
			if(pDownloadMgr == null) return null;
			return pDownloadMgr;
		}

		public static AsyncDownloadMgr createInstance(uint maxActiveDownloads, uint maxQueuedDownloads)
		{
			AsyncDownloadMgr pDownloadMgr = new AsyncDownloadMgr();
			if (pDownloadMgr == null) return null;

			pDownloadMgr.m_uiMaxActive = maxActiveDownloads;
			pDownloadMgr.m_uiMaxWaiting = maxQueuedDownloads;
			return pDownloadMgr;
		}

		public static AsyncDownloadMgr createInstance(uint maxActiveDownloads, uint maxQueuedDownloads, byte maxDownloadAttempts)
		{
			AsyncDownloadMgr pDownloadMgr = new AsyncDownloadMgr();
			if (pDownloadMgr == null) return null;

			pDownloadMgr.m_uiMaxActive = maxActiveDownloads;
			pDownloadMgr.m_uiMaxWaiting = maxQueuedDownloads;
			pDownloadMgr.m_ui8MaxNumDownloadAttempts = maxDownloadAttempts;
			return pDownloadMgr;
		}

		/// <summary>
		/// A null or empty url returns 0 without changing bIsMaxDownload.
		/// </summary>
		public uint download(string url, ref bool bIsMaxDownload, admProtocol callback)
		{
			if (url == null || url.Length == 0)return 0;

			AsyncDownload pDownload = AsyncDownload.createInstance();
			pDownload.m_uiAssociativeID = 0;
			pDownload.m_uiFlags = 0;
            pDownload.m_pRequest = itlURLRequest.createInstance(url);
            pDownload.m_pRequest.setHTTPMethod("GET");
            pDownload.m_pRequest.setTimeoutInterval(60);
			pDownload.m_pCallback = callback;

			return downloadWithDownload(pDownload, ref bIsMaxDownload);
		}

		public uint download(string url, ref bool bIsMaxDownload, uint flags, admProtocol callback)
		{
			if (url == null || url.Length == 0)return 0;

			AsyncDownload pDownload = AsyncDownload.createInstance();
			pDownload.m_uiAssociativeID = 0;
			pDownload.m_uiFlags = flags;
            pDownload.m_pRequest = itlURLRequest.createInstance(url);
            pDownload.m_pRequest.setHTTPMethod("GET");
            pDownload.m_pRequest.setTimeoutInterval(60);
			pDownload.m_pCallback = callback;

			return downloadWithDownload(pDownload, ref bIsMaxDownload);
		}

		public uint download(string url, ref bool bIsMaxDownload, uint flags, uint associativeID, admProtocol callback)
		{
			if (url == null || url.Length == 0)return 0;

			AsyncDownload pDownload = AsyncDownload.createInstance();
			pDownload.m_uiAssociativeID = associativeID;
			pDownload.m_uiFlags = flags;
            pDownload.m_pRequest = itlURLRequest.createInstance(url);
            pDownload.m_pRequest.setHTTPMethod("GET");
            pDownload.m_pRequest.setTimeoutInterval(60);
			pDownload.m_pCallback = callback;

			return downloadWithDownload(pDownload, ref bIsMaxDownload);
		}

		/// <summary>
		/// Returns the new ID, or 0 if the download is null, fails to start, or both sets are full;
		/// bIsMaxDownload is true only in the last case.
		/// </summary>
		public uint downloadWithDownload(AsyncDownload download, ref bool bIsMaxDownload)
		{
			bIsMaxDownload = false;
		    if (download == null) return 0;
		    

			// The dictionaries are created on the first call here; notifyComplete, retryDownload
			// and cancelDownload use them without a null check.
			if (m_pActiveDownloads == null) m_pActiveDownloads = new ADM_Dictionary();
			if (m_pQueuedDownloads == null) m_pQueuedDownloads = new ADM_Dictionary();

			// The ID is used up even when the download is rejected, so IDs can skip numbers.
			download.m_uiID = ++m_uiCurrentID;
			if (m_pActiveDownloads.Count < m_uiMaxActive)
			{
				// Added before starting, so that notifyComplete can find and remove it if
				// startDownload returns -401.
				m_pActiveDownloads[download.m_uiID] =  download;
				bIsMaxDownload = false;
				if (-401 == download.startDownload())
				{
					// Freeing the slot at once also promotes a waiting download into it.
					notifyComplete(download.m_uiID);
					download = null;
					return 0;
				}
				download = null;
				return m_uiCurrentID;
			}
			else if (m_pQueuedDownloads.Count < m_uiMaxWaiting)
			{
				// Queued downloads are not started here; they wait until notifyComplete promotes
				// them.
				m_pQueuedDownloads[download.m_uiID] = download;
				bIsMaxDownload = false;
				download = null;
				return m_uiCurrentID;
			}
			download = null;
			bIsMaxDownload = true;
			return 0;
		}

		public void notifyComplete(uint downLoadId)
		{
			uint uiDownLoadId = downLoadId;

			// Removing an ID that is not active changes nothing, but the promotion below still
			// runs.
			m_pActiveDownloads.Remove(uiDownLoadId);

			if (m_pActiveDownloads.Count < m_uiMaxActive)
			{
				System.Collections.Generic.Dictionary<uint, AsyncDownload>.KeyCollection pKeys = m_pQueuedDownloads.Keys;

				if (pKeys.Count != 0)
				{
					AsyncDownload pDownload = null;
                    // Takes whichever key the dictionary enumerates first.
                    if (m_pQueuedDownloads.ContainsKey(System.Linq.Enumerable.ElementAt(pKeys, 0)))
                        pDownload = m_pQueuedDownloads[System.Linq.Enumerable.ElementAt(pKeys, 0)];
                    
					if (pDownload != null)
					{
						uiDownLoadId = pDownload.m_uiID;
						m_pQueuedDownloads.Remove(uiDownLoadId);
						m_pActiveDownloads[uiDownLoadId] = pDownload;
						pDownload = null;
                        if (m_pActiveDownloads.ContainsKey(uiDownLoadId))
                            pDownload = m_pActiveDownloads[uiDownLoadId];
                        
						if (pDownload != null)
						{
							// If a promoted download fails to start, the recursive call removes it
							// and promotes the next waiting one, so a run of failures is handled
							// one recursion level at a time.
							if (-401 == pDownload.startDownload())
							{
								notifyComplete(pDownload.m_uiID);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns -406 once the attempt count has reached the maximum, 0 when a start succeeds,
		/// and -401 if the ID is not active or every start fails; in the last case notifyComplete
		/// removes the entry. With the default maximum of 2 and one attempt already made, the loop
		/// calls startDownload at most twice more (counts 2 and 3).
		/// </summary>
		public int retryDownload(uint downLoadId)
		{
			AsyncDownload pDownload = null;
            if (m_pActiveDownloads.ContainsKey(downLoadId))
                pDownload = m_pActiveDownloads[downLoadId];
            
			if (pDownload != null)
			{
				if (pDownload.m_ui8NumDownloadAttempts >= m_ui8MaxNumDownloadAttempts)
					return -406;

				while (pDownload.m_ui8NumDownloadAttempts <= m_ui8MaxNumDownloadAttempts)
				{
					if (-401 != pDownload.startDownload())
						return 0;
				}
				notifyComplete(pDownload.m_uiID);
			}
			return -401;
		}

		/// <summary>
		/// For an active download the connection is cancelled before notifyComplete frees the slot.
		/// A waiting download is only removed from the queue, and an unknown ID does nothing.
		/// </summary>
		public void cancelDownload(uint downLoadId)
		{
            if (m_pActiveDownloads.ContainsKey(downLoadId))
            {
                AsyncDownload pDownload = m_pActiveDownloads[downLoadId];
                if (pDownload != null && pDownload.m_pConnection != null)
                {
                    pDownload.m_pConnection.cancel();
                    pDownload.m_pConnection = null;
                }
                notifyComplete(downLoadId);
            }
			else
				m_pQueuedDownloads.Remove(downLoadId);
		}

		/// <summary>
		/// Cancels the active connections and then empties both sets, without promoting any waiting
		/// download.
		/// </summary>
		public void cancelAllDownloads()
		{
			if (m_pActiveDownloads != null)
			{
				System.Collections.Generic.Dictionary<uint, AsyncDownload>.KeyCollection pActiveKeys = m_pActiveDownloads.Keys;

                for (int i = 0; i < pActiveKeys.Count; i++)
				{
					AsyncDownload pDownload = null;
                    if (m_pActiveDownloads.ContainsKey(System.Linq.Enumerable.ElementAt(pActiveKeys, i)))
                        pDownload = m_pActiveDownloads[System.Linq.Enumerable.ElementAt(pActiveKeys, i)];
                    
					if (pDownload != null && pDownload.m_pConnection != null)
					{
                        pDownload.m_pConnection.cancel();
						pDownload.m_pConnection = null;
					}
				}
				m_pActiveDownloads.Clear();
			}

			if (m_pQueuedDownloads != null)
			{
				System.Collections.Generic.Dictionary<uint, AsyncDownload>.KeyCollection pQueuedKeys = m_pQueuedDownloads.Keys;

                for (int i = 0; i < pQueuedKeys.Count; i++)
				{
					AsyncDownload pDownload = null;
                    if(m_pQueuedDownloads.ContainsKey(System.Linq.Enumerable.ElementAt(pQueuedKeys, i)))
					    pDownload = m_pQueuedDownloads[System.Linq.Enumerable.ElementAt(pQueuedKeys, i)];
                    
					if (pDownload != null && pDownload.m_pConnection != null)
					{
                        pDownload.m_pConnection.cancel();
						pDownload.m_pConnection = null;
					}
				}
				m_pQueuedDownloads.Clear();
			}
		}
	}
}
