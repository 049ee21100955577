using System;
using System.Collections.Generic;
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
	/// The level editor, in the full game (the test sets it), and the checks it makes
	/// before a level is tested or saved.
	/// </summary>
	[Collection("game")]
	public class EditorTests
	{
		private readonly GameFixture m_game;

		public EditorTests(GameFixture game)
		{
			m_game = game;
		}

		private static dcLevelEditor LE
		{
			get { return Manager.LevelEditor; }
		}

		/// <summary>
		/// Swipes a page of the bomb chooser (built on the layout image named) one page on.
		/// </summary>
		private void swipeBombPage(string pszImage)
		{
			Vector2 place = m_game.Current.getImageByName(elvevioHash.hashValue(pszImage)).getPosition();
			Vector2 at = new Vector2(800 - place.Y, 480 - place.X);
			m_game.Drag(at.X + 40, at.Y, at.X - 40, at.Y, 4);
			m_game.Frames(20);
		}

		private static void assertAt(dcLeFrame pFrame, float x, float y)
		{
			Assert.Equal(x, pFrame.GetBody().GetPosition().X, 3);
			Assert.Equal(y, pFrame.GetBody().GetPosition().Y, 3);
		}

		private void startTest()
		{
			TapHud(m_game, "m_btTestLevel");
			m_game.RunUntil(() => PhysicsView.getInstance().isNormalState() && m_game.Current == PhysicsView.getInstance());
			Assert.Equal(syveTiaManager.eGameMode.GAME_MODE_TEST, Manager.GameMode);
		}

		/// <summary>
		/// Leaves the editor through its menu's Discard Changes, back to the main menu.
		/// </summary>
		private void discardAndLeave()
		{
			TapHud(m_game, "m_btMenu");
			m_game.Press("m_btDiscardChanges");
			m_game.Press("m_btOk");
			m_game.RunUntil(() => m_game.Current == Manager.ProjectSelect);
			Screens.ToMainMenu(m_game);
		}

		/// <summary>
		/// Two columns of 16 standing 6 above the ground under a beam: detonated, the building
		/// falls to the ground (18 high); the pass line at 16 needs both columns cut.
		/// </summary>
		[Fact]
		public void AProjectIsBuiltTestedFailedAndClearedThenSavedFromTheTest()
		{
			const string ZONE = "Zone Twelve";
			Screens.ToMainMenu(m_game);
			TextReader console = Console.In;
			Guide.IsTrialMode = false;
			try
			{
				OpenOnNewZone(m_game, ZONE);
				Assert.Equal(elvevioHash.hashValue("template_a_1.phys"), PhysicsView.getInstance().getLevelHash());

				// Frames: painted from empty space, the second moved by a drag that starts on it.
				Editor.Drag(m_game, new Vector2(-4, 6), new Vector2(-4, 22));
				Editor.Drag(m_game, new Vector2(1, 6), new Vector2(1, 22));
				Editor.Drag(m_game, new Vector2(1, 14), new Vector2(4, 14));
				Editor.Drag(m_game, new Vector2(-8, 23), new Vector2(8, 23));
				List<dcLeFrame> frames = LE.GetFrameList();
				Assert.Equal(3, frames.Count);
				assertAt(frames[0], -4, 14);
				assertAt(frames[1], 4, 14);
				assertAt(frames[2], 0, 23);
				Assert.All(frames, f => Assert.Equal(dcLeFrame.eMiddle.MIDDLE_SIXTEEN, f.Middle));

				// The pass line follows a drag of its handle.
				Vector2 handle = ButtonOnScreen(Manager.GetHudView().BtnHeightLine);
				m_game.Drag(handle.X, handle.Y, handle.X, ToScreen(new Vector2(0, 16)).Y);
				Assert.Equal(16.0f, LE.getPassHeight());

				// Two normal bombs: the count page one on.
				TapHud(m_game, "m_btChangeBomb");
				Assert.IsType<dcChooseBombsView>(m_game.Current);
				swipeBombPage("m_txtBomb1");
				m_game.Press("m_btChooseBombOk");
				Assert.Equal(dcAiBomb.eBombType.BOMB_TYPE_NORMAL, LE.getBombType1());
				Assert.Equal(2, LE.getBombCount1());
				Assert.Equal(0, LE.getBombCount2());

				// The next template (a_2, wider) after the confirmation; the frames stay.
				TapHud(m_game, "m_btTemplates");
				Assert.Same(Manager.ChooseTemplateView, m_game.Current);
				itrUIObjectButton pTemplate = Screens.Field<List<itrUIObjectButton>>(m_game.Current, "m_pTemplateButtons")[1];
				// The scroll view (not scrolled) shows a button at its far corner less its place.
				itrUIObjectScrollView pScroll = Screens.Field<itrUIObjectScrollView>(m_game.Current, "m_pScrollView");
				Vector2 corner = new Vector2(Screens.Field<float>(pScroll, "m_fMaxX"), Screens.Field<float>(pScroll, "m_fMaxY"));
				m_game.Tap(800 - corner.Y + pTemplate.getPosition().Y, 480 - corner.X + pTemplate.getPosition().X);
				Assert.Equal(ePopupType.POPUP_EDITOR_NEW_TEMPLATE, Manager.GenericPopupView.getPopupType());
				m_game.Press("m_btOk");
				m_game.RunUntil(() => PhysicsView.getInstance().isNormalState() && m_game.Current == PhysicsView.getInstance());
				Assert.Equal(elvevioHash.hashValue("template_a_2.phys"), PhysicsView.getInstance().getLevelHash());
				Assert.Equal(3, LE.GetFrameCount());

				// A bomb on one column leaves the beam up on the other: failed; back to editing.
				dcCommon common = Manager.GetCommon();
				startTest();
				Assert.Equal(16.0f, common.m_fPassHeight);
				PlaceBomb(m_game, new Vector2(-4, 10));
				Detonate(m_game);
				Assert.Equal(dcCommon.eWinState.WIN_STATE_FAIL_HEIGHT, common.WinState);
				Assert.Same(Manager.FailedView, m_game.Current);
				m_game.Press("m_btEdit");
				m_game.RunUntil(() => PhysicsView.getInstance().isNormalState() && Manager.GameMode == syveTiaManager.eGameMode.GAME_MODE_EDITOR && m_game.Current == PhysicsView.getInstance());
				Assert.Equal(3, LE.GetFrameCount());

				// Both columns cut: cleared; saved from the test with the score reached.
				startTest();
				PlaceBomb(m_game, new Vector2(-4, 10));
				PlaceBomb(m_game, new Vector2(4, 10));
				Detonate(m_game);
				Assert.Equal(dcCommon.eWinState.WIN_STATE_CLEARED, common.WinState);
				Assert.Same(Manager.ClearedView, m_game.Current);
				Assert.Equal(TextConstants.TEXT_EDITOR_TEST_CLEAR_MESSAGE, common.LevelClearMessage);
				Assert.False(FileIO.fileExists(LevelFile(ZONE, 0)));
				int iScore = common.LevelScore;
				m_game.Press("m_btSave");
				Assert.Equal(ePopupType.POPUP_EDITOR_SAVE_LEVEL, Manager.GenericPopupView.getPopupType());
				m_game.Press("m_btOk");
				m_game.RunUntil(() => m_game.Current == Manager.ProjectSelect, 600);
				Assert.Equal(syveTiaManager.eGameMode.GAME_MODE_NORMAL, Manager.GameMode);
				Assert.True(FileIO.fileExists(LevelFile(ZONE, 0)));
				Assert.False(FileIO.fileExists("editorTemp.phys"));
				Assert.Equal(iScore, Manager.ZoneManager.getCustomZone(common.CurrentCustomZone - 1).getLevelScore(0));

				// Opened again, the saved project has its template, frames, pass line and bombs.
				m_game.Press("m_btEditor");
				m_game.RunUntil(() => PhysicsView.getInstance().isNormalState() && Manager.GameMode == syveTiaManager.eGameMode.GAME_MODE_EDITOR && m_game.Current == PhysicsView.getInstance());
				Assert.Equal(elvevioHash.hashValue("template_a_2.phys"), PhysicsView.getInstance().getLevelHash());
				Assert.Equal(3, LE.GetFrameCount());
				assertAt(LE.GetFrameList()[1], 4, 14);
				Assert.Equal(16.0f, LE.getPassHeight());
				Assert.Equal(2, LE.getBombCount1());
				TapHud(m_game, "m_btMenu");
				m_game.Press("m_btDiscardChanges");
				m_game.Press("m_btOk");
				m_game.RunUntil(() => m_game.Current == Manager.ProjectSelect);
				Assert.True(FileIO.fileExists(LevelFile(ZONE, 0)));
				Screens.ToMainMenu(m_game);
			}
			finally
			{
				Guide.IsTrialMode = true;
				Console.SetIn(console);
			}
		}

		/// <summary>
		/// A bomb's cut flush with one end of a 16 frame spiked at both ends (a single cut) leaves
		/// one new piece, which keeps the far spike and not the one that lay beyond the cut.
		/// </summary>
		[Fact]
		public void ACutAtASpikedEndOfAFrameLeavesOnePiece()
		{
			const string ZONE = "Zone Spike";
			Screens.ToMainMenu(m_game);
			TextReader console = Console.In;
			Guide.IsTrialMode = false;
			try
			{
				OpenOnNewZone(m_game, ZONE);
				Editor.Drag(m_game, new Vector2(-8, 10), new Vector2(8, 10));
				dcLeFrame frame = LE.GetFrameList()[0];
				frame.ChangeLeftEdge(dcLeFrame.eEdges.EDGE_SPIKE);
				frame.ChangeRightEdge(dcLeFrame.eEdges.EDGE_SPIKE);
				Box2D.XNA.Body body = frame.GetBody();
				Box2D.XNA.Body first = body._world.GetBodyList();

				Assert.True(Manager.GetCommon().bombSubtraction(PhysicsView.getInstance().m_pCurrentLevel, body, 2.5f, 2.0f, new Vector2(1.25f - 8, 0), Manager.ListOfRenderObjects));
				Box2D.XNA.Body piece = body._world.GetBodyList();
				Assert.NotSame(first, piece);
				Assert.Same(first, piece.GetNext());
				List<float> centres = new List<float>();
				for (Box2D.XNA.Fixture f = piece._fixtureList; f != null; f = f.GetNext())
				{
					centres.Add(piece.GetWorldPoint(((Box2D.XNA.PolygonShape)f.GetShape())._centroid).X);
				}
				centres.Sort();
				Assert.Equal(2, centres.Count);
				Assert.Equal(1.25f, centres[0], 3);
				Assert.Equal(8.667f, centres[1], 2);

				discardAndLeave();
			}
			finally
			{
				Guide.IsTrialMode = true;
				Console.SetIn(console);
			}
		}

		/// <summary>
		/// No two of the buttons overlap on the landscape screen, where a button's width runs
		/// along the portrait Y axis and its height along X.
		/// </summary>
		private static void assertApart(itrHudView view, params string[] buttons)
		{
			for (int i = 0; i < buttons.Length; ++i)
			{
				for (int j = i + 1; j < buttons.Length; ++j)
				{
					itrUIObjectButton a = view.getButtonByName(elvevioHash.hashValue(buttons[i]));
					itrUIObjectButton b = view.getButtonByName(elvevioHash.hashValue(buttons[j]));
					Assert.False(a.getHidden() || b.getHidden());
					Vector2 gap = a.getPosition() - b.getPosition();
					Assert.True(Math.Abs(gap.X) >= (a.getDimensions().Y + b.getDimensions().Y) / 2 || Math.Abs(gap.Y) >= (a.getDimensions().X + b.getDimensions().X) / 2, buttons[i] + " overlaps " + buttons[j]);
				}
			}
		}

		/// <summary>
		/// Test and Keep Changes (editor menu) each refuse with their popup and stay in the
		/// editor, without a level file.
		/// </summary>
		private void assertRefused(ePopupType eTest, ePopupType eSave)
		{
			TapHud(m_game, "m_btTestLevel");
			Assert.Same(Manager.GenericPopupView, m_game.Current);
			Assert.Equal(eTest, Manager.GenericPopupView.getPopupType());
			m_game.Press("m_btOk");
			TapHud(m_game, "m_btMenu");
			m_game.Press("m_btKeepChanges");
			Assert.Same(Manager.GenericPopupView, m_game.Current);
			Assert.Equal(eSave, Manager.GenericPopupView.getPopupType());
			m_game.Press("m_btOk");
			Assert.Same(PhysicsView.getInstance(), m_game.Current);
			Assert.Equal(syveTiaManager.eGameMode.GAME_MODE_EDITOR, Manager.GameMode);
		}

		/// <summary>
		/// The checks in their order: a frame, two bomb types, a concrete frame, the pass line
		/// from 8 to the building's height less 7.
		/// </summary>
		[Fact]
		public void TheEditorRefusesToTestOrSaveAnUnfinishedProject()
		{
			const string ZONE = "Zone Rules";
			Screens.ToMainMenu(m_game);
			TextReader console = Console.In;
			Guide.IsTrialMode = false;
			try
			{
				OpenOnNewZone(m_game, ZONE);
				assertRefused(ePopupType.POPUP_EDITOR_TEST_NOT_ENOUGH_FRAMES, ePopupType.POPUP_EDITOR_SAVE_NOT_ENOUGH_FRAMES);

				// A concrete frame from 1 to 11: the building is 11 high, the pass line at 15.
				Editor.Drag(m_game, new Vector2(0, 1), new Vector2(0, 11));
				Assert.Equal(1, LE.GetFrameCount());
				Assert.Equal(15.0f, LE.getPassHeight());

				// The bomb chooser refuses blast in both slots and keeps the bombs.
				TapHud(m_game, "m_btChangeBomb");
				swipeBombPage("m_imgBomb1");
				swipeBombPage("m_imgBomb2");
				swipeBombPage("m_txtBomb2");
				m_game.Press("m_btChooseBombOk");
				Assert.Equal(ePopupType.POPUP_EDITOR_TEST_INVALID_BOMBS, Manager.GenericPopupView.getPopupType());
				m_game.Press("m_btOk");
				m_game.Press("m_btChooseBombCancel");
				Assert.Equal(dcAiBomb.eBombType.BOMB_TYPE_NORMAL, LE.getBombType1());
				Assert.Equal(dcAiBomb.eBombType.BOMB_TYPE_NONE, LE.getBombType2());

				// Equal types as a loaded level may hold them: the editor's own setter.
				LE.UpdateBombValues(2, dcAiBomb.eBombType.BOMB_TYPE_NORMAL, 1);
				assertRefused(ePopupType.POPUP_EDITOR_TEST_INVALID_BOMBS, ePopupType.POPUP_EDITOR_SAVE_INVALID_BOMBS);
				LE.UpdateBombValues(2, dcAiBomb.eBombType.BOMB_TYPE_NONE, 0);

				assertRefused(ePopupType.POPUP_EDITOR_TEST_INVALID_PASSLINE, ePopupType.POPUP_EDITOR_SAVE_INVALID_PASSLINE);

				// The frame made steel (tap it, then its material button): no concrete left.
				Vector2 frame = ToScreen(new Vector2(0, 6));
				m_game.Tap(frame.X, frame.Y);
				Assert.Same(LE.GetFrameList()[0], Manager.SelectedFrame);
				TapHud(m_game, "m_btChangeSteel");
				Assert.Equal(dcLeFrame.eMaterial.MATERIAL_STEEL, LE.GetFrameList()[0].Material);
				assertRefused(ePopupType.POPUP_EDITOR_TEST_NOT_ENOUGH_CONCRETE, ePopupType.POPUP_EDITOR_SAVE_NOT_ENOUGH_CONCRETE);
				Assert.False(FileIO.fileExists(LevelFile(ZONE, 0)));

				// The menu's three buttons lie apart; Back closes it and stays in the editor.
				TapHud(m_game, "m_btMenu");
				assertApart(Manager.GenericPopupView, "m_btKeepChanges", "m_btDiscardChanges", "m_btCancel");
				m_game.Press("m_btCancel");
				Assert.Same(PhysicsView.getInstance(), m_game.Current);
				discardAndLeave();
			}
			finally
			{
				Guide.IsTrialMode = true;
				Console.SetIn(console);
			}
		}
	}
}
