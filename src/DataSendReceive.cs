/*
 * Runs one HTTP request at a time over an itlURLConnection and reports the result to a dsrProtocol
 * callback. Each sendRequest overload stores the callback and cancels any running connection. It
 * then builds "address?request", sets a 60-second timeout and connects. It returns 0 once started,
 * or -401 for null arguments or a connection that could not be created. The connection calls the
 * did* methods back: received data is kept in m_pData, success reports the first byte as a signed
 * return code, and failure reports -408 or -401.
 */
using System;
using System.Net;

namespace Implode
{
	public class DataSendReceive : itlURLConnectionDelegate
	{
	    /// <summary>
	    /// The finalizer cancels a pending connection and drops any buffered data.
	    /// </summary>
	    ~DataSendReceive()
	    {
	    	reset();
	    }
		
		public static DataSendReceive createInstance()
		{
			DataSendReceive pDataSendReceive = new DataSendReceive();
			
			if(pDataSendReceive == null)
				return null;
			
			return pDataSendReceive;
		}
		
		public void reset()
		{
			if(m_pConnection!=null){
				m_pConnection.cancel();
				m_pConnection = null;
			}
			m_pData = null;
		}
		
		/// <summary>
		/// The callback is replaced and the previous connection cancelled before the arguments are
		/// checked, so even a rejected call ends the earlier request.
		/// </summary>
		public int sendRequest(String address, dsrProtocol callback)
		{
			m_pCallback = callback;
			if(m_pConnection != null){
				m_pConnection.cancel();
				m_pConnection = null;
			}
			if(address == null)
				return -401;
			
			m_pConnection = itlURLConnection.createInstance(address, this);
			if(m_pConnection == null)
				return -401;
			
			m_pConnection.setTimeoutInterval(60);
			m_pConnection.connect();
			return 0;
		}
			
		public int sendRequest(String address, dsrProtocol callback, uint additionalInfo)
		{
			// m_uiAdditionalInfo is never cleared. Overloads without this argument pass back the
			// last value set.
			m_uiAdditionalInfo = additionalInfo;
			return sendRequest(address, callback);
		}
		
		public int sendRequest(String address, String request, dsrProtocol callback)
		{
			m_pCallback = callback;
			if(m_pConnection != null){
				m_pConnection.cancel();
				m_pConnection = null;
			}
			if(address == null || request == null)
				return -401;
			
			String url = address;
			if(url == null)
				return -401;
			
			url += "?";
			url += request;
			
			m_pConnection = itlURLConnection.createInstance(url, this);
			if(m_pConnection == null)
				return -401;

			m_pConnection.setTimeoutInterval(60);
			m_pConnection.connect();
			return 0;			
		}
			
		public int sendRequest(String address, String request, dsrProtocol callback, uint additionalInfo)
		{
			m_uiAdditionalInfo = additionalInfo;
			return sendRequest(address, request, callback);
		}
		
		public int sendRequest(String address, String request, String authentication, dsrProtocol callback)
		{
			m_pCallback = callback;
			if(m_pConnection != null){
				m_pConnection.cancel();
				m_pConnection = null;
			}
			if(address == null || request == null || authentication == null)
				return -401;
			
			String url = address;
			if(url == null)
				return -401;
			
			url += "?";
			url += request;
			
			// Here the credentials go to createInstance, while the authenticated POST overload
			// sets them with setAuthentication.
			m_pConnection = itlURLConnection.createInstance(url, authentication, this);
			if(m_pConnection == null)
				return -401;

			m_pConnection.setTimeoutInterval(60);
			m_pConnection.connect();
			return 0;	
		}
			
		public int sendRequest(String address, String request, String authentication, dsrProtocol callback, uint additionalInfo)
		{
			m_uiAdditionalInfo = additionalInfo;
			return sendRequest(address, request, authentication, callback);
		}
		
