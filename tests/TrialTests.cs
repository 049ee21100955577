/*
 * Checks what trial mode holds back in the shared game. The purchase buttons leave the game in
 * trial mode. Achievements earned in the trial are kept aside and only listed once trial mode is
 * cleared and they are awarded. ListedAchievements opens the achievements view, reads names off
 * its table's visible cells and presses Back.
 */
using System.Collections.Generic;
using Implode;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;
using static Tests.Screens;

namespace Tests
{
	[Collection("game")]
	public class TrialTests
	{
		private readonly GameFixture m_game;

		public TrialTests(GameFixture game)
		{
			m_game = game;
		}

		[Fact]
		public void UnlockingTheFullGameLeavesTheTrialUnpaid()
		{
			ToMainMenu(m_game);
			m_game.Press("m_btUnlockFull");
			Assert.Same(Manager.MainMenu, m_game.Current);
			// The press opens no view and trial mode stays on, so the unlock button stays shown.
			Assert.True(MainApp.getInstance.IsTrialMode());
			Assert.False(Manager.MainMenu.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btUnlockFull")).getHidden());

			// The upsell stays: its own purchase button reaches the same marketplace.
			m_game.Press("m_btPlayCustom");
			Assert.Same(Manager.UpsellPopup, m_game.Current);
			Assert.Equal("Custom zones need the full game.", Text(Manager.UpsellPopup, "m_txtDescription"));
			m_game.Press("m_btPurchase");
			Assert.Same(Manager.MainMenu, m_game.Current);
			Assert.True(MainApp.getInstance.IsTrialMode());
			// Pressing Custom again proves the upsell still appears after the purchase attempt.
			m_game.Press("m_btPlayCustom");
			Assert.Same(Manager.UpsellPopup, m_game.Current);
			m_game.Press("m_btLater");
			Assert.Same(Manager.MainMenu, m_game.Current);
		}

		private List<string> ListedAchievements()
		{
			m_game.Press("m_btAchievements");
			Assert.Same(Manager.AchievementsView, m_game.Current);
			List<string> names = new List<string>();
			// Only the cells in m_pVisibleCells are read, not every achievement the table could
			// hold.
			foreach (itrUIObjectTableViewCell cell in Field<List<itrUIObjectTableViewCell>>(Field<dcAchievementsTableView>(Manager.AchievementsView, "m_pTableView"), "m_pVisibleCells"))
			{
				names.Add(Field<itrUIObjectText>(cell, "m_pTxtName").getString());
			}
			m_game.Press("m_btBack");
			return names;
		}

		[Fact]
		public void AchievementsEarnedInTheTrialWaitForThePurchaseThenAreListed()
		{
			ToMainMenu(m_game);
			dcAchievementManager achievements = Manager.getAchievementMgr();
			// What the first cleared building awards.
			achievements.awardAchievement(dcAchievementManager.eAchievement.ACHV_BLEW_UP_ONE_BUILDING);
			Assert.True(achievements.hasTrialAchievements());
			// The award is held as a trial achievement and raises the upsell flag. The flag is
			// cleared so it does not carry into later steps.
			Assert.True(Manager.ShowAchievementUpsell);
			Manager.ShowAchievementUpsell = false;
			Assert.DoesNotContain("blow up 1 building", ListedAchievements());

			// The purchase (BecomeActive after the marketplace) awards what was kept.
			Guide.IsTrialMode = false;
			// Both the Guide flag and the saved trial mode are cleared, as a purchase leaves them,
			// before the kept achievements are awarded.
			Manager.setSavedTrialMode(false);
			try
			{
				achievements.AwardTrialAchievements();
				Assert.False(achievements.hasTrialAchievements());
				Assert.Contains("blow up 1 building", ListedAchievements());
			}
			finally
			{
				// Trial mode goes back on for the other tests in the shared game.
				Guide.IsTrialMode = true;
				Manager.setSavedTrialMode(true);
			}
		}
	}
}
