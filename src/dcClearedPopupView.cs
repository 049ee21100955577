namespace Implode
{
    using ELVEVIO;

    /// <summary>
    /// Level-cleared screen. It shows the clear message, the payout and the grade, and offers
    /// replay, retry, next project, next zone and project select; in editor test mode also edit
    /// and save. Its button callbacks are static and are bound by name hash in createInstance.
    /// </summary>
    public class dcClearedPopupView : itrBaseView
    {
        #region members
        private bool m_bLoaded = false;
        #endregion

        #region accessors
        public bool IsLoaded
        {
            get { return m_bLoaded; }
        }
        #endregion

        #region callback methods
        /// <summary>
        /// Every callback ignores presses unless this view is on top.
        /// </summary>
        private static bool isCurrent()
        {
            return ViewManager.getInstance().getCurrentView() == syveTiaManager.getInstance().ClearedView;
        }

        public static void replayPressed(object sender)
        {
            replay(syveTiaManager.getInstance().ClearedView);
        }

        public static void retryPressed(object sender)
        {
            retry(syveTiaManager.getInstance().ClearedView);
        }

        public static void nextPressed(object sender)
        {
            if (!isCurrent())
            {
                return;
            }
            syveTiaManager.getInstance().ClearedView.close();
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_MENU_LOAD);
            syveTiaManager.getInstance().nextLevel();
        }

        public static void nextZonePressed(object sender)
        {
            if (!isCurrent())
            {
                return;
            }
            syveTiaManager.getInstance().ClearedView.close();
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_MENU_LOAD);
            syveTiaManager.getInstance().nextZone();
        }

        public static void projectSelectPressed(object sender)
        {
            leaveLevel(syveTiaManager.getInstance().ClearedView);
        }

        public static void editPressed(object sender)
        {
            edit(syveTiaManager.getInstance().ClearedView);
        }

        /// <summary>
        /// Replays the implosion when pView is on top. The view stays on top while the replay
        /// loads; onReplayLoaded closes it. The failed screen shares this and the three below.
        /// </summary>
        public static void replay(itrBaseView pView)
        {
            if (ViewManager.getInstance().getCurrentView() != pView)
            {
                return;
            }
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().replayImplosion();
        }

        public static void retry(itrBaseView pView)
        {
            if (ViewManager.getInstance().getCurrentView() != pView)
            {
                return;
            }
            syveTiaManager.getInstance().soundMenuForward();
            pView.close();
            syveTiaManager.getInstance().retryLevel();
        }

        public static void edit(itrBaseView pView)
        {
            if (ViewManager.getInstance().getCurrentView() != pView)
            {
                return;
            }
            syveTiaManager.getInstance().soundMenuBack();
            pView.close();
            syveTiaManager.getInstance().returnToEditor();
        }

        /// <summary>
        /// Leaves the level for the list it was started from, when pView is on top.
        /// </summary>
        public static void leaveLevel(itrBaseView pView)
        {
            if (ViewManager.getInstance().getCurrentView() != pView)
            {
                return;
            }
            syveTiaManager.getInstance().soundMenuBack();
            switch (syveTiaManager.getInstance().ReturnView)
            {
                case syveTiaManager.eReturnView.RETURN_VIEW_DOWNLOAD_LIST:
                    syveTiaManager.getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_RETURNING_TO_DOWNLOADSLIST);
                    break;
                case syveTiaManager.eReturnView.RETURN_VIEW_DOWNLOAD_PROJ_SELECT:
                    syveTiaManager.getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_RETURNING_TO_DOWNLOAD_PROJ_SELECT);
                    break;
                default:
                    syveTiaManager.getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_RETURNING_TO_PROJSELECT);
                    break;
            }
        }

        /// <summary>
        /// Test mode only: the save popup's OK saves the tested level, and its cancel pushes this
        /// view again.
        /// </summary>
        public static void savePressed(object sender)
        {
            if (!isCurrent())
            {
                return;
            }
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().ClearedView.close();
            dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
            pPopup.setPopupType(ePopupType.POPUP_EDITOR_SAVE_LEVEL);
            ViewManager.getInstance().pushView(pPopup, false);
        }
        #endregion

        #region itrUIView override
        public static dcClearedPopupView createInstance()
        {
            dcClearedPopupView pView = new dcClearedPopupView();

            pView.setFunction(dcClearedPopupView.replayPressed, elvevioHash.hashValue("cvReplay"));
            pView.setFunction(dcClearedPopupView.retryPressed, elvevioHash.hashValue("cvRetry"));
            pView.setFunction(dcClearedPopupView.nextPressed, elvevioHash.hashValue("cvNext"));
            pView.setFunction(dcClearedPopupView.nextZonePressed, elvevioHash.hashValue("cvNextZone"));
            pView.setFunction(dcClearedPopupView.projectSelectPressed, elvevioHash.hashValue("cvProjectSelect"));
            pView.setFunction(dcClearedPopupView.editPressed, elvevioHash.hashValue("cvEdit"));
            pView.setFunction(dcClearedPopupView.savePressed, elvevioHash.hashValue("cvSave"));

            return pView;
        }

        public override void ClearObjects()
        {
            base.ClearObjects();
            m_bLoaded = false;
        }

        /// <summary>
        /// Reads the layout once; ClearObjects resets the flag.
        /// </summary>
        public override void LoadData(FileIO pFile)
        {
            if (m_bLoaded)
            {
                return;
            }

            base.LoadData(pFile);

            getTextByName(elvevioHash.hashValue("m_txtTitle")).setText(EngineManager.Instance.GetString(TextConstants.TEXT_CLEAR_TITLE).ToUpper());
            getButtonByName(elvevioHash.hashValue("m_btRetry")).setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_RETRY));

            // The test layout has no next or project select buttons; the replay and save titles
            // come from the layout data.
            setOptionalTitle(this, "m_btNext", TextConstants.TEXT_NEXT_PROJECT);
            setOptionalTitle(this, "m_btProjectSelect", TextConstants.TEXT_BUTTON_PROJECT_SELECT);
            setOptionalTitle(this, "m_btEdit", TextConstants.TEXT_BUTTON_EDIT);

            m_bLoaded = true;
        }

        /// <summary>
        /// Titles the named button where the layout has it; the normal and test layouts of the
        /// result screens hold different buttons. The failed screen shares this.
        /// </summary>
        public static void setOptionalTitle(itrHudView pView, string pszButton, int iText)
        {
            itrUIObjectButton pButton = pView.getButtonByName(elvevioHash.hashValue(pszButton));
            if (pButton != null)
            {
                pButton.setTitle(EngineManager.Instance.GetString(iText));
            }
        }

        /// <summary>
        /// Fills in the result of the level that was just judged each time the view is pushed.
        /// </summary>
        public override void initImages()
        {
            base.initImages();

            dcCommon pCommon = syveTiaManager.getInstance().GetCommon();
            itrUIObjectText pText = getTextByName(elvevioHash.hashValue("m_txtMessage"));
            pText.setText(pCommon.LevelClearMessage == -1 ? "" : EngineManager.Instance.GetString(pCommon.LevelClearMessage));
            getTextByName(elvevioHash.hashValue("m_txtPayout")).setText(pCommon.convertToDollarString(pCommon.LevelScore));
            getTextByName(elvevioHash.hashValue("m_txtGrade")).setText(pCommon.getGradeString((dcCommon.eDemolitionGrade)pCommon.determineLevelGrade()));

            // Next zone is offered after the last project of an official zone when the next zone
            // is unlocked (zones unlock in order, and the trial unlocks no more than two).
            itrUIObjectButton pNextZone = getButtonByName(elvevioHash.hashValue("m_btNextZone"));
            if (pNextZone != null)
            {
                pNextZone.setHidden(pCommon.LevelType != dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL || pCommon.CurrentOfficialLevelId != dcCommon.LEVELS_PER_ZONE || pCommon.CurrentOfficialZone >= pCommon.m_pSaveGame.getZoneUnlockCount());
            }
        }

        public override void close()
        {
            PhysicsView.getInstance().PhysInput = true;
            base.close();
        }

        /// <summary>
        /// Called by LoadEnd when a replay has loaded while this view is on top: the view closes
        /// and the game runs so the replay can play.
        /// </summary>
        public void onReplayLoaded()
        {
            syveTiaManager.getInstance().GetCommon().Paused = false;
            close();
        }
        #endregion

        public override void onDeviceButtonBack()
        {
            projectSelectPressed(null);
        }
    }
}
