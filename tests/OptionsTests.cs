/*
 * Drives the options screens through the shared game fixture, pressing buttons by name and reading
 * titles, labels and private fields back through the Screens helpers. The first test changes every
 * option, simulates a restart by overwriting the in-memory values and reloading them, then resets.
 * The second opens Tips and About from Options. Both tests return to the main menu because the
 * fixture is shared across the game collection.
 */
using Implode;
using Xunit;
using static Tests.Screens;

namespace Tests
{
	[Collection("game")]
	public class OptionsTests
	{
		private readonly GameFixture m_game;

		public OptionsTests(GameFixture game)
		{
			m_game = game;
		}

		[Fact]
		public void OptionsChangeAndAreKeptAfterARestart()
		{
			ToMainMenu(m_game);
			m_game.Press("m_btOptions");
			OptionsView options = Manager.OptionsView;
			itlAudioManager audio = EngineManager.Instance.GetAudioManager();
			// Reset asks first, then shows every option at its default.
			m_game.Press("m_btReset");
			Assert.Same(Manager.GenericPopupView, m_game.Current);
			m_game.Press("m_btOk");
			Assert.Same(options, m_game.Current);
			// Reset runs first, so the presses below start from these known values whatever an
			// earlier test left behind.
			Assert.Equal(new[] { "Left", "Drag", "Quick", "Off" }, new[] { Title(options, "m_btMagnifier"), Title(options, "m_btBomb"), Title(options, "m_btFailPopup"), Title(options, "m_btCheat") });

			// Each press flips one option once. m_btAudioOff turns sound off, which hides the
			// music and effects labels checked below.
			foreach (string pszButton in new[] { "m_btExpert", "m_btMagnifier", "m_btBomb", "m_btFailPopup", "m_btCheat", "m_btAudioOff" })
			{
				m_game.Press(pszButton);
			}
			Assert.Equal(new[] { "Right", "Touch", "Wait", "On" }, new[] { Title(options, "m_btMagnifier"), Title(options, "m_btBomb"), Title(options, "m_btFailPopup"), Title(options, "m_btCheat") });
			Assert.Equal("No, don't save scores", Text(options, "m_txtCheatLabel"));
			// The chosen difficulty is drawn at alpha 1.0 and the other at 0.5.
			Assert.Equal(0.5f, Field<float>(options.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btCasual")), "m_fAlpha"));
			Assert.Equal(1.0f, Field<float>(options.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btExpert")), "m_fAlpha"));
			Assert.True(Hidden(options, "m_txtMusic") && Hidden(options, "m_txtEffects"));
			m_game.Press("m_btAudioGame");
			Assert.False(Hidden(options, "m_txtMusic"));
			// The music knob dragged to the middle of its track (x 250 to 450 in the layout).
			Drag(m_game, options.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btMusicSlider")), 350);
			// 350 is halfway along the 250 to 450 track: (350 - 250) / 200 = 0.5.
			Assert.Equal(0.5f, audio.GetMusicVolumeLevel(), 3);
			m_game.Press("m_btBack");
			Assert.Same(Manager.MainMenu, m_game.Current);

			// A restart: the shutdown (OnExiting) saves the game, the next start's loads read back
			// what was saved over the values a new start has.
			Manager.Terminate();
			// Each value is set back to what a fresh start has, so the asserts below pass only if
			// the loads restore the saved choices.
			Manager.FlipButtons = false;
			Manager.BombPlacement = syveTiaManager.eBombPlacement.BOMB_PLACEMENT_DRAG;
			Manager.FailPopupType = syveTiaManager.eFailPopupType.FAIL_POPUP_TYPE_QUICK;
			Manager.GetCommon().Difficulty = dcCommon.eDifficulty.DIFFICULTY_CASUAL;
			// Sound defaults come before loadSoundOptions, so the load must overwrite them, as on
			// a real start.
			audio.initSoundDefaults();
			Manager.loadGameOptions();
			audio.loadSoundOptions();
			// Difficulty is read back from the save file that Terminate wrote.
			Manager.GetCommon().m_pSaveGame.Load("dc_savegame.dat");
			Assert.True(Manager.FlipButtons);
			Assert.Equal(syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH, Manager.BombPlacement);
			Assert.Equal(syveTiaManager.eFailPopupType.FAIL_POPUP_TYPE_WAIT, Manager.FailPopupType);
			Assert.Equal(dcCommon.eDifficulty.DIFFICULTY_EXPERT, Manager.GetCommon().Difficulty);
			Assert.Equal(itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME, audio.getSoundOption());
			Assert.Equal(0.5f, audio.GetMusicVolumeLevel(), 3);

			// Back to the defaults for the other tests.
			m_game.Press("m_btOptions");
			m_game.Press("m_btReset");
			m_game.Press("m_btOk");
			// Cheat mode must be off again, because its label says scores are not saved while it
			// is on.
			Assert.False(Manager.GetCommon().CheatModeOn);
			m_game.Press("m_btBack");
		}

		[Fact]
		public void TipsAndAboutShowTheirTexts()
		{
			ToMainMenu(m_game);
			m_game.Press("m_btOptions");
			m_game.Press("m_btTips");
			Assert.Same(Manager.TipsView, m_game.Current);
			Assert.Equal("Tips", Text(Manager.TipsView, "m_txtTitle"));
			Assert.StartsWith("Place bombs on the building's frames", Field<itrUIObjectText>(Manager.TipsView, "m_pTxtTips").getString());
			m_game.Press("m_btBack");
			Assert.Same(Manager.OptionsView, m_game.Current);

			m_game.Press("m_btCredits");
			Assert.Same(Manager.AboutView, m_game.Current);
			Assert.Equal("Back", Title(Manager.AboutView, "m_btBack"));
			Assert.StartsWith("ABOUT", Field<itrUIObjectText>(Manager.AboutView, "m_pTxtCredits").getString());
			m_game.Press("m_btBack");
			Assert.Same(Manager.OptionsView, m_game.Current);
			m_game.Press("m_btBack");
		}
	}
}
