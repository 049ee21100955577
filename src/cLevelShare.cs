/*
 * Talks to the level-share server about zones of levels. A Request holds the parameters of one
 * call. LevelShare.sendRequest encodes them into a query for cshare.php under getURL() and hands
 * it to a freshly created DataSendReceive with a tag from 0 to 5 per request kind; the upload also
 * sends Request.dataToPost as post data. getZoneData then decodes a zone-list reply from that same
 * object into ZoneInfo records. Because sendRequest replaces m_pDSR each time, a reply must be
 * read before the next request is started.
 */
using System;
using System.IO;
using System.Collections.Generic;

    namespace Implode
    {
	    /// <summary>
	    /// One entry of a zone-list reply as filled by getZoneData.
	    /// </summary>
	    public class ZoneInfo
	    {
		    public string m_sCreator;
		    public string m_sName;
		    /// <summary>
		    /// Decoded from a byte in half steps, so a byte of 7 becomes 3.5.
		    /// </summary>
		    public float m_fRating;
		    public int   m_iDifficulty;				// Max of 3
		    public int   m_iNumLevels;
		    /// <summary>
		    /// -1 stands for no download id; getZoneData does not set it, and reset() restores -1.
		    /// </summary>
		    public int   m_iDownloadId = -1;
		
		    public ZoneInfo() { }
		
		    /// <summary>
		    /// Clears the numeric fields only; m_sCreator and m_sName keep their values.
		    /// </summary>
		    public void reset()
		    {
			    m_fRating = 0.0f;
			    m_iDifficulty = 0;
			    m_iNumLevels = 0;
			    m_iDownloadId = -1;
		    }
	    }

        public class Request
        {
            /// <summary> 
            /// These are all available Requests you can make to the LevelShare server.
            /// ---------------------------------------------------------------
            /// [0] Grab List of Levels
            ///         request=#&filter=#&search=sText&category=#&numresults=#&offset=#
            ///         Returns: 
            ///         Flag, More Levels?, NumLevels (16 bit), Level1, Level2, ...Levelx
            ///         Level1: #Characters for Creator, Creator, #Characters for Name, Name, Rating (x0.5), Difficulty, NumberofLevels
            /// ---------------------------------------------------------------
            /// [1] Rate Level
            ///         request=#&username=sUsername&password=sPassword&zonename=#&creator=#&rating=#&difficulty=#
            /// ---------------------------------------------------------------
            /// [2] Check if Name Taken (Prior to Upload)
            ///         request=#&username=sUsername&password=sPassword&zonename=#
            /// ---------------------------------------------------------------
            /// [3] Upload - Post
            ///         request=#&username=sUsername&password=sPassword&zonename=#&numlevels=#&filter=#
            /// ---------------------------------------------------------------
            /// [4] Download Notification
            ///         request=#&zonename=#&creator=#
            /// ---------------------------------------------------------------
            /// [5] Report Concern
            ///         request=#&zonename=#&creator=#&udid=#&message=#&email=#
            /// </summary>
            public eLS_RequestType eRequest = eLS_RequestType.LS_REQ_NONE;
            public String strUsername = null;
            public String strPassword = null;
            public String strEmail = null;
            public String strZoneName = null;
            public String strCreator = null;
            /// <summary>
            /// Sent as the search field of a zone-list request; when null or empty the query has no
            /// search field at all.
            /// </summary>
            public String strKeyWord = null;
            /// <summary>
            /// Clamped to 0–5 before a rating is sent, so 7 goes out as 5 and -2 as 0.
            /// </summary>
            public int iRating = 0;
            /// <summary>
            /// Clamped to 1–3 before a rating is sent, so the default 0 goes out as 1.
            /// </summary>
            public int iDifficulty = 0;
            /// <summary>
            /// Sent unchanged with a zone-list request and with an upload.
            /// </summary>
            public uint uiFilter = 0;
            public int iNumLevels = 0;
            public uint uiCategory = 0;
            /// <summary>
            /// Clamped to 1–25 for a zone list, so the default 0 asks for one result and 40 asks
            /// for 25.
            /// </summary>
            public int iMaxNumResults = 0;
            /// <summary>
            /// Passed through unchanged as the offset of a zone-list page.
            /// </summary>
            public uint uiResultsOffset = 0;
            /// <summary>
            /// Body of an upload; for a concern report it carries the message text as UTF-8 bytes
            /// and must not be empty.
            /// </summary>
            public byte[] dataToPost = null;


            /// <summary>
            /// The finalizer only resets the fields through clear().
            /// </summary>
            ~Request()
            {
                clear();
            }

            public static Request createInstance()
            {
                Request pInstance = new Request();
                if (pInstance == null) return null;
                return pInstance;
            }
            //--------------------------
            public void clear()
            {
                // clear() leaves dataToPost as it is, so a reused Request keeps its last body.
                eRequest = eLS_RequestType.LS_REQ_NONE;
                strUsername = null;
                strPassword = null;
                strEmail = null;
                strZoneName = null;
                strCreator = null;
                strKeyWord = null;
                iRating = 0;
                iDifficulty = 0;
                uiFilter = 0;
                iNumLevels = 0;
                uiCategory = 0;
                iMaxNumResults = 0;
                uiResultsOffset = 0;
            }

        }

        //========================================================================================
        //========================================================================================
        public class LevelShare
        {
            /// <summary>
            /// A new instance is created on each sendRequest; getZoneData reads the reply held by
            /// whichever instance is current.
            /// </summary>
            private DataSendReceive m_pDSR = null;
            private Byte[] m_pReceivedData = null;	/// A Modifiable Buffer to store whatever is sent/received.			

            /// <summary>
            /// Resets the current DataSendReceive before letting go of it.
            /// </summary>
            ~LevelShare()
            {
                if (m_pDSR != null)
                {
                    m_pDSR.reset();
                    m_pDSR = null;
                }
            }
            //------------------------------------------------------------------------
            public static LevelShare createInstance()
            {
                LevelShare pInstance = new LevelShare();
                if (pInstance == null) return null;

                return pInstance;
            }

            //------------------------------------------------------------------------
            public int sendRequest(Request request, dsrProtocol callback)
            {
                // A null request, or one still of type LS_REQ_NONE, is refused with -401 before
                // anything is sent.
                if (request == null || request.eRequest == eLS_RequestType.LS_REQ_NONE)
                {
                    return -401;
                }
                int retVal = 0;
                string URL = getURL();
                URL += "/cshare.php";
                // The same authorization string goes with each send below.
                string authorization = getAuthorizationForPost();
                //	Credentials :	/// Handle if the credentials are null or 0.
                string username = null;
                string password = null;
                string email = null;
                string zonename = null;
                string searchtext = null;
                string creator = null;
                string rand = "" + EngineManager.Instance.GetURLRandomNumber();

                // Text fields are URL-encoded only when non-empty; the rest stay null and add
                // nothing after their key when concatenated.
                if (request.strUsername != null && request.strUsername.Length != 0)
                {
                    username = DataSendReceive.urlEncodeValue(request.strUsername);
                }
                if (request.strPassword != null && request.strPassword.Length != 0)
                {
                    password = DataSendReceive.urlEncodeValue(request.strPassword);
                }
                if (request.strEmail != null && request.strEmail.Length != 0)
                {
                    email = DataSendReceive.urlEncodeValue(request.strEmail);
                }
                if (request.strZoneName != null && request.strZoneName.Length != 0)
                {
                    zonename = DataSendReceive.urlEncodeValue(request.strZoneName);
                }
                if (request.strKeyWord != null && request.strKeyWord.Length != 0)
                {
                    searchtext = DataSendReceive.urlEncodeValue(request.strKeyWord);
                }
                if (request.strCreator != null && request.strCreator.Length != 0)
                {
                    creator = DataSendReceive.urlEncodeValue(request.strCreator);
                }

                // The previous DataSendReceive is reset and replaced before the switch, so the
                // last reply is no longer reachable through m_pDSR once this runs, even if the
                // request later fails.
                if (m_pDSR != null)
                {
                    m_pDSR.reset();
                    m_pDSR = null;
                }

                m_pDSR = DataSendReceive.createInstance();
                {
                    switch (request.eRequest)
                    {
                        case eLS_RequestType.LS_REQ_GET_ZONE_LIST:
                            {
                                string sendIt = null;
                                // Clamps the page size to 1–25: 40 becomes 25, while 0 or a
                                // negative value becomes 1.
                                int numResults = request.iMaxNumResults > 25 ? 25 : request.iMaxNumResults < 1 ? 1 : request.iMaxNumResults;

                                // Only a given keyword adds a search field; the other fields are
                                // sent in the same order either way.
                                if (searchtext == null || searchtext.Length == 0)	/// No search text to send
                                {
                                    sendIt = "request=" + Convert.ToInt32(request.eRequest) +
                                    "&filter=" + request.uiFilter +
                                    "&category=" + request.uiCategory +
                                    "&numresults=" + numResults +
                                    "&offset=" + request.uiResultsOffset +
                                    "&rand=" + rand;
                                }
                                else									/// Search text to send
                                {
                                    sendIt = "request=" + Convert.ToInt32(request.eRequest) +
                                    "&filter=" + request.uiFilter +
                                    "&search=" + searchtext +
                                    "&category=" + request.uiCategory +
                                    "&numresults=" + numResults +
                                    "&offset=" + request.uiResultsOffset +
                                    "&rand=" + rand;
                                }

                                // Every kind uses its own tag in the last argument, from 0 for
                                // this zone list up to 5 for a concern report.
                                retVal = m_pDSR.sendRequest(URL, sendIt, authorization, callback, 0u);
                            }
                            break;
                        case eLS_RequestType.LS_REQ_RATE_ZONE:
                            {
                                // Both values are clamped before sending: rating to 0–5 and
                                // difficulty to 1–3, e.g. 9 and 0 become 5 and 1.
                                int rating = request.iRating > 5 ? 5 : request.iRating < 0 ? 0 : request.iRating;
                                int difficulty = request.iDifficulty > 3 ? 3 : request.iDifficulty < 1 ? 1 : request.iDifficulty;

                                string sendIt = "request=" + Convert.ToInt32(request.eRequest) +
                                    "&username=" + username +
                                    "&password=" + password +
                                    "&zonename=" + zonename +
                                    "&creator=" + creator +
                                    "&rating=" + rating +
                                    "&difficulty=" + difficulty +
                                    "&rand=" + rand;

                                retVal = m_pDSR.sendRequest(URL, sendIt, authorization, callback, 1u);
                            }
                            break;
                        case eLS_RequestType.LS_REQ_CHECK_ZONE_NAME:
                            {
                                // Checks a zone name with the user's credentials, sending just
                                // those fields.
                                string sendIt = "request=" + Convert.ToInt32(request.eRequest) +
                                "&username=" + username +
                                "&password=" + password +
                                "&zonename=" + zonename +
                                "&rand=" + rand;

                                retVal = m_pDSR.sendRequest(URL, sendIt, authorization, callback, 2u);
                            }
                            break;
                        case eLS_RequestType.LS_REQ_UPLOAD_NEW_ZONE:
                            {
                                string sendIt = "request=" + Convert.ToInt32(request.eRequest) +
                                    "&username=" + username +
                                    "&password=" + password +
                                    "&zonename=" + zonename +
                                    "&numlevels=" + request.iNumLevels +
                                    "&filter=" + request.uiFilter +
                                    "&rand=" + rand;

                                // The upload is the only kind that uses sendRequestWithPost: the
                                // query names the zone, level count and filter, while dataToPost
                                // travels as the body.
                                retVal = m_pDSR.sendRequestWithPost(URL, sendIt, request.dataToPost, authorization, callback, 3u);

                            }
                            break;
                        case eLS_RequestType.LS_REQ_DOWNLOAD_NOTIFICATION:
                            {
                                // A download notice needs no credentials, only the zone name and
                                // creator.
                                string sendIt = "request=" + Convert.ToInt32(request.eRequest) +
                                    "&zonename=" + zonename +
                                    "&creator=" + creator +
                                    "&rand=" + rand;

                                retVal = m_pDSR.sendRequest(URL, sendIt, authorization, callback, 4u);
                            }
                            break;
                        case eLS_RequestType.LS_REQ_REPORT_CONCERN:
                            {
                                // Returns -8 at once when there is no message; m_pDSR has already
                                // been replaced by then.
                                if (request.dataToPost == null || request.dataToPost.Length == 0)
                                {
                                    return -8;
                                }

                                // The message bytes are decoded as UTF-8 and then URL-encoded for
                                // the query string.
                                string message = System.Text.Encoding.UTF8.GetString(request.dataToPost, 0, request.dataToPost.Length) ?? "";
                                string systemData = DataSendReceive.urlEncodeValue(message);
                                string sendIt = null;
                                // UDID is already a complete "&udid=..." fragment, so it is
                                // concatenated without a key of its own.
                                string UDID = Authentication.getUDIDforURL();
                                // The email field appears only when an address was given;
                                // otherwise the two queries are the same.
                                if (request.strEmail == null || request.strEmail.Length == 0)
                                {
                                    sendIt = "request=" + Convert.ToInt32(request.eRequest) +
                                    "&zonename=" + zonename +
                                    "&creator=" + creator +  /// Not Needed but doesn't hurt
                                    UDID +
                                    "&message=" + systemData +
                                    "&rand=" + rand;
                                }
                                else
                                {
                                    sendIt = "request=" + Convert.ToInt32(request.eRequest) +
                                    "&zonename=" + zonename +
                                    "&creator=" + creator +  /// Not Needed but doesn't hurt
                                    UDID +
                                    "&message=" + systemData +
                                    "&email=" + email +
                                    "&rand=" + rand;
                                }

                                retVal = m_pDSR.sendRequest(URL, sendIt, authorization, callback, 5u);
                            }
                            break;
                        // An unlisted request type sends nothing and returns the initial 0.
                        default:
                            break;
                    }
                }
                return retVal;
            }

            //------------------------------------------------------------------------
            public List<ZoneInfo> getZoneData(ref bool moreLevels)
            {
                // Reply layout: byte 0 status (must be 1), byte 1 more-levels flag, bytes 2–3 a
                // big-endian 16-bit zone count, then for each zone a length-prefixed creator, a
                // length-prefixed name, and one byte each for rating, difficulty and level count.
                List<ZoneInfo> returnValue = new List<ZoneInfo>();
                if (m_pDSR == null) return returnValue;

                byte[] dataBuffer = m_pDSR.getBuffer();
                uint size = m_pDSR.getBufferSize();
                int locationModifier = 0;

                // A missing buffer, one under 4 bytes or a status other than 1 gives an empty list
                // and leaves moreLevels untouched.
                if (dataBuffer == null || size < 4) return returnValue;
                MemoryStream ms = new MemoryStream(dataBuffer);
                if (ms.ReadByte() != 1) return returnValue;
                // Any non-zero second byte sets moreLevels to true.
                moreLevels = Convert.ToBoolean(ms.ReadByte());

                int sizeBuffer = 0;
                // The count is read high byte first: bytes 0x01, 0x2C give (1<<8)|44 = 300 zones.
                sizeBuffer |= ((ms.ReadByte() & 0xFF) << 8);
                sizeBuffer |= (ms.ReadByte() & 0xFF);

                locationModifier = 0;
                char[] char_buffer = null;
                string strData;
                for (int ii = 0; ii < sizeBuffer; ++ii)
                {
                    ZoneInfo data = new ZoneInfo();
                    // Each string is a one-byte length followed by that many bytes, each cast to a
                    // char, so a creator or name holds at most 255 characters.
                    locationModifier = ms.ReadByte();
                    char_buffer = new char[locationModifier];
                    // Populate the character buffer
                    for (int jj = 0; jj < locationModifier; ++jj)
                    {
                        char_buffer[jj] = (char)ms.ReadByte();
                    }
                    strData = new string(char_buffer);
                    data.m_sCreator = strData;

                    locationModifier = ms.ReadByte();
                    char_buffer = new char[locationModifier];
                    // Populate the character buffer
                    for (int jj = 0; jj < locationModifier; ++jj)
                    {
                        char_buffer[jj] = (char)ms.ReadByte();
                    }
                    strData = new string(char_buffer);
                    data.m_sName = strData;

                    // Rating is stored doubled as a whole byte, e.g. 9 becomes 4.5.
                    data.m_fRating = ms.ReadByte() * 0.5f;

                    // Difficulty and level count are taken as raw bytes, 0–255, with no clamping.
                    data.m_iDifficulty = ms.ReadByte();
                    data.m_iNumLevels = ms.ReadByte();
                    returnValue.Add(data);
                }
                return returnValue;
            }

            //////
            public static String getURL()
            {
                // Base address shared with Authentication, which appends its own script name to
                // it.
                return "http://levelshare.example/cshare";
            }

            /// <summary>
            /// Authorization string passed with each level-share send.
            /// </summary>
            public static String getAuthorizationForPost()
            {
                return "YOUR_AUTHORIZATION";
            }

            /// <summary>
            /// Tests bit 0x20000000 and, when it is set, clears it with XOR and returns the rest:
            /// 0x20000005 gives retVal 5 and true. A value carrying only the 0x40000000 bit gives 0
            /// and false.
            /// </summary>
            public static bool getLevelShareRequestType(uint flags, ref uint retVal)
            {
                if (Convert.ToBoolean(0x20000000u & flags))
                {
                    retVal = 0x20000000u ^ flags;
                    return true;
                }
                retVal = 0;
                return false;
            }
        }
    }
