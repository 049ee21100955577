/*
 * Runs asynchronous HTTP in two modes. BASIC uses HttpWebRequest: a GET goes straight to
 * ResponseCallback, while other methods first write the body in RequestCallback. DOWNLOAD uses
 * WebClient.OpenReadAsync and finishes in webClient_openReadCompleted. Both paths report to
 * itlURLConnectionDelegate: didReceiveResponse, then didReceiveData and connectionDidFinishLoading
 * on success, or didFailWithError. A RequestState carries the connection into the static
 * callbacks, which drop silently once cancel has set its flag. Callers create an instance, apply
 * any setters (a body must be set before connect for non-GET methods), then call connect.
 */
using Microsoft.Xna.Framework;
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;

namespace Implode
{
	public class RequestState
	{
		/// <summary>
		/// Set to null by a callback that finds the connection missing or cancelled.
		/// </summary>
		public itlURLConnection connection;

		public RequestState()
		{
			connection = null;
		}
	}

	public class itlURLConnection
	{
		public enum eURLConnectionType
		{
			URL_CONNECTION_BASIC,
			URL_CONNECTION_DOWNLOAD
		};

		public const long itlURLResponseUnknownLength = -1;

		private itlURLConnection() { }

		WebClient m_pWebClient;
		HttpWebRequest m_pWebRequest;

		itlURLConnectionDelegate m_pDelegate;

		byte[] m_pBodyDataToSend;

		eURLConnectionType m_eConnectionType;

		string m_sURL;

		/// <summary>
		/// Once complete, cancel does nothing; it is set on a finished response, a finished
		/// download or a failed body write.
		/// </summary>
		bool m_bRequestComplete = false;
		bool m_bRequestCancelled = false;
		/// <summary>
		/// Held in milliseconds, as seconds times 1000.
		/// </summary>
		int m_iTimeOut;

		// WebClient completions arrive on pool threads; this lock lets them reach the delegates one at a time.
		static readonly object m_pCompletionLock = new object();

		/// <summary>
		/// m_eConnectionType keeps its default, URL_CONNECTION_BASIC, so connect sends this through
		/// HttpWebRequest.
		/// </summary>
		public static itlURLConnection createInstance(
					string URL,
					itlURLConnectionDelegate pDelegate)
		{
			itlURLConnection pConnection = new itlURLConnection();

			if (pConnection == null)
			{
				return null;
			}

			pConnection.m_pWebRequest = (HttpWebRequest)HttpWebRequest.Create(URL);
			pConnection.m_pWebRequest.AllowReadStreamBuffering = true;
			pConnection.m_pDelegate = pDelegate;
			pConnection.m_sURL = URL;

			return pConnection;
		}

		public static itlURLConnection createInstance(
					string URL,
					string authorization,
					itlURLConnectionDelegate pDelegate)
		{
			itlURLConnection pConnection = new itlURLConnection();

			if (pConnection == null)
			{
				return null;
			}

			pConnection.m_pWebRequest = (HttpWebRequest)HttpWebRequest.Create(URL);
			pConnection.m_pWebRequest.AllowReadStreamBuffering = true;
			// The value is put after "Basic " unchanged, so the caller passes credentials that are
			// already encoded.
			pConnection.m_pWebRequest.Headers["Authorization"] = "Basic " + authorization;

			pConnection.m_sURL = URL;

			pConnection.m_pDelegate = pDelegate;

			return pConnection;
		}

		public static itlURLConnection createInstance(
					itlURLRequest pRequest,
					itlURLConnectionDelegate pDelegate)
		{
			return createInstance(pRequest, eURLConnectionType.URL_CONNECTION_BASIC, pDelegate);
		}

		public static itlURLConnection createInstance(
					itlURLRequest pRequest,
					eURLConnectionType eConnectionType,
					itlURLConnectionDelegate pDelegate)
		{
			itlURLConnection pConnection = new itlURLConnection();
			if (pConnection == null)
			{
				return null;
			}

			pConnection.m_eConnectionType = eConnectionType;

			// A DOWNLOAD connection never creates m_pWebRequest, and a BASIC connection never
			// stores m_sURL.
			switch (eConnectionType)
			{
				case eURLConnectionType.URL_CONNECTION_BASIC:
					{
						pConnection.m_pWebRequest = (HttpWebRequest)WebRequest.Create(pRequest.m_sURL);
						pConnection.m_pWebRequest.AllowReadStreamBuffering = true;
						if (pRequest.m_sAuthorization != null)
						{
							pConnection.m_pWebRequest.Headers["Authorization"] = "Basic " + pRequest.m_sAuthorization;
						}

						pConnection.m_pWebRequest.Method = pRequest.m_sMethod;
						break;
					}

				case eURLConnectionType.URL_CONNECTION_DOWNLOAD:
					{
						pConnection.m_pWebClient = new WebClient();
						if (pRequest.m_sAuthorization != null)
						{
							pConnection.m_pWebClient.Headers["Authorization"] = "Basic " + pRequest.m_sAuthorization;
						}
						pConnection.m_pWebClient.DownloadProgressChanged += webClient_downloadStateChanged;
						// The static handler finds its connection through the RequestState user
						// state that connect passes to OpenReadAsync.
						pConnection.m_pWebClient.OpenReadCompleted += (sender, e) => { lock (m_pCompletionLock) { webClient_openReadCompleted(sender, e); } };

						pConnection.m_sURL = pRequest.m_sURL;
						break;
					}
			}

			pConnection.m_iTimeOut = pRequest.m_iTimeoutInterval;
			pConnection.m_pDelegate = pDelegate;

			return pConnection;
		}

