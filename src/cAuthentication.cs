/*
 * Builds account requests for the level-share server, sends them through a DataSendReceive and
 * reads the server's reply bytes back out of that same object. An AuthenticationRequest is filled
 * by one of its createInstance overloads. Authentication.sendRequest turns it into a URL-encoded
 * query for isl.php under LevelShare.getURL(), passing a different numeric tag for each request
 * kind. The answer comes back through the dsrProtocol callback, after which getUserName parses the
 * buffer held by m_pDSR. Static helpers build the gamertag-based udid fragment, split request-type
 * flags and derive a numeric password from a gamertag.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Implode
{
    /// <summary>
    /// Plain holder for one account request; each request type in Authentication.sendRequest reads
    /// a different subset of these fields, and null fields simply add nothing to the query.
    /// </summary>
    public class AuthenticationRequest
    {
        /// <summary>
        /// A request still of type A_REQ_NONE is refused by sendRequest with -401 before any query
        /// is built.
        /// </summary>
        public eAuth_RequestType eRequestType = eAuth_RequestType.A_REQ_NONE;
        //------------------------
        public String strUsername = null;
        public String strPassword = null;
        /// <summary>
        /// strEmail is needed for username retrieval and is optional for a concern report;
        /// strMessage below is read only by the concern report, which is not sent without it.
        /// </summary>
        public String strEmail = null;
        //------------------------
        public String strMessage = null;

        /// <summary>
        /// The finalizer just calls clear(), putting the type back to A_REQ_NONE and nulling every
        /// string.
        /// </summary>
        ~AuthenticationRequest()
        {
            clear();
        }

        public static AuthenticationRequest createInstance()
        {
            AuthenticationRequest pInstance = new AuthenticationRequest();
            if (pInstance == null) return null;
            return pInstance;
        }
        /// <summary>
        /// Each overload sets one more group of fields than the last; whatever it does not set
        /// keeps its null or A_REQ_NONE default.
        /// </summary>
        public static AuthenticationRequest createInstance(eAuth_RequestType requestType)
        {
            AuthenticationRequest pInstance = new AuthenticationRequest();
            if (pInstance == null) return null;

            pInstance.eRequestType = requestType;

            return pInstance;
        }
        /// <summary>
        /// Credentials are stored raw; URL encoding happens later in sendRequest, so callers must
        /// not encode them first.
        /// </summary>
        public static AuthenticationRequest createInstance(eAuth_RequestType requestType, string username, string password)
        {
            AuthenticationRequest pInstance = new AuthenticationRequest();
            if (pInstance == null) return null;

            pInstance.eRequestType = requestType;
            pInstance.strUsername = username;
            pInstance.strPassword = password;

            return pInstance;
        }
        /// <summary>
        /// This is the only overload that sets strEmail; none of them sets strMessage, so a concern
        /// report needs that field assigned afterwards.
        /// </summary>
        public static AuthenticationRequest createInstance(eAuth_RequestType requestType, string username, string password, string email)
        {
            AuthenticationRequest pInstance = new AuthenticationRequest();
            if (pInstance == null) return null;

            pInstance.eRequestType = requestType;
            pInstance.strUsername = username;
            pInstance.strPassword = password;
            pInstance.strEmail = email;

            return pInstance;
        }

        /// <summary>
        /// Leaves the object in the A_REQ_NONE state, which sendRequest rejects until a type is set
        /// again.
        /// </summary>
        public void clear()
        {
            eRequestType = eAuth_RequestType.A_REQ_NONE;
            strUsername = null;
            strPassword = null;
            strEmail = null;
            strMessage = null;
        }
    }

    /// <summary>
    /// Holds one DataSendReceive made in createInstance and reused for every request, so the reply
    /// buffer read by getUserName belongs to the most recent send.
    /// </summary>
    public class Authentication
    {
        /// <summary>
        /// Suffix appended to a gamertag before hashing in generateXBLPassword.
        /// </summary>
        public const string XBL_CONST_PW_STRING = "xblImplode";

		DataSendReceive		m_pDSR;
		
        /// <summary>
        /// The bare constructor leaves m_pDSR null, and sendRequest then returns -401 without
        /// sending; createInstance is what attaches the DataSendReceive.
        /// </summary>
        public Authentication()
		{
		}
		
		/// <summary>
		/// Resets the DataSendReceive before dropping the reference to it.
		/// </summary>
		~Authentication()
		{
			if( m_pDSR != null ) m_pDSR.reset();
			m_pDSR = null;
		}
		
		public static Authentication createInstance()
		{
			Authentication pInstance = new Authentication();
			if( pInstance == null ) return null;
			
			pInstance.m_pDSR = DataSendReceive.createInstance();
			
			return pInstance;
		}

        /// <summary>
        /// Sends the request; the answer arrives through the callback.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="callback"></param>
		public int sendRequest( AuthenticationRequest request, dsrProtocol	callback)
		{
            // A null request, or one whose type is still A_REQ_NONE, is refused before any network
            // work.
            if (request == null || request.eRequestType == eAuth_RequestType.A_REQ_NONE)
            {
                return -401;
            }

			int retVal = -401;
			if( m_pDSR != null ) 
			{	
                // The script name is appended to the base address shared with LevelShare, so both
                // classes target the same server.
                string URL = LevelShare.getURL();
                URL += "/isl.php";
				String username = null;
				String password = null;
				String email = null;
				String message = null;
				// Each text field is URL-encoded only when non-empty; otherwise it stays null and
				// concatenation writes nothing after its key, e.g. "&username=" with no value.
				if( request.strUsername != null && request.strUsername.Length != 0 )
				{
					username = DataSendReceive.urlEncodeValue( request.strUsername );
				}
				if( request.strPassword != null && request.strPassword.Length != 0 )
				{
					password = DataSendReceive.urlEncodeValue( request.strPassword );
				}
                if ( request.strEmail != null && request.strEmail.Length != 0 )
                {
                    email = DataSendReceive.urlEncodeValue( request.strEmail );
                }
                if ( request.strMessage != null && request.strMessage.Length != 0 )
                {
                    message = DataSendReceive.urlEncodeValue( request.strMessage );
                }

                string sendIt = "request=";
                // The rand value is appended to each query built below.
                string rand = ""+EngineManager.Instance.GetURLRandomNumber();
                switch (request.eRequestType)
                {
                    case eAuth_RequestType.A_REQ_REGISTER:
                        {
                            // The query starts with the enum's integer value as the request id;
                            // the last argument to sendRequest differs per kind (authenticate 0,
                            // register 1, username 2, password 3, concern 4).
                            sendIt += Convert.ToInt32(request.eRequestType) + "&username=" + username + "&password=" + password;
                            // Registration alone adds the type and gameid fields; authentication
                            // sends only the credentials and rand.
                            sendIt += "&type=1&gameid=" + 13 + "&rand=" + rand;
                            retVal = m_pDSR.sendRequest(URL, sendIt, callback, 1u);
                        }
                        break;
                    case eAuth_RequestType.A_REQ_AUTHENTICATE:
                        {
                            sendIt += Convert.ToInt32(request.eRequestType) + "&username=" + username + "&password=" + password;
                            sendIt += "&rand=" + rand;
                            retVal = m_pDSR.sendRequest(URL, sendIt, callback, 0u);
                        }
                        break;
                    case eAuth_RequestType.A_REQ_RETRIEVE_UN:
                        {
                            // This kind rebuilds the query from scratch instead of extending it,
                            // so only the email is sent.
                            sendIt = "request=" + Convert.ToInt32(request.eRequestType) + "&email=" + email + "&rand=" + rand;
                            retVal = m_pDSR.sendRequest(URL, sendIt, callback, 2u);
                        }
                        break;
                    case eAuth_RequestType.A_REQ_RETRIEVE_PW:
                        {
                            sendIt = "request=" + Convert.ToInt32(request.eRequestType) + "&username=" + username + "&rand=" + rand;
                            retVal = m_pDSR.sendRequest(URL, sendIt, callback, 3u);
                        }
                        break;
                    case eAuth_RequestType.A_REQ_REPORT_CONCERN:
                        {
                            // A concern report with no message text is not sent at all.
                            if (request.strMessage == null || request.strMessage.Length == 0)
                            {
                                retVal = -8;
                            }
                            else
                            {
                                if (request.strEmail != null && request.strEmail.Length != 0)
                                {
                                    // With an email the report carries that address; without one
                                    // it sends an empty email field and identifies the sender
                                    // through the udid fragment from getUDIDforURL.
                                    sendIt = "request=" + Convert.ToInt32(request.eRequestType) + "&gameid=" + 13 + "&email=" + email + "&message=" + message + "&rand=" + rand;
                                    retVal = m_pDSR.sendRequest(URL, sendIt, callback, 4u);
                                }
                                else
                                {
                                    sendIt = "request=" + Convert.ToInt32(request.eRequestType) + "&gameid=" + 13 + getUDIDforURL() + "&email=&message=" + message + "&rand=" + rand;
                                    retVal = m_pDSR.sendRequest(URL, sendIt, callback, 4u);
                                }
                            }
                            break;
                        }
                    default:
                        {
                            retVal = -401;
                            break;
                        }
                }
                retVal = 0;
			}
			return retVal;
		}

        /// <summary>
        /// Expects byte 0 to be 1 and byte 1 to hold a name length n, followed by n name bytes. For
        /// {1,3,'a','b','c'} (size 5): n=3, 3+1 is below 5, so "abc" comes back. A buffer under 3
        /// bytes, another status byte, n=0 or a buffer too short for n bytes gives null.
        /// </summary>
        public string getUserName()
		{
			if( m_pDSR == null ) return null;
			Byte[] dataBuffer = m_pDSR.getBuffer();
			uint dataBufferSize = m_pDSR.getBufferSize();
			if( dataBuffer == null || dataBufferSize < 3 ) return null;
			if( dataBuffer[0] != 1 ) return null;
			int userNameSize = dataBuffer[1];
			if( userNameSize == 0 || (userNameSize+1) >= dataBufferSize ) return null;
			string userName = "";
			for( int ii = 2; ii < (userNameSize+2); ++ii )
			{
				// Each byte becomes the char with the same code (0–255); no text decoding is
				// applied.
				char cData = (char) dataBuffer[ii];
				userName += cData;
			}
			return userName;
		}

		/// <summary>
		/// Resets the shared DataSendReceive but keeps the reference, so later requests can still
		/// be sent.
		/// </summary>
		public void clear()
		{
			if( m_pDSR != null ) m_pDSR.reset();
		}

        /// <summary>
        /// Returns a ready-to-append "&amp;udid=..." fragment holding the gamertag of the player on
        /// PlayerIndex.One, or "Guest" when nobody is signed in or that player is a guest.
        /// </summary>
        public static String getUDIDforURL()
        {
            String sUDIDFURL = "";
            SignedInGamer signer = null;
            if (Gamer.SignedInGamers.Count == 0)
            {
                sUDIDFURL = "Guest";
            }
            else
            {
                signer = Gamer.SignedInGamers[PlayerIndex.One];
                if (signer.IsGuest)
                {
                    sUDIDFURL = "Guest";
                }
                else
                {
                    sUDIDFURL = signer.Gamertag;
                }
            }

            String sUDIDURL = "";
            if (sUDIDFURL.Length < 40)
            {
                sUDIDURL += "&udid=" + sUDIDFURL;
            }
            else
            {
                sUDIDURL += "&udid=" + sUDIDFURL;
            }

            return sUDIDURL;
        }

        /// <summary>
        /// Tests bit 0x40000000 and, when it is set, clears it with XOR and returns the rest:
        /// 0x40000003 gives retVal 3 and true. Otherwise retVal is 0 and the result is false.
        /// LevelShare.getLevelShareRequestType does the same with bit 0x20000000.
        /// </summary>
        public static bool getAuthenticationRequestType(uint flags, ref uint retVal)
        {
            if (Convert.ToBoolean(0x40000000u & flags))
            {
                retVal = 0x40000000u ^ flags;
                return true;
            }
            retVal = 0;
            return false;
        }
        /// <summary>
        /// Derives a numeric password as the CRC32 of the gamertag followed by XBL_CONST_PW_STRING,
        /// using its UTF-8 bytes, so it depends only on the gamertag.
        /// </summary>
        static public uint generateXBLPassword(string sGamerTag)
        {
            string pwfx = sGamerTag + XBL_CONST_PW_STRING;
            byte[] pbPassword = System.Text.Encoding.UTF8.GetBytes(pwfx);

            uint uiCRC = SecureFileIO.GenerateCRC32(pbPassword, (uint)pwfx.Length);
            return uiCRC;
        }
    }
}