		public int sendRequestWithPost(String address, String request, byte[] pPost, dsrProtocol callback)
		{
			m_pCallback = callback;
			if(m_pConnection != null){
				m_pConnection.cancel();
				m_pConnection = null;
			}	
			if(address == null || request == null || pPost == null)
				return -401;
			
			String url = address;
			if(url == null)
				return -401;
			
			url += "?";
			url += request;
			
			m_pConnection = itlURLConnection.createInstance(url, this);
			if(m_pConnection == null)
				return -401;

			// The method, content length (body length as a decimal string) and body are all set
			// before connect.
			m_pConnection.setHTTPMethod("POST");
			m_pConnection.setContentLength("" + pPost.Length);
			m_pConnection.setHTTPBody(pPost);			
			m_pConnection.setTimeoutInterval(60);
			m_pConnection.connect();
			
			return 0;	
		}
		
		public int sendRequestWithPost(String address, String request, byte[] pPost, dsrProtocol callback, uint additionalInfo)
		{
			m_uiAdditionalInfo = additionalInfo;
			return sendRequestWithPost(address, request, pPost, callback);
		}
		
		public int sendRequestWithPost(String address, String request, byte[] pPost, String authentication, dsrProtocol callback, uint additionalInfo)
		{
			m_uiAdditionalInfo = additionalInfo;
			return sendRequestWithPost(address, request, pPost, authentication, callback);
		}
		
		public int sendRequestWithPost(String address, String request, byte[] pPost, String authentication, dsrProtocol callback)
		{
			m_pCallback = callback;
			if(m_pConnection != null){
				m_pConnection.cancel();
				m_pConnection = null;
			}	
			if(address == null || request == null || pPost == null)
				return -401;
			
			String url = address;
			if(url == null)
				return -401;
			
			url += "?";
			url += request;
			
			m_pConnection = itlURLConnection.createInstance(url, this);
			if(m_pConnection == null)
				return -401;

			m_pConnection.setHTTPMethod("POST");
			// Same as the POST overload without credentials, plus setAuthentication before the
			// body is set.
			m_pConnection.setAuthentication(authentication);
			m_pConnection.setContentLength("" + pPost.Length);
			m_pConnection.setHTTPBody(pPost);			
			m_pConnection.setTimeoutInterval(60);
			m_pConnection.connect();
			
			return 0;
		}	
		
		public byte[] getBuffer()
		{
			return m_pData;
		}
		
		public uint getBufferSize()
		{
			if(m_pData == null)
				return 0;
			return (uint) m_pData.Length;
		}
		
		public int getReturnCodeFromBuffer()
		{
			return getReturnCodeFromBuffer(m_pData);
		}
		
		/// <summary>
		/// The return code is the first byte read as signed: 0x7F gives 127 and 0xFF gives -1. A
		/// null or empty buffer gives -402.
		/// </summary>
		public static int getReturnCodeFromBuffer(byte[] data)
		{
			if(data == null || data.Length == 0)
				return -402;
			return (int)(sbyte)data[0];
		}
		
		public static String urlEncodeValue(String str)
		{
			return Uri.EscapeDataString(str);
		}
		
		public static bool checkReachability()
		{
			return itlURLConnection.checkReachability();
		}
		
		public void didReceiveResponse(itlURLConnection connection, WebResponse response, long contentLength)
		{
			// A new response clears any data kept from an earlier one.
			m_pData = null;
		}
		
		public void didReceiveData(itlURLConnection connection, byte[] data)
		{
			// Each delivery replaces m_pData, so the buffer holds only the most recent chunk
			// passed in.
			m_pData = data;
		}

		public void didFailWithError(itlURLConnection connection, String error)
		{
			// The failed connection is cancelled and all state cleared. The callback then gets
			// -408 when the reachability check fails, otherwise -401, with no data.
			connection.cancel();
			m_pConnection = null;
			m_pData = null;
			
			if(!checkReachability())
				m_pCallback.requestComplete(-408, null, m_uiAdditionalInfo);
			else
				m_pCallback.requestComplete(-401, null, m_uiAdditionalInfo);
		}
		
		public void connectionDidFinishLoading(itlURLConnection connection)
		{
			// The connection is cleared before the callback, so a request started from inside the
			// callback does not cancel this finished one.
			m_pConnection = null;
			m_pCallback.requestComplete(this.getReturnCodeFromBuffer(), m_pData, m_uiAdditionalInfo);
		}
		
		itlURLConnection m_pConnection;
		byte[] m_pData;
		dsrProtocol m_pCallback;
		uint m_uiAdditionalInfo;
	}
};