		public static void webClient_downloadStateChanged(
					object sender,
					DownloadProgressChangedEventArgs e)
		{
		}

		public static void webClient_openReadCompleted(
					object sender,
					OpenReadCompletedEventArgs e)
		{
			RequestState pState = (RequestState)e.UserState;

			try
			{
				// A cancelled or detached connection returns without telling the delegate.
				if (pState.connection == null || pState.connection.m_bRequestCancelled)
				{
					pState.connection = null;
					return;
				}

				pState.connection.m_bRequestComplete = true;

				// The result stream is read into memory so that its Length is known.
				Stream stream = new MemoryStream();
				// Reading Result throws when the download failed or was cancelled, which sends
				// control to the catch and reports the URL as failed.
				e.Result.CopyTo(stream);
				stream.Position = 0;

				if (pState.connection.m_pDelegate != null)
				{
					pState.connection.m_pDelegate.didReceiveResponse(pState.connection, null, stream.Length);
				}

				byte[] pData = new byte[stream.Length];
				stream.Read(pData, 0, (int)stream.Length);

				if (pState.connection.m_pDelegate != null)
				{
					pState.connection.m_pDelegate.didReceiveData(pState.connection, pData);
					pState.connection.m_pDelegate.connectionDidFinishLoading(pState.connection);
				}

				stream.Close();
			}
			catch (Exception ex)
			{
				string message = "";
				message += "\nException raised!\n";
				message += "Message: " + ex.Message;
				message += "\nExceptionType: " + e.Error;
				message += "\n";

				if (pState.connection.m_pDelegate != null)
				{
					pState.connection.m_pDelegate.didFailWithError(pState.connection, "Download of " + pState.connection.m_sURL + " failed");
				}

				return;
			}
		}

		/// <summary>
		/// BASIC aborts the request and ignores any exception from Abort; DOWNLOAD calls
		/// CancelAsync. The flag is set last, so any callback still pending returns silently.
		/// </summary>
		public void cancel()
		{
			if (m_bRequestComplete)
			{
				return;
			}

			switch (m_eConnectionType)
			{
				case eURLConnectionType.URL_CONNECTION_BASIC:
					{
						try
						{
							m_pWebRequest.Abort();
						}
						catch (Exception)
						{
						}

						break;
					}

				case eURLConnectionType.URL_CONNECTION_DOWNLOAD:
					{
						m_pWebClient.CancelAsync();
						break;
					}
			}

			m_bRequestCancelled = true;
		}

		public void connect()
		{
			try
			{
				RequestState state = new RequestState();
				state.connection = this;

				switch (m_eConnectionType)
				{
					case eURLConnectionType.URL_CONNECTION_BASIC:
						{
							// The match is exact, so only the string "GET" skips the body upload;
							// every other method is sent form-urlencoded with m_pBodyDataToSend.
							if (m_pWebRequest.Method == "GET")
							{
								m_pWebRequest.BeginGetResponse(new AsyncCallback(ResponseCallback), state);
							}
							else
							{
								m_pWebRequest.ContentType = "application/x-www-form-urlencoded";
								m_pWebRequest.BeginGetRequestStream(new AsyncCallback(RequestCallback), state);
							}
							break;
						}

					case eURLConnectionType.URL_CONNECTION_DOWNLOAD:
						{
							m_pWebClient.OpenReadAsync(new Uri(m_sURL), state);
							break;
						}
				}
			}
			catch (WebException ex)
			{
				string message = "";
				message += "\nException raised!\n";
				message += "Message: " + ex.Message;
				message += "\nStatus: " + ex.Status;
				message += "\n";

				if (m_pDelegate != null)
				{
					m_pDelegate.didFailWithError(this, "WebRequest Connect failed.");
				}

				return;
			}
			catch (Exception ex)
			{
				string message = "";
				message += "\nException raised!\n";
				message += "\nMessage: " + ex.Message;
				message += "\n";

				if (m_pDelegate != null)
				{
					m_pDelegate.didFailWithError(this, "WebRequest Connect failed.");
				}

				return;
			}
		}

		public void setHTTPMethod(string sMethod)
		{
			m_pWebRequest.Method = sMethod;
		}

		public void setAuthentication(string sAuthentication)
		{
			m_pWebRequest.Headers[HttpRequestHeader.Authorization] = "Basic " + sAuthentication;
		}

		public void setContentLength(string sContentLength)
		{
		}

		/// <summary>
		/// Kept until RequestCallback writes it to the request stream, then released.
		/// </summary>
		public void setHTTPBody(byte[] pData)
		{
			m_pBodyDataToSend = pData;
		}

