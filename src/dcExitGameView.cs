/*
 * Pause menu shown over gameplay. createInstance registers static button handlers under hashed
 * action names. LoadData fills button titles from the string table once per load; outside trial
 * mode it also shifts buttons left and hides the purchase button. initImages chooses which return
 * button appears from the manager's ReturnView. The resume, options, project select and download
 * zones handlers act only while this view is current. close unpauses unless a visited screen
 * changed the difficulty, then hands control back to the covered view through itrBaseView.close.
 */
using System;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;

namespace Implode
{
    public class dcExitGameView : itrBaseView
    {
        private itrUIObjectButton m_pBtnPurchaseGame = null;
        private itrUIObjectButton m_pBtnProjectSelect = null;
        private itrUIObjectButton m_pBtnDownloadZones = null;

        /// <summary>
        /// Set by the options, project select and download zones handlers.
        /// </summary>
        private bool m_bOptionsVisited = false;
        /// <summary>
        /// Guards LoadData so titles and position shifts apply once; ClearObjects resets it to
        /// allow a fresh load.
        /// </summary>
        private bool m_bLoaded = false;
        public bool IsLoaded { get { return m_bLoaded; } }

        //*
        //* View Functions - Interface for UI buttons
        //*

        public static void resumePressed(Object sender)
        {
            // Compares the manager's ExitGameView rather than the sender, so sender is never used
            // here; this is why onDeviceButtonBack can pass the resume button.
            if (ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().ExitGameView)
                return;

            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().ExitGameView.close();
        }

        public static void achievementsPressed(Object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().AchievementsView, true);
        }

