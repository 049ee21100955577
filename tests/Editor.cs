using System;
using System.IO;
using System.Threading;
using ELVEVIO;
using Implode;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The steps the custom-zone and editor tests share: a zone made from the custom list, the
	/// editor opened on its first project, and touches on the level given in world units (the
	/// landscape screen shows 48 x 28.8 units at camera zoom 1).
	/// </summary>
	internal static class Editor
	{
		public static syveTiaManager Manager
		{
			get { return syveTiaManager.getInstance(); }
		}

		/// <summary>
		/// The console of the keyboard stand-in, which answers on its own thread as soon as it
		/// can read a line. The text box marks the keyboard shown after asking for it, and an
		/// answer before that leaves it marked shown for good (later taps open nothing); so the
		/// line is typed after the tap, as a person types.
		/// </summary>
		private sealed class Typist : TextReader
		{
			private readonly string m_pszLine;
			private readonly ManualResetEventSlim m_typed = new ManualResetEventSlim(false);

			public Typist(string pszLine)
			{
				m_pszLine = pszLine;
			}

			public void Type()
			{
				m_typed.Set();
			}

			public override string ReadLine()
			{
				m_typed.Wait();
				return m_pszLine;
			}
		}

		/// <summary>
		/// Taps the zone name box, which opens the phone keyboard, and types the name there.
		/// </summary>
		public static void TypeZoneName(GameFixture game, string pszName)
		{
			itrUIObjectTextBox pBox = Screens.Field<itrUIObjectTextBox>(game.Current, "m_pTextBox");
			Typist typist = new Typist(pszName);
			Console.SetIn(typist);
			game.Tap(395, 225);
			typist.Type();
			game.RunUntil(() => pBox.getString() == pszName);
			game.Frames(2);
		}

		/// <summary>
		/// From the main menu: a new custom zone, then the editor on its first project.
		/// </summary>
		public static void OpenOnNewZone(GameFixture game, string pszZone)
		{
			game.Press("m_btPlayCustom");
			game.Press("m_btCreate");
			TypeZoneName(game, pszZone);
			game.Press("m_btOk");
			Assert.Same(Manager.ProjectSelect, game.Current);
			OpenProjectOne(game);
		}

		/// <summary>
		/// From the custom list: the editor on the zone's first project, without the tutorial
		/// (offered with the first custom project only).
		/// </summary>
		public static void OpenProjectOne(GameFixture game)
		{
			game.Press("m_btProj1");
			game.Press("m_btEditor");
			game.RunUntil(() => PhysicsView.getInstance().m_pCurrentLevel != null && PhysicsView.getInstance().isNormalState() && Manager.GameMode == syveTiaManager.eGameMode.GAME_MODE_EDITOR);
			game.Frames(2);
			if (game.Current == Manager.GenericPopupView && Manager.GenericPopupView.getPopupType() == ePopupType.POPUP_EDITOR_TUTORIAL_WELCOME)
			{
				game.Press("m_btCancel");
			}
			Assert.Same(PhysicsView.getInstance(), game.Current);
		}

		public static Vector2 ToScreen(Vector2 vWorld)
		{
			itlCamera camera = PhysicsView.getInstance().m_pCurrentLevel.GetCamera();
			float fScale = 800.0f / 48.0f / camera.m_fCameraZoom;
			return new Vector2(400 + (vWorld.X - camera.m_viewCenter.X) * fScale, 240 - (vWorld.Y - camera.m_viewCenter.Y) * fScale);
		}

		/// <summary>
		/// One finger from one world point to another: paints a frame from empty space, moves
		/// the frame it starts on.
		/// </summary>
		public static void Drag(GameFixture game, Vector2 vFrom, Vector2 vTo)
		{
			Vector2 from = ToScreen(vFrom), to = ToScreen(vTo);
			game.Drag(from.X, from.Y, to.X, to.Y, 8);
		}

		public static Vector2 ButtonOnScreen(itrUIObjectButton pButton)
		{
			Assert.NotNull(pButton);
			return new Vector2(800 - pButton.getPosition().Y, 480 - pButton.getPosition().X);
		}

		public static void TapHud(GameFixture game, string pszButton)
		{
			Vector2 at = ButtonOnScreen(Manager.GetHudView().getButtonByName(elvevioHash.hashValue(pszButton)));
			game.Tap(at.X, at.Y);
		}

		public static void PlaceBomb(GameFixture game, Vector2 vWorld)
		{
			Vector2 from = ButtonOnScreen(Manager.GetHudView().getButtonByName(elvevioHash.hashValue("BombNormal")));
			Vector2 to = ToScreen(vWorld);
			game.Drag(from.X, from.Y, to.X, to.Y);
		}

		/// <summary>
		/// Detonates and runs the level until its verdict screen is up.
		/// </summary>
		public static void Detonate(GameFixture game)
		{
			TapHud(game, "Detonate");
			game.RunUntil(() => Manager.GetCommon().WinState != dcCommon.eWinState.WIN_STATE_NONE && game.Current != PhysicsView.getInstance(), 900);
			game.Frames(30);
		}

		public static string LevelFile(string pszZone, int iProject)
		{
			return "EditorLevels\\custom_" + pszZone + "\\" + pszZone + "_project_" + iProject + ".phys";
		}
	}
}
