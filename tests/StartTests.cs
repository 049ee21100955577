using Implode;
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
	}
}
