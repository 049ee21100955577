/*
 * Covers the records screens and the leaderboard. It seeds the save with two cleared zone 1
 * projects instead of playing levels. One test reads the records summary and a per-project row,
 * then clears data and checks that both the screens and the stored dc_savegame.dat are reset. The
 * other shows the upsell in trial mode and a successful submission once Guide.IsTrialMode is
 * false. It restores trial mode and the save afterwards, since later tests share the game.
 */
using ELVEVIO;
using Implode;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;
using static Tests.Screens;

namespace Tests
{
	[Collection("game")]
	public class RecordsTests
	{
		private readonly GameFixture m_game;

		public RecordsTests(GameFixture game)
		{
			m_game = game;
		}

		/// <summary>
		/// Zone 1's first two projects cleared for $1,000 and $2,000, the first with an A+, as
		/// the level's verdict records them.
		/// </summary>
		private static void ClearTwoProjects()
		{
			dcSaveGame save = Manager.GetCommon().m_pSaveGame;
			for (int i = 1; i <= 2; ++i)
			{
				// Level ids are hashes of the file names, here project_1_01.phys and
				// project_1_02.phys. UnlockLevel returns the record the lines below fill in.
				dcSaveGame.dcSaveLevel level = save.UnlockLevel(elvevioHash.hashValue("project_1_0" + i + ".phys"));
				level.levelState = (int)dcSaveGame.eLevelStates.LEVEL_COMPLETE;
				level.highestScoreAchieved = 1000 * i;
				// DEMOLITION_GRADE_S is what the screens show as A+, so project 1-1 counts as the
				// one A+.
				level.levelGrade = i == 1 ? (int)dcCommon.eDemolitionGrade.DEMOLITION_GRADE_S : (int)dcCommon.eDemolitionGrade.DEMOLITION_GRADE_A;
			}
			// The totals are recomputed from the level records before the save is written.
			save.calculateScoreInfo();
			Manager.SaveGameData();
		}

		private void OpenRecords()
		{
			ToMainMenu(m_game);
			m_game.Press("m_btPlay");
			m_game.Press("m_btRecords");
			Assert.Same(Manager.RecordsView, m_game.Current);
		}

		[Fact]
		public void RecordsShowTheProgressAndClearDataErasesIt()
		{
			ClearTwoProjects();
			OpenRecords();
			dcRecordsMainView records = Manager.RecordsView;
			// Two cleared projects, one at A+, and a payout of 1,000 + 2,000 = $3,000.
			Assert.Equal(new[] { "2", "1", "$3,000", "Player" }, new[] { Text(records, "m_txtSuccessScore"), Text(records, "m_txtAPlusScore"), Text(records, "m_txtPayoutScore"), Text(records, "m_txtGamertag") });
			m_game.Press("m_btMyRecords");
			dcMyRecordsView myRecords = Manager.MyRecordsView;
			Assert.Same(myRecords, m_game.Current);
			Assert.True(Hidden(myRecords, "m_txtNoHighscores"));
			Assert.Equal("Payout: $3,000", Field<itrUIObjectText>(myRecords, "m_pTxtPayoutLabel").getString());
			// Rows are 20 pixels apart, so each project's row keeps to one line.
			itrUIObjectText row = Field<System.Collections.Generic.List<itrUIObjectText>>(myRecords, "m_pProjectLabels")[0];
			Assert.Equal("Project 1-1: $1,000, Grade A+", row.getString());
			Assert.InRange(row.getRenderHeight(), 1, 20);

			m_game.Press("m_btClearData");
			Assert.Same(Manager.GenericPopupView, m_game.Current);
			Assert.Equal("Clear all your records? This can't be undone.", Text(Manager.GenericPopupView, "m_txtDescription"));
			// Confirming erases the records, so the no-highscores label shows again and the
			// summary reads zero.
			m_game.Press("m_btOk");
			Assert.Same(myRecords, m_game.Current);
			Assert.False(Hidden(myRecords, "m_txtNoHighscores"));
			m_game.Press("m_btBack");
			Assert.Equal(new[] { "0", "0", "$0" }, new[] { Text(records, "m_txtSuccessScore"), Text(records, "m_txtAPlusScore"), Text(records, "m_txtPayoutScore") });
			// What is stored is erased too.
			Assert.True(Manager.GetCommon().m_pSaveGame.Load("dc_savegame.dat"));
			Assert.Equal(0, Manager.GetCommon().m_pSaveGame.m_iTotalPayout);
			// A fresh save still has zone 1 unlocked, so the count is 1, not 0.
			Assert.Equal(1, Manager.GetCommon().m_pSaveGame.getZoneUnlockCount());
			ToMainMenu(m_game);
		}

		[Fact]
		public void LeaderboardsBrowseAndSubmitOnlyInTheFullGame()
		{
			ToMainMenu(m_game);
			m_game.Press("m_btLeaderboards");
			OnlineLeaderboardView board = Manager.OnlineLeaderboardView;
			Assert.Same(board, m_game.Current);
			Assert.Equal("Name", Text(board, "m_txtName"));
			// Before any submission the board is empty and shows its no-highscores label.
			Assert.False(Hidden(board, "m_txtNoHighscores"));

			ClearTwoProjects();
			OpenRecords();
			m_game.Press("m_btSubmit");
			// In trial mode Submit opens the upsell instead of sending.
			Assert.Same(Manager.UpsellPopup, m_game.Current);
			Assert.Equal("Submitting scores needs the full game.", Text(Manager.UpsellPopup, "m_txtDescription"));
			m_game.Press("m_btLater");
			Assert.Same(Manager.RecordsView, m_game.Current);

			// The finally block puts trial mode back and resets the save, because both are shared
			// with the other tests.
			Guide.IsTrialMode = false;
			try
			{
				m_game.Press("m_btSubmit");
				Assert.Equal(ePopupType.POPUP_SUBMISSION_SUCCESSFUL, Manager.GenericPopupView.getPopupType());
				m_game.Press("m_btOk");
				m_game.Press("m_btLeaderboards");
				Assert.Same(board, m_game.Current);
				Assert.True(Hidden(board, "m_txtNoHighscores"));
				// The single submitted entry ranks first, with the seeded $3,000 payout.
				Assert.Equal("1", Field<System.Collections.Generic.List<itrUIObjectText>>(board, "m_pRankLabels")[0].getString());
				Assert.Equal("Player", Field<System.Collections.Generic.List<itrUIObjectText>>(board, "m_pNameLabels")[0].getString());
				Assert.Equal("$3,000", Field<System.Collections.Generic.List<itrUIObjectText>>(board, "m_pPayoutLabels")[0].getString());
			}
			finally
			{
				Guide.IsTrialMode = true;
				Manager.ResetSaveData();
			}
			ToMainMenu(m_game);
		}
	}
}