        public static void optionsPressed(Object sender)
        {
            // The cast requires the pressed button's parent to be this view; otherwise it throws
            // InvalidCastException.
            itrUIObjectButton pButton = (itrUIObjectButton)sender;
            dcExitGameView me = (dcExitGameView)pButton.getParent();

            if (ViewManager.getInstance().getCurrentView() != me)
                return;

            // close keeps the game paused only when this flag is set and OptionsView reports a
            // difficulty change.
            me.m_bOptionsVisited = true;
            // Clears the touch state of every input element before the options view covers this
            // one.
            me.ResetInput();
            syveTiaManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().OptionsView, true);
        }

        public static void leaderboardPressed(Object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().OnlineLeaderboardView, true);
        }

        public static void purchasePressed(Object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            MainApp.getInstance.ShowMarketplace();
        }

        public static void projectSelectPressed(Object sender)
        {
            itrUIObjectButton pButton = (itrUIObjectButton)sender;
            dcExitGameView me = (dcExitGameView)pButton.getParent();

            if (ViewManager.getInstance().getCurrentView() != me)
                return;

            me.m_bOptionsVisited = true;
            syveTiaManager.getInstance().soundMenuForward();

            dcGenericPopupView pView = syveTiaManager.getInstance().GenericPopupView;
            // When no popup view exists, the press only plays the sound and sets the flag.
            if (pView != null)
            {
                // Different depending on what type of project select we were launched from
                if (syveTiaManager.getInstance().GameMode == syveTiaManager.eGameMode.GAME_MODE_EDITOR)
                {
                    // Editor mode is not actual physics, so we need to go back to the project select normally
                    pView.setPopupType(ePopupType.POPUP_EDITOR_MENU);
                    ViewManager.getInstance().pushView(pView, false);
                }
                else
                {
                    // Outside the editor the shared popup asks for confirmation and gets the
                    // exit-game text as its description.
                    pView.setPopupType(ePopupType.POPUP_CONFIRM_EXIT_GAMEPLAY);
                    pView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_CONFIRM_EXIT_GAME));
                    ViewManager.getInstance().pushView(pView, false);
                }
            }
        }

        public static void downloadZonesPressed(Object sender)
        {
            itrUIObjectButton pButton = (itrUIObjectButton)sender;
            dcExitGameView me = (dcExitGameView)pButton.getParent();

            if (ViewManager.getInstance().getCurrentView() != me)
                return;

            me.m_bOptionsVisited = true;
            syveTiaManager.getInstance().soundMenuForward();

            // Only the two download return views set a game mode; any other ReturnView leaves the
            // mode unchanged. This handler does not close the view itself.
            switch (syveTiaManager.getInstance().ReturnView)
            {
                case syveTiaManager.eReturnView.RETURN_VIEW_DOWNLOAD_LIST:
                    syveTiaManager.getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_RETURNING_TO_DOWNLOADSLIST);
                    break;

                case syveTiaManager.eReturnView.RETURN_VIEW_DOWNLOAD_PROJ_SELECT:
                    syveTiaManager.getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_RETURNING_TO_DOWNLOAD_PROJ_SELECT);
                    break;
            }
        }

        //
        // Interface functions
        //

        public static dcExitGameView createInstance()
        {
            dcExitGameView pExitView = new dcExitGameView();

            if (pExitView == null)
                return null;

            // Each handler is keyed by the hash of its action name; getFunction falls back to
            // EngineManager for names not registered here.
            pExitView.setFunction(resumePressed, ELVEVIO.elvevioHash.hashValue("resumeGame"));
            pExitView.setFunction(achievementsPressed, ELVEVIO.elvevioHash.hashValue("achievements"));
            pExitView.setFunction(leaderboardPressed, ELVEVIO.elvevioHash.hashValue("leaderboards"));
            pExitView.setFunction(purchasePressed, ELVEVIO.elvevioHash.hashValue("purchaseGame"));
            pExitView.setFunction(optionsPressed, ELVEVIO.elvevioHash.hashValue("helpOptions"));
            pExitView.setFunction(projectSelectPressed, ELVEVIO.elvevioHash.hashValue("projectSelect"));
            pExitView.setFunction(downloadZonesPressed, ELVEVIO.elvevioHash.hashValue("downloadZones"));

            return pExitView;
        }

        public override void Render()
        {
            base.Render();
        }

        /// <summary>
        /// Drops the cached buttons along with the base lists so nothing refers to a cleared
        /// layout, and clears m_bLoaded so the next LoadData rebuilds.
        /// </summary>
        public override void ClearObjects()
        {
            base.ClearObjects();
            m_pBtnPurchaseGame = null;
            m_pBtnDownloadZones = null;
            m_pBtnProjectSelect = null;

            m_bLoaded = false;
        }

        public override void LoadData(FileIO pFile)
        {
            // Without this guard a second call would re-add every element through base.LoadData
            // and shift the buttons again.
            if (m_bLoaded)
                return;

            base.LoadData(pFile);

            bool bIsTrialMode = MainApp.getInstance.IsTrialMode();

            // Adjust text to new names because string table can not be called from syveTiaManager due to .ini file parsing
            itrUIObjectText pField = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtTitle"));
            pField.setText(EngineManager.Instance.GetString(TextConstants.TEXT_PAUSED).ToUpper());

            // getButtonByName returns null when the layout lacks a name, so every name used below
            // must exist in the loaded file or the next call throws NullReferenceException.
            itrUIObjectButton pButton = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btResume"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_RESUME));
            if (!bIsTrialMode)
            {
                // In the full version each button moves left by its own amount: a resume button
                // centred at X = 200 ends at 185, while the others move by 25, 45, 35 and 55.
                pButton.setPosition(new Vector2(pButton.getPosition().X - 15, pButton.getPosition().Y));
            }

            pButton = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btLeaderboards"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_WORLDWIDE_BEST));
            if (!bIsTrialMode)
            {
                pButton.setPosition(new Vector2(pButton.getPosition().X - 25, pButton.getPosition().Y));
            }

            pButton = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btAchievements"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_ACHIEVEMENTS));
            if (!bIsTrialMode)
            {
                pButton.setPosition(new Vector2(pButton.getPosition().X - 45, pButton.getPosition().Y));
            }

            pButton = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btOptions"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_HELP_OPTIONS));
            if (!bIsTrialMode)
            {
                pButton.setPosition(new Vector2(pButton.getPosition().X - 35, pButton.getPosition().Y));
            }

            m_pBtnDownloadZones = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btDownloadZones"));
            m_pBtnProjectSelect = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btProjectSelect"));
            m_pBtnProjectSelect.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_PROJECT_SELECT));
            if (!bIsTrialMode)
            {
                // Both return buttons get the same shift; initImages later decides which of them
                // is visible.
                m_pBtnDownloadZones.setPosition(new Vector2(m_pBtnDownloadZones.getPosition().X - 55, m_pBtnDownloadZones.getPosition().Y));
                m_pBtnProjectSelect.setPosition(new Vector2(m_pBtnProjectSelect.getPosition().X - 55, m_pBtnProjectSelect.getPosition().Y));
            }

            m_pBtnPurchaseGame = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btPurchase"));
            m_pBtnPurchaseGame.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_UNLOCK_FULL));
            if (!bIsTrialMode)
            {
                // Purchasing is offered only in trial mode; onPurchaseFullVersion hides and
                // disables the button if the purchase happens while the view exists.
                m_pBtnPurchaseGame.setHidden(true);
            }

            m_bLoaded = true;
        }

        public override void initImages()
        {
            base.initImages();

            // Requires LoadData to have run so both cached buttons exist; a ReturnView not listed
            // leaves both buttons as they were.
            switch (syveTiaManager.getInstance().ReturnView)
            {
                case syveTiaManager.eReturnView.RETURN_VIEW_PROJ_SELECT:
                    m_pBtnProjectSelect.setHidden(false);
                    m_pBtnDownloadZones.setHidden(true);
                    break;

                case syveTiaManager.eReturnView.RETURN_VIEW_DOWNLOAD_LIST:
                case syveTiaManager.eReturnView.RETURN_VIEW_DOWNLOAD_PROJ_SELECT:
                    m_pBtnProjectSelect.setHidden(true);
                    m_pBtnDownloadZones.setHidden(false);
                    break;
            }

            // Loads the achievements view's layout while this menu holds its images; releaseImages
            // passes 0 for the same view when they are released.
            syveTiaManager.getInstance().LoadHudView(syveTiaManager.getInstance().AchievementsView, EngineManager.Instance.getUiConfigFilename(27));
        }

        public override void releaseImages()
        {
            base.releaseImages();
            syveTiaManager.getInstance().LoadHudView(syveTiaManager.getInstance().AchievementsView, 0);
        }

        public override void close()
        {
            // Equivalent to unpausing unless a handler set m_bOptionsVisited and OptionsView
            // reports a difficulty change; in that case the game stays paused and input is not
            // reset here.
            if (!m_bOptionsVisited || (m_bOptionsVisited && syveTiaManager.getInstance().OptionsView.getDifficultyChanged() == false))
            {
                syveTiaManager.getInstance().GetCommon().Paused = false;
                EngineManager.Instance.GetAudioManager().UnPauseSounds();
                ResetInput();
            }

            // Physics input is re-enabled in both cases, before base.close removes this view and
            // makes the previous one current.
            PhysicsView.getInstance().PhysInput = true;
            base.close();
        }

        public override void onDeviceButtonBack()
        {
            // The device back button acts as resume, including its current-view check.
            resumePressed(getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btResume")));
        }

        public void onPurchaseFullVersion()
        {
            // Null when LoadData has not run or ClearObjects dropped the button; the call then
            // does nothing.
            if (m_pBtnPurchaseGame != null)
            {
                m_pBtnPurchaseGame.setEnable(false);
                m_pBtnPurchaseGame.setHidden(true);
            }
        }
    };
}
