/*
 * Plays levels of zone 1 through the shared fixture's taps to check the pause and exit menus over
 * a level and the failed, cleared and notification screens after it. It reuses LevelTests' helpers
 * for starting project 1, dragging bombs and detonating, and adds its own waits for a level to be
 * playing and for the way back to the project select. The game runs once for the whole collection,
 * so each test starts and ends on the main menu. The second test resets the save data before it
 * starts and again in a finally, so the clears and the zone 2 unlock it makes don't carry over.
 */
using ELVEVIO;
using Implode;
using Microsoft.Xna.Framework;
using Xunit;
using static Tests.Screens;

namespace Tests
{
	/// <summary>
	/// The menus over a level of zone 1 (pause and exit) and the verdict screens after it
	/// (failed, cleared, the notification), through taps, with LevelTests' own way of playing.
	/// </summary>
	[Collection("game")]
	public class InLevelMenuTests
	{
		private readonly GameFixture m_game;
		private readonly LevelTests m_level;

		public InLevelMenuTests(GameFixture game)
		{
			m_game = game;
			// Built by hand on the same fixture, so its helpers tap the same running game as this
			// class.
			m_level = new LevelTests(game);
		}

		/// <summary>
		/// Waits up to the fixture's default 300 frames for a level to be loaded, in its normal
		/// state and on screen, then checks that it is the named level and that it is not paused.
		/// </summary>
		private void runUntilPlaying(string pszLevel)
		{
			m_game.RunUntil(() => PhysicsView.getInstance().m_pCurrentLevel != null && PhysicsView.getInstance().isNormalState() && m_game.Current == PhysicsView.getInstance());
			Assert.Equal(elvevioHash.hashValue(pszLevel), PhysicsView.getInstance().getLevelHash());
			Assert.False(Manager.GetCommon().Paused);
		}

		/// <summary>
		/// Needs a level on screen: Back opens the exit menu, whose project select button asks for
		/// confirmation before the project select is reached.
		/// </summary>
		private void quitToProjectSelect()
		{
			ViewManager.getInstance().onDeviceButtonBack();
			m_game.Frames(1);
			m_game.Press("m_btProjectSelect");
			Assert.Equal(ePopupType.POPUP_CONFIRM_EXIT_GAMEPLAY, Manager.GenericPopupView.getPopupType());
			m_game.Press("m_btOk");
			m_game.RunUntil(() => m_game.Current == Manager.ProjectSelect);
		}

		/// <summary>
		/// Replay closes the verdict once the replay has loaded, sets the bombs off by itself and
		/// ends on the same verdict.
		/// </summary>
		private void replay(itrBaseView verdict)
		{
			// Read before Replay so the verdict after the replay can be compared with it.
			dcCommon.eWinState eVerdict = Manager.GetCommon().WinState;
			m_game.Press("m_btReplay");
			m_game.RunUntil(() => m_game.Current == PhysicsView.getInstance());
			// The detonation is already under way without a Detonate tap, so the replay sets the
			// bombs off itself.
			Assert.NotEqual(syveTiaManager.eDetonateState.DEMOLITION_DETONATE_STATE_NONE, Manager.DetonateState);
			// 900 frames, the same limit detonate gives a level to reach its verdict.
			m_game.RunUntil(() => m_game.Current == verdict, 900);
			Assert.Equal(eVerdict, Manager.GetCommon().WinState);
		}

		[Fact]
		public void PauseAndExitMenusResumeOpenTheirScreensGoOnAndQuitToProjectSelect()
		{
			ToMainMenu(m_game);
			m_level.startProjectOne();

			m_level.tapHud("Pause");
			Assert.Same(Manager.PauseView, m_game.Current);
			Assert.True(Manager.GetCommon().Paused);
			m_game.Press("m_btResume");
			Assert.Same(PhysicsView.getInstance(), m_game.Current);
			Assert.False(Manager.GetCommon().Paused);

			// The same pause menu also leads to the options and back, and a cancelled exit
			// confirmation returns to it.
			m_level.tapHud("Pause");
			m_game.Press("m_btOptions");
			Assert.Same(Manager.OptionsView, m_game.Current);
			m_game.Press("m_btBack");
			Assert.Same(Manager.PauseView, m_game.Current);
			m_game.Press("m_btProjectSelect");
			Assert.Equal(ePopupType.POPUP_CONFIRM_EXIT_GAMEPLAY, Manager.GenericPopupView.getPopupType());
			m_game.Press("m_btCancel");
			Assert.Same(Manager.PauseView, m_game.Current);
			// Next project goes straight from the pause menu to project 2 of the zone.
			m_game.Press("m_btNextProject");
			runUntilPlaying("project_1_02.phys");

			// Back in a level opens the exit menu.
			ViewManager.getInstance().onDeviceButtonBack();
			m_game.Frames(1);
			Assert.Same(Manager.ExitGameView, m_game.Current);
			m_game.Press("m_btResume");
			Assert.Same(PhysicsView.getInstance(), m_game.Current);
			ViewManager.getInstance().onDeviceButtonBack();
			m_game.Frames(1);
			// Each screen opened from the exit menu closes with the device Back button and returns
			// to the exit menu, not to the level.
			foreach ((string pszButton, itrBaseView view) in new (string, itrBaseView)[] {
				("m_btLeaderboards", Manager.OnlineLeaderboardView), ("m_btOptions", Manager.OptionsView), ("m_btAchievements", Manager.AchievementsView) })
			{
				m_game.Press(pszButton);
				Assert.Same(view, m_game.Current);
				ViewManager.getInstance().onDeviceButtonBack();
				m_game.Frames(1);
				Assert.Same(Manager.ExitGameView, m_game.Current);
			}
			// Resume first, because quitToProjectSelect starts by sending Back from the playing
			// level.
			m_game.Press("m_btResume");
			quitToProjectSelect();
			ToMainMenu(m_game);
		}

