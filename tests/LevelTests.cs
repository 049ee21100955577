using System.IO;
using ELVEVIO;
using Implode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Plays the official level project_1_01 (one storey: two concrete columns, 6 high, at x = -4
	/// and 4 under a steel beam; pass line 6.5 on expert; two normal bombs) and opens the level
	/// editor, through taps as a player makes them.
	/// </summary>
	[Collection("game")]
	public class LevelTests
	{
		internal static readonly Vector2 LEFT_COLUMN = new Vector2(-4.0f, 3.0f);
		internal static readonly Vector2 RIGHT_COLUMN = new Vector2(4.0f, 3.0f);

		private readonly GameFixture m_game;

		public LevelTests(GameFixture game)
		{
			m_game = game;
		}

		private void toMainMenu()
		{
			for (int i = 0; i < 5 && m_game.Current != syveTiaManager.getInstance().MainMenu; ++i)
			{
				m_game.Press("m_btBack");
				m_game.Frames(5);
			}
			Assert.Same(syveTiaManager.getInstance().MainMenu, m_game.Current);
		}

		/// <summary>
		/// From the main menu to zone 1 project 1 on expert; the difficulty is asked on the first
		/// play only.
		/// </summary>
		internal void startProjectOne()
		{
			dcCommon common = syveTiaManager.getInstance().GetCommon();
			bool bFirstPlay = syveTiaManager.getInstance().ShowChooseDifficulty;
			if (!bFirstPlay)
			{
				common.Difficulty = dcCommon.eDifficulty.DIFFICULTY_EXPERT;
			}
			m_game.Press("m_btPlay");
			Assert.Same(syveTiaManager.getInstance().ProjectSelect, m_game.Current);
			m_game.Press("m_btProj1");
			m_game.Press("m_btPlay");
			if (bFirstPlay)
			{
				Assert.Same(syveTiaManager.getInstance().GenericPopupView, m_game.Current);
				Assert.Equal(ePopupType.POPUP_CHOOSE_DIFFICULTY, syveTiaManager.getInstance().GenericPopupView.getPopupType());
				m_game.Press("m_btExpert");
			}
			m_game.RunUntil(() => PhysicsView.getInstance().m_pCurrentLevel != null && PhysicsView.getInstance().isNormalState() && m_game.Current == PhysicsView.getInstance());
			Assert.Equal(elvevioHash.hashValue("project_1_01.phys"), PhysicsView.getInstance().getLevelHash());
			Assert.Equal(dcCommon.eDifficulty.DIFFICULTY_EXPERT, common.Difficulty);

			// A replay starts from the bombs placed last time; they go back to stock first.
			if (common.BombCount1 < common.InitialBomb1Count)
			{
				tapHud("RemoveBombs");
				m_game.Press("m_btOk");
				m_game.Frames(60);
			}
			Assert.Equal(2, common.BombCount1);
		}

		internal void tapHud(string pszButton)
		{
			itrUIObjectButton pButton = syveTiaManager.getInstance().GetHudView().getButtonByName(elvevioHash.hashValue(pszButton));
			Assert.NotNull(pButton);
			m_game.Tap(800 - pButton.getPosition().Y, 480 - pButton.getPosition().X);
		}

		/// <summary>
		/// Drags a bomb from the bomb button onto the world point, on the landscape screen the
		/// level's camera shows (48 x 28.8 units at zoom 1).
		/// </summary>
		internal void placeBomb(Vector2 vWorld)
		{
			itlCamera camera = PhysicsView.getInstance().m_pCurrentLevel.GetCamera();
			float fScale = 800.0f / 48.0f / camera.m_fCameraZoom;
			itrUIObjectButton pBomb = syveTiaManager.getInstance().GetHudView().getButtonByName(elvevioHash.hashValue("BombNormal"));
			m_game.Drag(800 - pBomb.getPosition().Y, 480 - pBomb.getPosition().X,
				400 + (vWorld.X - camera.m_viewCenter.X) * fScale, 240 - (vWorld.Y - camera.m_viewCenter.Y) * fScale);
		}

		/// <summary>
		/// Detonates and runs the level until its verdict popup is up.
		/// </summary>
		internal void detonate()
		{
			tapHud("Detonate");
			dcCommon common = syveTiaManager.getInstance().GetCommon();
			m_game.RunUntil(() => common.WinState != dcCommon.eWinState.WIN_STATE_NONE && m_game.Current != PhysicsView.getInstance(), 900);
			m_game.Frames(30);
			// In the trial an achievement brings the upsell over the verdict.
			if (m_game.Current == syveTiaManager.getInstance().UpsellPopup)
			{
				m_game.Press("m_btLater");
			}
		}

		/// <summary>
		/// Holds a finger on the sky, puts a second one down iDelayMS later and lifts both;
		/// returns whether the HUD took the two fingers as a pinch.
		/// </summary>
		private static bool secondFingerIsPinch(int iDelayMS)
		{
			bool bValid = false;
			PhysicsView.getInstance().HandleInputBegan(new TouchCollection(new[] { new TouchLocation(901, TouchLocationState.Pressed, new Vector2(300, 40)) }), ref bValid);
			System.Threading.Thread.Sleep(iDelayMS);
			PhysicsView.getInstance().HandleInputBegan(new TouchCollection(new[] { new TouchLocation(902, TouchLocationState.Pressed, new Vector2(500, 40)) }), ref bValid);
			bool bPinch = Screens.Field<bool>(syveTiaManager.getInstance().GetHudView(), "m_bSecondTouchValid");
			PhysicsView.getInstance().HandleInputEnd(new TouchCollection(new[] { new TouchLocation(901, TouchLocationState.Released, new Vector2(300, 40)), new TouchLocation(902, TouchLocationState.Released, new Vector2(500, 40)) }));
			return bPinch;
		}

		/// <summary>
		/// A bomb made for a level's actor record and dropped before it is loaded.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void dropUnloadedBomb()
		{
			Assert.NotNull(syveTiaManager.getInstance().AddAiActor((int)dcMessageTypes.ReceiverTypes.RT_BOMB, PhysicsView.getInstance().m_pCurrentLevel));
		}

		private static dcSaveGame.dcSaveLevel savedProjectOne()
		{
			dcSaveGame save = dcSaveGame.createInstance();
			Assert.True(save.Load("dc_savegame.dat"));
			return save.UnlockLevel(elvevioHash.hashValue("project_1_01.phys"));
		}

		[Fact]
		public void ZoneOneProjectOneBroughtBelowThePassLineIsClearedAndTheRecordsShowIt()
		{
			toMainMenu();
			startProjectOne();
			dcCommon common = syveTiaManager.getInstance().GetCommon();

			placeBomb(LEFT_COLUMN);
			placeBomb(RIGHT_COLUMN);
			Assert.Equal(0, common.BombCount1);
			detonate();

			Assert.Equal(dcCommon.eWinState.WIN_STATE_CLEARED, common.WinState);
			Assert.Same(syveTiaManager.getInstance().ClearedView, m_game.Current);
			Assert.True(common.m_fBuildingHeight < common.m_fPassHeight);
			Assert.True(common.LevelScore >= common.LevelParPayout);

			dcSaveGame.dcSaveLevel saved = savedProjectOne();
			Assert.Equal((int)dcSaveGame.eLevelStates.LEVEL_COMPLETE, saved.levelState);
			Assert.Equal(common.LevelScore, saved.highestScoreAchieved);
			Assert.Equal((int)dcCommon.eDemolitionGrade.DEMOLITION_GRADE_S, saved.levelGrade);

			m_game.Press("m_btProjectSelect");
			m_game.RunUntil(() => m_game.Current == syveTiaManager.getInstance().ProjectSelect);
			m_game.Press("m_btRecords");
			Assert.Same(syveTiaManager.getInstance().RecordsView, m_game.Current);
			itrUIObjectText pPayout = m_game.Current.getTextByName(elvevioHash.hashValue("m_txtPayoutScore"));
			Assert.Equal(common.convertToDollarString(saved.highestScoreAchieved), pPayout.getString());
			toMainMenu();
		}

		[Fact]
		public void AStoreyLeftOnOneColumnStaysAboveThePassLineAndFails()
		{
			toMainMenu();
			startProjectOne();
			dcCommon common = syveTiaManager.getInstance().GetCommon();
			Assert.Equal(6.5f, common.m_fPassHeight);
			int iSavedScore = savedProjectOne().highestScoreAchieved;

			// A touch held 100 ms on the sky is timed in seconds.
			bool bValid = false;
			PhysicsView.getInstance().HandleInputBegan(new TouchCollection(new[] { new TouchLocation(900, TouchLocationState.Pressed, new Vector2(400, 40)) }), ref bValid);
			System.Threading.Thread.Sleep(100);
			PhysicsView.getInstance().HandleInputEnd(new TouchCollection(new[] { new TouchLocation(900, TouchLocationState.Released, new Vector2(400, 40)) }));
			Assert.InRange(PhysicsView.getInstance().TouchTimeStampDiff, 0.09f, 1.0f);

			// A second finger within half a second of the first makes a pinch, a later one not.
			Assert.True(secondFingerIsPinch(0));
			Assert.False(secondFingerIsPinch(600));

			// The magnifier draws each frame's crop into the one texture it keeps.
			dcMagnifyingGlassView pGlass = syveTiaManager.getInstance().MagnifyingGlassView;
			pGlass.setScaledViewInfo(175, 175, 100, 100);
			pGlass.GenerateScaledViewAndRender();
			Texture pCrop = MainApp.getInstance.getHudEffect.Texture;
			pGlass.GenerateScaledViewAndRender();
			Assert.Same(pCrop, MainApp.getInstance.getHudEffect.Texture);

			// A message sent with a delay reaches the bomb once the delay has run: the bomb on
			// the right column comes off it half a second later, then goes back to stock.
			placeBomb(RIGHT_COLUMN);
			itlPhysicsLevel pLevel = PhysicsView.getInstance().m_pCurrentLevel;
			itlAiActor pBomb = pLevel.GetActorManager().GetActorsFromType((int)dcMessageTypes.ReceiverTypes.RT_BOMB).Find(b => b.GetBody() != null);
			pLevel.GetMessageDispatcher().DispatchMessage(0.5f, -1, pBomb.UniqueId, -1, -1, (int)dcMessageTypes.General.DETACH, null, 0);
			m_game.Frames(10);
			Assert.NotNull(pBomb.GetBody());
			m_game.Frames(30);
			Assert.Null(pBomb.GetBody());
			pLevel.GetMessageDispatcher().DispatchMessage(0, -1, pBomb.UniqueId, -1, -1, (int)dcMessageTypes.General.ATTACH, null, 0);
			m_game.Frames(60);
			Assert.Equal(2, common.BombCount1);

			// A bomb dropped before it is loaded is collected without harm.
			dropUnloadedBomb();
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();

			placeBomb(LEFT_COLUMN);
			detonate();

			Assert.Equal(dcCommon.eWinState.WIN_STATE_FAIL_HEIGHT, common.WinState);
			Assert.Same(syveTiaManager.getInstance().FailedView, m_game.Current);
			Assert.True(common.m_fBuildingHeight > 7.5f);
			Assert.Equal(iSavedScore, savedProjectOne().highestScoreAchieved);

			m_game.Press("m_btProjectSelect");
			m_game.RunUntil(() => m_game.Current == syveTiaManager.getInstance().ProjectSelect);
			toMainMenu();
		}

		[Fact]
		public void TheEditorOfANewCustomProjectOpensOnTheFirstTemplate()
		{
			toMainMenu();
			TextReader console = System.Console.In;
			Guide.IsTrialMode = false;
			try
			{
				m_game.Press("m_btPlayCustom");
				Assert.Same(syveTiaManager.getInstance().ProjectSelect, m_game.Current);
				m_game.Press("m_btCreate");
				Assert.IsType<dcZoneNamePopup>(m_game.Current);
				// The zone name box opens the keyboard, which reads a line from the console.
				StringReader name = new StringReader("Test zone\n");
				System.Console.SetIn(name);
				m_game.Tap(395, 225);
				m_game.RunUntil(() => name.Peek() == -1);
				m_game.Frames(5);
				m_game.Press("m_btOk");
				Assert.Same(syveTiaManager.getInstance().ProjectSelect, m_game.Current);

				m_game.Press("m_btProj1");
				m_game.Press("m_btEditor");
				m_game.RunUntil(() => PhysicsView.getInstance().m_pCurrentLevel != null && PhysicsView.getInstance().isNormalState() && m_game.Current != PhysicsView.getInstance());
				Assert.Equal(syveTiaManager.eGameMode.GAME_MODE_EDITOR, syveTiaManager.getInstance().GameMode);
				Assert.Equal(elvevioHash.hashValue("template_a_1.phys"), PhysicsView.getInstance().getLevelHash());
				Assert.Contains(PhysicsView.getInstance().m_pCurrentLevel.ListOfRegions, r => r.Name == elvevioHash.hashValue("grid"));
				Assert.Equal(ePopupType.POPUP_EDITOR_TUTORIAL_WELCOME, syveTiaManager.getInstance().GenericPopupView.getPopupType());
				// All four edges of the grid are drawn.
				dcBehindPhysicsHud pGrid = syveTiaManager.getInstance().BehindPhysicsHud;
				Assert.All(new[] { "m_pLeftGridImg", "m_pRightGridImg", "m_pTopGridImg", "m_pBottomGridImg" }, f => Assert.True(Screens.Field<itrUIObjectImage>(pGrid, f).HasTexture));

				// No tutorial; leave the editor without keeping the project.
				m_game.Press("m_btCancel");
				Assert.Same(PhysicsView.getInstance(), m_game.Current);
				tapHud("m_btMenu");
				m_game.Press("m_btDiscardChanges");
				m_game.Press("m_btOk");
				m_game.RunUntil(() => m_game.Current == syveTiaManager.getInstance().ProjectSelect);
				toMainMenu();
			}
			finally
			{
				Guide.IsTrialMode = true;
				System.Console.SetIn(console);
			}
		}
	}
}