		public void setTimeoutInterval(int iTimeoutInterval)
		{
			// Example: 30 seconds is stored as 30000.
			m_iTimeOut = iTimeoutInterval * 1000;
		}

		/// <summary>
		/// Handles the response for BASIC requests, reached directly for GET or through
		/// RequestCallback otherwise. For OK it reports the content length, then reads the whole
		/// body in chunks of up to 1024 bytes. For example, 2500 bytes come in as 1024, 1024 and
		/// 452. A read that returns 0 stops the loop early and leaves the rest of the array zero.
		/// </summary>
		static void ResponseCallback(IAsyncResult result)
		{
			RequestState state = (RequestState)result.AsyncState;

			try
			{
				if (state.connection == null || state.connection.m_bRequestCancelled)
				{
					state.connection = null;
					return;
				}

				HttpWebResponse response = (HttpWebResponse)state.connection.m_pWebRequest.EndGetResponse(result);

				// Only OK delivers data; the two timeout codes get their own messages and every
				// other code a generic one.
				switch (response.StatusCode)
				{
					case HttpStatusCode.OK:
						{
							if (state.connection.m_pDelegate != null)
							{
								state.connection.m_pDelegate.didReceiveResponse(state.connection, response, response.ContentLength);
							}

							Stream stream = response.GetResponseStream();
							BinaryReader reader = new BinaryReader(stream);

							long length = stream.Length;
							byte[] pData = new byte[length];
							int position = 0;
							int bufferSize = 1024;
							int bytesToRead = (int)Math.Min(length, bufferSize);
							int bytesRead = 0;

							while (length > position)
							{
								bytesRead = reader.Read(pData, position, bytesToRead);
								position += bytesRead;

								if (bytesRead == 0)
								{
									break;
								}

								bytesToRead = (int)Math.Min((length - position), bytesToRead);
							}

							if (state.connection.m_pDelegate != null)
							{
								state.connection.m_pDelegate.didReceiveData(state.connection, pData);
								state.connection.m_pDelegate.connectionDidFinishLoading(state.connection);
							}

							reader.Close();
							response.Close();
							// Marked complete only after the delegate has received the data and
							// the finish call.
							state.connection.m_bRequestComplete = true;

							break;
						}

					case HttpStatusCode.RequestTimeout:
						{
							if (state.connection.m_pDelegate != null)
							{
								state.connection.m_pDelegate.didFailWithError(state.connection, "Request Timed Out");
							}

							break;
						}

					case HttpStatusCode.GatewayTimeout:
						{
							if (state.connection.m_pDelegate != null)
							{
								state.connection.m_pDelegate.didFailWithError(state.connection, "Gateway Timed Out");
							}

							break;
						}

					default:
						{
							if (state.connection.m_pDelegate != null)
							{
								state.connection.m_pDelegate.didFailWithError(state.connection, "WebRequest failed.");
							}

							break;
						}
				}
			}
			catch (WebException ex)
			{
				string message = "";
				message += "\nException raised!\n";
				message += "\nMessage: " + ex.Message;
				message += "\n";

				if (ex.Response != null)
				{
					message += "StatusCode: " + ((HttpWebResponse)ex.Response).StatusCode;
					message += "\n";
					message += "StatusDescription: " + ((HttpWebResponse)ex.Response).StatusDescription;
				}

				if (state.connection.m_pDelegate != null)
				{
					state.connection.m_pDelegate.didFailWithError(state.connection, "WebRequest failed.");
				}

				return;
			}
			catch (Exception ex)
			{
				string message = "";
				message += "\nException raised!\n";
				message += "\nMessage: " + ex.Message;
				message += "\n";

				if (state.connection.m_pDelegate != null)
				{
					state.connection.m_pDelegate.didFailWithError(state.connection, "WebRequest failed.");
				}

				return;
			}
		}

		/// <summary>
		/// Writes the POST body, frees it and starts the response with a new RequestState. A
		/// failure marks the connection complete, so cancel becomes a no-op, and reports a generic
		/// error.
		/// </summary>
		static void RequestCallback(IAsyncResult result)
		{
			RequestState state = (RequestState)result.AsyncState;

			try
			{
				Stream stream = state.connection.m_pWebRequest.EndGetRequestStream(result);
				stream.Write(state.connection.m_pBodyDataToSend, 0, state.connection.m_pBodyDataToSend.Length);
				stream.Close();
				state.connection.m_pBodyDataToSend = null;

				RequestState newState = new RequestState();
				newState.connection = state.connection;

				state.connection.m_pWebRequest.BeginGetResponse(new AsyncCallback(ResponseCallback), newState);
			}
			catch (Exception ex)
			{
				string message = "";
				message += "\nException raised!\n";
				message += "\nMessage: " + ex.Message;
				message += "\n";

				state.connection.m_bRequestComplete = true;

				if (state.connection.m_pDelegate != null)
				{
					state.connection.m_pDelegate.didFailWithError(state.connection, "WebRequest failed.");
				}

				return;
			}
		}

		public static bool checkReachability()
		{
			// This only reports whether a network interface is available; no server is contacted.
			return NetworkInterface.GetIsNetworkAvailable();
		}
	}
}
