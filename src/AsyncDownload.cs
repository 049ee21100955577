/*
 * Holds one HTTP download: its request, connection, received bytes and caller identifiers. It also
 * serves as the connection's delegate and reports one result code to m_pCallback. A manager fills
 * the public fields and calls startDownload, which counts the attempt and opens a new connection.
 * The connection then calls didReceiveResponse and didReceiveData, and finally either
 * didFailWithError or connectionDidFinishLoading. Both final callbacks cancel and drop the
 * connection before passing the code, the data and the three identifiers to downloadComplete.
 */
namespace Implode
{
	public class AsyncDownload : itlURLConnectionDelegate
	{
        public itlURLConnection					m_pConnection;
		public byte[]							m_pData;
		public admProtocol						m_pCallback;
		public uint								m_uiID;
		public uint 							m_uiAssociativeID;
		public uint 							m_uiFlags;
		/// <summary>
		/// Raised by every startDownload call; the manager compares it with its own maximum to
		/// limit retries.
		/// </summary>
		public byte 							m_ui8NumDownloadAttempts;
        public itlURLRequest m_pRequest;
		/// <summary>
		/// -1 stands for an unknown length; connectionDidFinishLoading compares the received byte
		/// count with this value.
		/// </summary>
		public long 							m_lExpectedContentLength = -1;

		~AsyncDownload()
		{
			if (m_pConnection != null)
			{
                m_pConnection.cancel();
				m_pConnection = null;
			}
            m_pRequest = null;
			m_pData = null;
			m_pCallback = null;
		}

		public static AsyncDownload createInstance()
		{
			AsyncDownload pDownload = new AsyncDownload();
			if(pDownload == null) return null;

			return pDownload;
		}

		public static AsyncDownload createInstance(uint ID)
		{
			AsyncDownload pDownload = new AsyncDownload();
			if(pDownload == null) return null;

			pDownload.m_uiID = ID;

			return pDownload;
		}

		public static AsyncDownload createInstance(uint ID, uint associativeID)
		{
			AsyncDownload pDownload = new AsyncDownload();
			if(pDownload == null) return null;

			pDownload.m_uiID = ID;
		    pDownload.m_uiAssociativeID = associativeID;
			return pDownload;
		}

		public static AsyncDownload createInstance(uint ID, uint associativeID, uint flags)
		{
			AsyncDownload pDownload = new AsyncDownload();
			if(pDownload == null) return null;

			pDownload.m_uiID = ID;
			pDownload.m_uiAssociativeID = associativeID;
			pDownload.m_uiFlags = flags;

			return pDownload;
		}

		public int startDownload()
		{
            // Counted before any check, so a call that returns -401 still uses up an attempt.
            m_ui8NumDownloadAttempts++;
            // Any earlier connection is cancelled first, so only one connection at a time reports
            // back to this object.
            if (m_pConnection != null)
            {
                m_pConnection.cancel();
                m_pConnection = null;
            }

            if (m_pRequest == null)
                return -401;


            // Returning 0 below means only that connect was called; the outcome arrives later
            // through the delegate callbacks.
            m_pConnection = itlURLConnection.createInstance(m_pRequest, itlURLConnection.eURLConnectionType.URL_CONNECTION_DOWNLOAD, this);
			if(m_pConnection == null)
				return -401;
			m_pConnection.connect();
			return 0;
		}

        public void didReceiveResponse(itlURLConnection connection, System.Net.WebResponse response, long contentLength)
        {
            m_lExpectedContentLength = contentLength;
        }

		public void didReceiveData(itlURLConnection connection, byte[] data)
		{
			// Replaces rather than appends, so m_pData holds only the latest buffer passed in.
			m_pData = data;
		}

		public void didFailWithError(itlURLConnection connection, string error)
		{
            connection.cancel();
			m_pConnection = null;
			if (m_pCallback != null)
			{
				// With no reachability the code is -408, otherwise -401; the data argument is null
				// in both cases.
				if (!DataSendReceive.checkReachability())
				{
					m_pCallback.downloadComplete(-408, null, m_uiID, m_uiAssociativeID, m_uiFlags);
				}
				else
				{
					m_pCallback.downloadComplete(-401, null, m_uiID, m_uiAssociativeID, m_uiFlags);
				}
			}
		}

		public void connectionDidFinishLoading(itlURLConnection connection)
		{
			connection.cancel();
			m_pConnection = null;
	       	if (m_pCallback != null)
			{
				int iResult = 0;
				// Null or empty data gives -402. Otherwise a count that differs from the expected
				// length gives -409 if no length was reported (-1) or -410 if one was, and a
				// matching count gives 0. For example, 500 bytes against an expected 512 gives
				// -410, and the 500 bytes are still passed on.
				if (m_pData == null || m_pData.Length == 0)
				{
					iResult = -402;
				}
				else if (m_pData.Length != m_lExpectedContentLength)
				{
					// Valid download, recorded length doesn't match
					if (m_lExpectedContentLength == -1)
					{
						// content length unknown, return error type
						iResult = -409;
					}
					else
					{
						iResult = -410;
					}

					// Set expected length back to unknown and its up to the game system to decide if actual length is enough
					m_lExpectedContentLength = -1;
				}
				m_pCallback.downloadComplete(iResult, m_pData, m_uiID, m_uiAssociativeID, m_uiFlags);
			}
		}
	}
}
