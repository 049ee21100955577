/*
 * Holds the URL, method (GET unless changed), optional Basic credentials and timeout, which
 * itlURLConnection.createInstance copies onto a connection.
 */
namespace Implode
{
	public class itlURLRequest
	{
		public string m_sURL;
		public string m_sMethod = "GET";
		public string m_sAuthorization;
		public int m_iTimeoutInterval;

		public static itlURLRequest createInstance(string url)
		{
			itlURLRequest pRequest = new itlURLRequest();

			if (pRequest == null)
			{
				return null;
			}

			pRequest.m_sURL = url;

			return pRequest;
		}

		public void setHTTPMethod(string sMethod)
		{
			m_sMethod = sMethod;
		}

		public void setTimeoutInterval(int iTimeoutInterval)
		{
			// Example: 30 seconds is stored as 30000.
			m_iTimeoutInterval = iTimeoutInterval * 1000;
		}
	}
}
