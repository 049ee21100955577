/*
 * Checks the requests the game's LevelShare builds for zone lists and how it reads the replies,
 * without a real network. RecordingProxy makes itself the default web proxy and keeps one listener
 * on the loopback address, whose thread records each request and answers it with whatever reply
 * the test has set. Send hands a request to LevelShare and runs game frames until the Reply
 * callback marks it done, so the reply is set on the proxy before the request is sent. Each proxy
 * restores the former default proxy when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Implode;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The level-share requests the game builds and the zone-list replies it reads, through its
	/// own URL layer: a recording proxy on 127.0.0.1 stands in for the network and answers each
	/// request with a set reply.
	/// </summary>
	[Collection("game")]
	public class LevelShareProtocolTests
	{
		private readonly GameFixture m_game;

		public LevelShareProtocolTests(GameFixture game)
		{
			m_game = game;
		}

		/// <summary>
		/// Becomes the proxy of the game's web requests while it lives; records each request's
		/// line and Authorization header and answers it with m_pReply.
		/// </summary>
		private sealed class RecordingProxy : IDisposable
		{
			/// <summary>
			/// Serve adds to this list under its lock; the tests read it only after Send has waited
			/// for the reply.
			/// </summary>
			public readonly List<string> m_pRequests = new List<string>();
			/// <summary>
			/// Read again for each connection, so a test can change it between requests.
			/// </summary>
			public byte[] m_pReply = new byte[0];
			/// <summary>
			/// Port 0 lets the system pick a free port, which the constructor reads back from
			/// LocalEndpoint.
			/// </summary>
			private readonly TcpListener m_pListener = new TcpListener(IPAddress.Loopback, 0);
			private readonly IWebProxy m_pOldProxy = WebRequest.DefaultWebProxy;

			public RecordingProxy()
			{
				m_pListener.Start();
				// A background thread, so a listener still waiting does not keep the test process
				// alive.
				new Thread(Serve) { IsBackground = true }.Start();
				// A proxy receives the absolute URL in its request line, which lets the tests
				// check the host and path as well as the query.
				WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)m_pListener.LocalEndpoint).Port);
			}

			private void Serve()
			{
				// Stopping the listener in Dispose makes the blocked AcceptTcpClient throw, which
				// these catches turn into the end of the thread.
				try
				{
					while (true)
					{
						using (TcpClient pClient = m_pListener.AcceptTcpClient())
						{
							NetworkStream pStream = pClient.GetStream();
							StreamReader pReader = new StreamReader(pStream, Encoding.ASCII);
							string pszRequest = pReader.ReadLine();
							// Headers end at the first empty line; only Authorization is kept,
							// joined after a newline, as the test patterns expect.
							for (string pszLine = pReader.ReadLine(); !string.IsNullOrEmpty(pszLine); pszLine = pReader.ReadLine())
							{
								if (pszLine.StartsWith("Authorization:"))
								{
									pszRequest += "\n" + pszLine;
								}
							}
							lock (m_pRequests)
							{
								m_pRequests.Add(pszRequest);
							}
							// Content-Length and Connection: close give the client the reply's
							// end, with one request for each connection.
							byte[] pHead = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + m_pReply.Length + "\r\nConnection: close\r\n\r\n");
							pStream.Write(pHead, 0, pHead.Length);
							pStream.Write(m_pReply, 0, m_pReply.Length);
						}
					}
				}
				catch (SocketException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}

			public void Dispose()
			{
				// The old proxy is restored before the listener stops, so later requests don't go
				// to a closed port.
				WebRequest.DefaultWebProxy = m_pOldProxy;
				m_pListener.Stop();
			}
		}

		private sealed class Reply : dsrProtocol
		{
			/// <summary>
			/// Volatile because the RunUntil loop polls it while the completion may be written from
			/// another thread.
			/// </summary>
			public volatile bool m_bDone;
			public int m_iReturnCode;

			public void requestComplete(int returnCode, byte[] data, uint additionalInfo)
			{
				m_iReturnCode = returnCode;
				m_bDone = true;
			}
		}

		private int Send(LevelShare pLevelShare, Request pRequest)
		{
			Reply pReply = new Reply();
			// sendRequest returns 0 when it accepts the request; the reply comes later, while
			// frames run.
			Assert.Equal(0, pLevelShare.sendRequest(pRequest, pReply));
			m_game.RunUntil(() => pReply.m_bDone);
			return pReply.m_iReturnCode;
		}

		private static Request ZoneList(uint uiCategory, uint uiOffset, int iMaxResults)
		{
			Request pRequest = Request.createInstance();
			pRequest.eRequest = eLS_RequestType.LS_REQ_GET_ZONE_LIST;
			pRequest.uiCategory = uiCategory;
			pRequest.uiResultsOffset = uiOffset;
			pRequest.iMaxNumResults = iMaxResults;
			return pRequest;
		}

		[Fact]
		public void ZoneListRequestsCarryCategoryPageAndSearchWithTheCountHeldTo1To25()
		{
			using (RecordingProxy pProxy = new RecordingProxy())
			{
				// Code 1, no more zones, no zones: enough for a request to complete.
				pProxy.m_pReply = new byte[] { 1, 0, 0, 0 };
				// 40 results are asked for, but the request carries numresults=25; the search
				// below asks for 0 and carries 1.
				Send(LevelShare.createInstance(), ZoneList(3, 25, 40));
				Request pSearch = ZoneList(2, 0, 0);
				// With a keyword the request gains a search parameter, its space sent as %20.
				pSearch.uiFilter = 8;
				pSearch.strKeyWord = "tall towers";
				Send(LevelShare.createInstance(), pSearch);

				Assert.Equal(2, pProxy.m_pRequests.Count);
				Assert.Matches(@"^GET http://levelshare\.example/cshare/cshare\.php\?request=0&filter=0&category=3&numresults=25&offset=25&rand=\d+ HTTP/1\.1\nAuthorization: Basic YOUR_AUTHORIZATION$", pProxy.m_pRequests[0]);
				Assert.Matches(@"^GET http://levelshare\.example/cshare/cshare\.php\?request=0&filter=8&search=tall%20towers&category=2&numresults=1&offset=0&rand=\d+ HTTP/1\.1\n", pProxy.m_pRequests[1]);
			}
		}

		[Fact]
		public void ZoneListReplyGivesEachZoneAndTheMoreFlagAndAnErrorReplyGivesNone()
		{
			using (RecordingProxy pProxy = new RecordingProxy())
			{
				// Code 1, more zones, two zones: creator, name, rating in halves, difficulty, levels.
				pProxy.m_pReply = new byte[] { 1, 1, 0, 2,
					5, (byte)'A', (byte)'l', (byte)'i', (byte)'c', (byte)'e', 6, (byte)'T', (byte)'o', (byte)'w', (byte)'e', (byte)'r', (byte)'s', 7, 3, 4,
					3, (byte)'B', (byte)'o', (byte)'b', 4, (byte)'P', (byte)'i', (byte)'t', (byte)'s', 2, 1, 10 };
				LevelShare pLevelShare = LevelShare.createInstance();
				// Send returns the reply's first byte as the request's code.
				Assert.Equal(1, Send(pLevelShare, ZoneList(2, 0, 25)));
				bool bMore = false;
				List<ZoneInfo> zones = pLevelShare.getZoneData(ref bMore);

				Assert.True(bMore);
				Assert.Equal(2, zones.Count);
				Assert.Equal(new object[] { "Alice", "Towers", 3.5f, 3, 4 }, new object[] { zones[0].m_sCreator, zones[0].m_sName, zones[0].m_fRating, zones[0].m_iDifficulty, zones[0].m_iNumLevels });
				Assert.Equal(new object[] { "Bob", "Pits", 1.0f, 1, 10 }, new object[] { zones[1].m_sCreator, zones[1].m_sName, zones[1].m_fRating, zones[1].m_iDifficulty, zones[1].m_iNumLevels });

				// An unknown-error reply (-1, a signed byte) lists nothing and leaves the flag.
				pProxy.m_pReply = new byte[] { 0xFF, 1, 0, 2 };
				Assert.Equal(-1, Send(pLevelShare, ZoneList(2, 0, 25)));
				bMore = false;
				Assert.Empty(pLevelShare.getZoneData(ref bMore));
				Assert.False(bMore);
			}
		}
	}
}
