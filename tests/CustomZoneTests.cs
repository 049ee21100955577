/*
 * Drives the custom-zone screens through the shared game fixture, pressing named buttons and using
 * the Editor helpers, then checks the zone manager, files and popups. Each test turns trial mode
 * off and sets it back to true in a finally block. The first test also puts back Console.In, which
 * TypeZoneName replaces. The second adds a downloaded zone, and a custom one only if none exists,
 * and removes what it added in its finally block.
 */
using System;
using System.IO;
using ELVEVIO;
using Implode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;
using static Tests.Editor;

namespace Tests
{
	/// <summary>
	/// Custom zones, in the full game (the test sets it; the trial shows the upsell).
	/// </summary>
	[Collection("game")]
	public class CustomZoneTests
	{
		private const string ZONE = "Zone Eleven";

		private readonly GameFixture m_game;

		public CustomZoneTests(GameFixture game)
		{
			m_game = game;
		}

		/// <summary>
		/// An empty name is refused; the zone gets a one-column project saved from the editor,
		/// which is played on expert to a cleared verdict and its score; then the project and the
		/// zone are deleted.
		/// </summary>
		[Fact]
		public void ACustomZoneIsNamedFilledPlayedAndDeleted()
		{
			Screens.ToMainMenu(m_game);
			// Kept because TypeZoneName installs its own reader as Console.In; the finally block
			// restores this one.
			TextReader console = Console.In;
			Guide.IsTrialMode = false;
			try
			{
				// The custom zone count before the test, compared after the refused empty name and
				// again after the zone is deleted, so the test leaves the count as it found it.
				int iZones = Manager.ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
				m_game.Press("m_btPlayCustom");
				m_game.Press("m_btCreate");
				// Ok with the name box still empty is refused with a popup, and that popup's Ok
				// returns to the name popup.
				m_game.Press("m_btOk");
				Assert.Equal(ePopupType.POPUP_CANT_ADD_ZONE_NO_NAME, Manager.GenericPopupView.getPopupType());
				Assert.Equal("That zone name is not valid.", Screens.Text(Manager.GenericPopupView, "m_txtDescription"));
				m_game.Press("m_btOk");
				Assert.IsType<dcZoneNamePopup>(m_game.Current);
				Assert.Equal(iZones, Manager.ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM));

				TypeZoneName(m_game, ZONE);
				m_game.Press("m_btOk");
				Assert.Same(Manager.ProjectSelect, m_game.Current);
				Assert.Equal(ZONE, Screens.Text(m_game.Current, "m_txtCreator"));
				Assert.True(FileIO.directoryExists("EditorLevels\\custom_" + ZONE));

				// A column of 16 standing 6 above the ground, kept with the editor menu.
				OpenProjectOne(m_game);
				Editor.Drag(m_game, new Vector2(0, 6), new Vector2(0, 22));
				TapHud(m_game, "m_btMenu");
				m_game.Press("m_btKeepChanges");
				Assert.Equal(ePopupType.POPUP_EDITOR_SAVE_LEVEL, Manager.GenericPopupView.getPopupType());
				m_game.Press("m_btOk");
				m_game.RunUntil(() => m_game.Current == Manager.ProjectSelect, 600);
				Assert.True(FileIO.fileExists(LevelFile(ZONE, 0)));

				// Played on expert the column falls to the ground and its bomb cuts it below the
				// pass line.
				dcCommon common = Manager.GetCommon();
				// With no difficulty chooser the difficulty is set directly; otherwise Play opens
				// a popup, answered with Expert below.
				if (!Manager.ShowChooseDifficulty)
				{
					common.Difficulty = dcCommon.eDifficulty.DIFFICULTY_EXPERT;
				}
				m_game.Press("m_btPlay");
				if (m_game.Current == Manager.GenericPopupView)
				{
					m_game.Press("m_btExpert");
				}
				// Waits until the level has loaded, is in its normal state and the physics view is
				// current before the bomb is placed.
				m_game.RunUntil(() => PhysicsView.getInstance().m_pCurrentLevel != null && PhysicsView.getInstance().isNormalState() && m_game.Current == PhysicsView.getInstance());
				Assert.Equal(dcCommon.eLevelType.LEVEL_TYPE_CUSTOM, common.LevelType);
				PlaceBomb(m_game, new Vector2(0, 10));
				Detonate(m_game);
				Assert.Equal(dcCommon.eWinState.WIN_STATE_CLEARED, common.WinState);
				Assert.Same(Manager.ClearedView, m_game.Current);
				m_game.Press("m_btProjectSelect");
				m_game.RunUntil(() => m_game.Current == Manager.ProjectSelect);
				// The zone is looked up with CurrentCustomZone less one; its first project must
				// hold the score just reached.
				dcCustomZone pZone = Manager.ZoneManager.getCustomZone(common.CurrentCustomZone - 1);
				Assert.Equal(ZONE, pZone.getDisplayName());
				Assert.Equal(common.LevelScore, pZone.getLevelScore(0));
				Assert.Equal("Best demolition: " + common.convertToDollarString(common.LevelScore), Screens.Text(m_game.Current, "m_txtBestDemolition"));

				m_game.Press("m_btEdit");
				// Deletes the first project: after the popup's Ok its level file is gone and the
				// zone holds no levels.
				m_game.Press("m_btDelete1");
				Assert.Equal(ePopupType.POPUP_DELETE_PROJECT, Manager.GenericPopupView.getPopupType());
				m_game.Press("m_btOk");
				Assert.False(FileIO.fileExists(LevelFile(ZONE, 0)));
				Assert.Equal(0, pZone.getLevelCount());

				// Deletes the zone itself, which removes its EditorLevels folder.
				m_game.Press("m_btDelete");
				Assert.Equal(ePopupType.POPUP_DELETE_ZONE, Manager.GenericPopupView.getPopupType());
				m_game.Press("m_btOk");
				Assert.False(FileIO.directoryExists("EditorLevels\\custom_" + ZONE));
				Assert.Equal(iZones, Manager.ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM));
				Screens.ToMainMenu(m_game);
			}
			finally
			{
				Guide.IsTrialMode = true;
				Console.SetIn(console);
			}
		}

		/// <summary>
		/// Next on the last downloaded zone goes round to the first custom zone.
		/// </summary>
		[Fact]
		public void NextOnTheLastDownloadedZoneGoesBackToTheCustomZones()
		{
			Screens.ToMainMenu(m_game);
			Guide.IsTrialMode = false;
			dcZoneManager zones = Manager.ZoneManager;
			// A custom zone is added only when none exists, so Next past the downloaded zones has
			// one to reach; the flag lets the finally block remove only that one.
			bool bAddedCustom = zones.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM) == 0;
			if (bAddedCustom)
			{
				zones.addZone("Zone Wrap", "Player");
			}
			dcCustomZone pDownloaded = dcCustomZone.createInstance("Wrap", "Demo", dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
			pDownloaded.addNewLevel(0);
			zones.addDownloadedZone(pDownloaded);
			dcCommon common = Manager.GetCommon();
			try
			{
				m_game.Press("m_btPlayCustom");
				// Next is pressed until the downloaded list shows, at most 20 times, so a missing
				// list fails the assertion below instead of looping forever.
				for (int i = 0; i < 20 && common.CustomLevelType != dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD; ++i)
				{
					m_game.Press("m_btNextZone");
				}
				Assert.Equal(0, Manager.ProjectSelect.getZoneDisplayed());
				// One Next per downloaded zone steps past the last of them and round to the custom
				// list.
				for (int i = 0; i < zones.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED); ++i)
				{
					m_game.Press("m_btNextZone");
				}
				Assert.Equal(dcCommon.eLevelType.LEVEL_TYPE_CUSTOM, common.CustomLevelType);
				Assert.Equal(1, Manager.ProjectSelect.getZoneDisplayed());
				Assert.Same(Manager.ProjectSelect, m_game.Current);
				Screens.ToMainMenu(m_game);
			}
			finally
			{
				Guide.IsTrialMode = true;
				// Runs even when an assertion fails, so the fixture shared by the "game"
				// collection is left without this test's zones.
				zones.deleteZone(zones.getZoneIndex("Demo", "Wrap", dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED), dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
				if (bAddedCustom)
				{
					zones.deleteZone(zones.getZoneIndex("Player", "Zone Wrap"));
				}
			}
		}
	}
}