		/// <summary>
		/// From fresh progress: project 1 fails with one bomb, then is cleared with both; project
		/// 10 is cleared, and cleared again as the zone's seventh clear, which unlocks zone 2.
		/// </summary>
		[Fact]
		public void FailedAndClearedScreensReplayRetryAndGoOnToTheNextProjectAndZone()
		{
			ToMainMenu(m_game);
			Manager.ResetSaveData();
			try
			{
				dcCommon common = Manager.GetCommon();
				m_level.startProjectOne();
				// One bomb on the left column only leaves the building above the pass line.
				m_level.placeBomb(LevelTests.LEFT_COLUMN);
				m_level.detonate();
				Assert.Same(Manager.FailedView, m_game.Current);
				replay(Manager.FailedView);
				// Retry starts again from the bombs placed before the detonation.
				m_game.Press("m_btRetry");
				runUntilPlaying("project_1_01.phys");
				Assert.Equal(dcCommon.eWinState.WIN_STATE_NONE, common.WinState);
				// One of the two bombs is still placed after the retry, so one stays in stock.
				Assert.Equal(1, common.BombCount1);

				// With the left bomb kept from before the retry, this second bomb brings both
				// columns down.
				m_level.placeBomb(LevelTests.RIGHT_COLUMN);
				m_level.detonate();
				dcClearedPopupView cleared = Manager.ClearedView;
				Assert.Same(cleared, m_game.Current);
				string pszPayout = common.convertToDollarString(common.LevelScore);
				Assert.Equal(new[] { "DEMOLITION COMPLETE", "High score", pszPayout, "A+" },
					new[] { Text(cleared, "m_txtTitle"), Text(cleared, "m_txtMessage"), Text(cleared, "m_txtPayout"), Text(cleared, "m_txtGrade") });
				Assert.True(cleared.getButtonByName(elvevioHash.hashValue("m_btNextZone")).getHidden());
				replay(cleared);
				Assert.Equal(pszPayout, Text(cleared, "m_txtPayout"));
				m_game.Press("m_btNext");
				runUntilPlaying("project_1_02.phys");

				quitToProjectSelect();
				m_game.Press("m_btProj10");
				m_game.Press("m_btPlay");
				runUntilPlaying("project_1_10.phys");
				// Two storeys of two columns, 10 high.
				foreach (Vector2 vColumn in new[] { new Vector2(-4, 5), new Vector2(4, 5), new Vector2(-4, 17), new Vector2(4, 17) })
				{
					// One bomb for each of the four columns, at half of each storey's height.
					m_level.placeBomb(vColumn);
				}
				m_level.detonate();
				Assert.Same(cleared, m_game.Current);
				// Zone 2 is still locked after two clears.
				Assert.True(cleared.getButtonByName(elvevioHash.hashValue("m_btNextZone")).getHidden());
				m_game.Press("m_btRetry");
				runUntilPlaying("project_1_10.phys");
				// All four bombs stay placed after the retry, so none are left in stock.
				Assert.Equal(0, common.BombCount1);

				// Projects 2 to 6 are marked complete directly in the save; with projects 1 and
				// 10, the next clear makes seven completed projects in the zone.
				for (int i = 2; i <= 6; ++i)
				{
					common.m_pSaveGame.UnlockLevel(elvevioHash.hashValue("project_1_0" + i + ".phys")).levelState = (int)dcSaveGame.eLevelStates.LEVEL_COMPLETE;
				}
				m_level.detonate();
				// The notification comes up first and goes back to the cleared screen when closed.
				dcNotificationPopup notification = Manager.NotificationPopup;
				Assert.Same(notification, m_game.Current);
				Assert.Equal(new[] { "Zone Unlocked", "A new zone is unlocked." }, new[] { Text(notification, "m_txtTitle"), Text(notification, "m_txtDescription") });
				m_game.Press("m_btClose");
				Assert.Same(cleared, m_game.Current);
				Assert.Equal("Zone unlocked", Text(cleared, "m_txtMessage"));
				Assert.False(cleared.getButtonByName(elvevioHash.hashValue("m_btNextZone")).getHidden());
				m_game.Press("m_btNextZone");
				runUntilPlaying("project_2_01.phys");
				Assert.Equal(2, common.CurrentOfficialZone);

				quitToProjectSelect();
				m_game.Press("m_btPrevZone");
				ToMainMenu(m_game);
			}
			finally
			{
				// Progress is reset even when an assertion fails, so other tests in the collection
				// start fresh.
				Manager.ResetSaveData();
			}
		}
	}
}
