using System;
using System.Collections.Generic;
using System.IO;
using ELVEVIO;
using Implode;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Online zones, against the level-share stand-in that the README's test command
	/// starts: HTTP_PROXY leads the game's requests to it, LEVELSHARE_STATE is its state folder.
	/// The store ships one zone, "Small Towers" by Demo, of two levels.
	/// </summary>
	[Collection("game")]
	public class OnlineZoneTests
	{
		private const string ZONE_FOLDER = "DownloadLevels\\Demo_Small Towers\\Small Towers_project_";

		private readonly GameFixture m_game;

		public OnlineZoneTests(GameFixture game)
		{
			m_game = game;
		}

		/// <summary>
		/// TestLevelShareClass with the downloader's call back taken over and handed on, so the
		/// test sees when the zone's last file is written.
		/// </summary>
		private sealed class WatchedTestLevelShare : TestLevelShareClass, aldProtocol
		{
			public volatile bool m_bDone;
			public int m_iReturnCode = 1;

			public new void zoneDownloadComplete(int returnCode, uint zoneDownloadID)
			{
				base.zoneDownloadComplete(returnCode, zoneDownloadID);
				m_iReturnCode = returnCode;
				m_bDone = true;
			}
		}

		private static string StateFolder()
		{
			string pszState = Environment.GetEnvironmentVariable("LEVELSHARE_STATE");
			Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HTTP_PROXY")) || string.IsNullOrEmpty(pszState),
				"the online tests need the level-share stand-in: run them as the README's test command says");
			return pszState;
		}

		private static string[] Reports()
		{
			string pszFile = Path.Combine(StateFolder(), "reports.jsonl");
			return File.Exists(pszFile) ? File.ReadAllLines(pszFile) : new string[0];
		}

		[Fact]
		public void TestLevelShareClassListsTheZonesAndDownloadsTheFirstIntoDownloadLevels()
		{
			StateFolder();
			WatchedTestLevelShare pHarness = new WatchedTestLevelShare();
			m_game.RunUntil(() => pHarness.m_bDone);

			Assert.Equal(0, pHarness.m_iReturnCode);
			uint[] aPlusScores = { 1000, 1500 };
			for (int i = 1; i <= 2; ++i)
			{
				Assert.True(FileIO.fileExists(ZONE_FOLDER + i + ".phys"));
				Assert.True(FileIO.fileExists(ZONE_FOLDER + i + ".png"));
				Assert.Equal(aPlusScores[i - 1], FileIO.createInstance(ZONE_FOLDER + i + ".dat").readInt());
			}
			Assert.False(FileIO.fileExists(ZONE_FOLDER + "3.phys"));
		}

		/// <summary>
		/// The main menu's Downloads entry is hidden, so the test shows the browse view it would
		/// open; from there the user's path: the zone's row, Report Concern, Send with no comment,
		/// then a typed comment and Send.
		/// </summary>
		[Fact]
		public void ReportConcernSendsTheCommentAndRefusesAnEmptyOne()
		{
			int iReportsBefore = Reports().Length;
			Screens.ToMainMenu(m_game);
			dcBrowseZoneView pBrowse = syveTiaManager.getInstance().DownloadListView;
			ViewManager.getInstance().pushView(pBrowse);
			m_game.RunUntil(() => pBrowse.getZoneCount() > 0);
			Assert.Equal("Small Towers", pBrowse.ZoneInfoArray[0].m_sName);
			Assert.Equal("Demo", pBrowse.ZoneInfoArray[0].m_sCreator);

			// A tap on the first row; the project select then fetches the level's preview, which
			// is waited for so no download outlives the test.
			m_game.Tap(400, 50);
			Assert.Same(syveTiaManager.getInstance().ProjectSelect, m_game.Current);
			itrUIObjectImage pPreview = m_game.Current.getImageByName(elvevioHash.hashValue("m_imgPreview"));
			m_game.RunUntil(() => pPreview.HasTexture && !pPreview.getHidden());

			m_game.Press("m_btReportConcern");
			dcReportConcernView pReport = syveTiaManager.getInstance().ReportConcernView;
			Assert.Same(pReport, m_game.Current);
			itrUIObjectText pWarning = pReport.getTextByName(elvevioHash.hashValue("m_txtWarning"));
			Assert.False(pWarning.getHidden());

			dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
			m_game.Press("m_btSend");
			Assert.Same(pPopup, m_game.Current);
			Assert.Equal(ePopupType.POPUP_FAILED, pPopup.getPopupType());
			m_game.Press("m_btOk");
			Assert.Same(pReport, m_game.Current);
			Assert.Equal(iReportsBefore, Reports().Length);

			// A server's error code (LS_RET_UNKNOWN_ERROR) fails too, and keeps the report screen.
			ViewManager.getInstance().pushView(pPopup, false);
			pReport.requestComplete(-1, new byte[] { 0xFF }, 5u);
			Assert.Equal(ePopupType.POPUP_FAILED, pPopup.getPopupType());
			m_game.Press("m_btOk");
			Assert.Same(pReport, m_game.Current);

			// The phone keyboard of the stand-in reads the comment as one typed line.
			TextReader pConsoleIn = Console.In;
			Console.SetIn(new StringReader("Offensive words on level 2\n"));
			try
			{
				m_game.Tap(400, 250);
				m_game.RunUntil(() => pWarning.getHidden());
			}
			finally
			{
				Console.SetIn(pConsoleIn);
			}

			m_game.Press("m_btSend");
			m_game.RunUntil(() => m_game.Current == pPopup && pPopup.getPopupType() == ePopupType.POPUP_SUCCESS);
			string[] reports = Reports();
			Assert.Equal(iReportsBefore + 1, reports.Length);
			string pszReport = reports[reports.Length - 1];
			Assert.Contains("\"zonename\": \"Small Towers\"", pszReport);
			Assert.Contains("\"creator\": \"Demo\"", pszReport);
			Assert.Contains("\"message\": \"Offensive words on level 2\"", pszReport);

			m_game.Press("m_btOk");
			Assert.Same(syveTiaManager.getInstance().ProjectSelect, m_game.Current);
		}

		/// <summary>
		/// A pack of one level, registered with the downloader as a pack with no files, whose
		/// download the browse view waits for.
		/// </summary>
		private static ZoneInfo pendingPack(dcBrowseZoneView pBrowse, string pszName)
		{
			bool bMax = false;
			ZoneInfo pPack = new ZoneInfo { m_sName = pszName, m_sCreator = "Nobody" };
			pPack.m_iDownloadId = (int)Screens.Field<AsyncLevelDownloader>(pBrowse, "m_pLevelDownloader").downloadZone(pPack, ref bMax, pBrowse);
			pPack.m_iNumLevels = 1;
			Screens.Field<List<ZoneInfo>>(pBrowse, "m_pZoneDownloadIds").Add(pPack);
			return pPack;
		}

		/// <summary>
		/// A pack that ends, its files missing, while the list is fetched anew after a category
		/// change, or after the new list no longer holds it, is refused and no longer pending.
		/// </summary>
		[Fact]
		public void APackThatEndsAfterTheListChangedIsRefused()
		{
			StateFolder();
			Screens.ToMainMenu(m_game);
			dcBrowseZoneView pBrowse = syveTiaManager.getInstance().DownloadListView;
			ViewManager.getInstance().pushView(pBrowse);
			m_game.RunUntil(() => pBrowse.getZoneCount() > 0);
			dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
			List<ZoneInfo> pending = Screens.Field<List<ZoneInfo>>(pBrowse, "m_pZoneDownloadIds");

			pBrowse.categoryPressed(dcBrowseZoneView.eCategory.CATEGORY_NEW);
			ZoneInfo pGone = pendingPack(pBrowse, "Gone");
			ZoneInfo pLost = pendingPack(pBrowse, "Lost");
			pBrowse.zoneDownloadComplete(0, (uint)pGone.m_iDownloadId);
			Assert.Same(pPopup, m_game.Current);
			Assert.Equal(ePopupType.POPUP_FAILED, pPopup.getPopupType());
			m_game.Press("m_btOk");
			pBrowse.zoneDownloadComplete(-404, (uint)pLost.m_iDownloadId);
			Assert.Empty(pending);
			m_game.Press("m_btOk");

			m_game.RunUntil(() => pBrowse.getZoneCount() > 0);
			pGone = pendingPack(pBrowse, "Gone");
			pBrowse.zoneDownloadComplete(0, (uint)pGone.m_iDownloadId);
			Assert.Empty(pending);
			m_game.Press("m_btOk");
			Assert.Same(pBrowse, m_game.Current);
			Screens.ToMainMenu(m_game);
		}
	}
}
