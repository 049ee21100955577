using Implode;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
	[Collection("game")]
	public class StartTests
	{
		private readonly GameFixture m_game;

		public StartTests(GameFixture game)
		{
			m_game = game;
		}

		[Fact]
		public void StartsToTheMainMenuAndItsButtonsAct()
		{
			Assert.Same(syveTiaManager.getInstance().MainMenu, m_game.Current);
			m_game.Press("m_btOptions");
			Assert.Same(syveTiaManager.getInstance().OptionsView, m_game.Current);
			ViewManager.getInstance().onDeviceButtonBack();
			m_game.Frames(1);
			Assert.Same(syveTiaManager.getInstance().MainMenu, m_game.Current);
		}

		/// <summary>
		/// MonoGame's Exit raises Exiting on the next frame, where MainApp.OnExiting has the game
		/// save (Terminate) before the event; RunOneFrame then runs on, so the game stays usable.
		/// </summary>
		[Fact]
		public void BackOnTheMainMenuSavesAndQuits()
		{
			Screens.ToMainMenu(m_game);
			FileIO.remove("dc_savegame.dat");
			bool bSavedWhenQuitting = false;
			int iQuits = 0;
			System.EventHandler<ExitingEventArgs> onExiting = (sender, args) =>
			{
				++iQuits;
				bSavedWhenQuitting = FileIO.fileExists("dc_savegame.dat");
			};
			m_game.App.Exiting += onExiting;
			try
			{
				ViewManager.getInstance().onDeviceButtonBack();
				m_game.Frames(1);
			}
			finally
			{
				m_game.App.Exiting -= onExiting;
			}
			Assert.Equal(1, iQuits);
			Assert.True(bSavedWhenQuitting);
			Assert.True(syveTiaManager.getInstance().GetCommon().m_pSaveGame.Load("dc_savegame.dat"));
		}
	}
}
