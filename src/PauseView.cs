/*
 * A pause menu view whose five static button callbacks are bound to hashed names in
 * createInstance, and each returns early unless this view is the one currently shown. LoadData
 * pulls the named buttons and title text out of the loaded layout, sets their titles and stores
 * the project-select and download-zones buttons. It runs once until ClearObjects resets the flag.
 * initImages must run after LoadData, because it shows exactly one of those two stored buttons
 * depending on the manager's ReturnView. close decides whether to unpause based on whether options
 * were visited and the difficulty changed.
 */
namespace Implode
{
    using Microsoft.Xna.Framework;
using ELVEVIO;

    public class PauseView : itrBaseView
    {
        #region members
        private itrUIObjectButton m_pBtnProjectSelect;
        private itrUIObjectButton m_pBtnDownloadZones;
        /// <summary>
        /// Set to true by the options, project-select and download-zones callbacks; close reads it
        /// to decide whether play resumes.
        /// </summary>
        private bool m_bOptionsVisited;
        /// <summary>
        /// Guards LoadData so the layout lookups and title setting happen once; ClearObjects sets
        /// it back to false.
        /// </summary>
        private bool m_bLoaded = false;
        #endregion
        #region accessors
        public bool IsLoaded 
        { 
            get { return m_bLoaded; }
        }
        #endregion

        #region callback methods
        public static void resumePressed(object sender)
        {
            // Ignores the press whenever another view, such as a pushed options view or popup, is
            // on top.
            if (ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().PauseView)
            {
                return;
            }
            syveTiaManager.getInstance().soundMenuForward();
            syveTiaManager.getInstance().PauseView.close();
        }

        public static void nextProjectPressed(object sender)
        {
            if (ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().PauseView)
            {
                return;
            }
            // The view is closed first, so close's unpause logic runs before the next level
            // starts.
            syveTiaManager.getInstance().PauseView.close();
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_MENU_LOAD);
            syveTiaManager.getInstance().nextLevel();
        }

        public static void optionsPressed(object sender)
        {
            itrUIObjectButton myButton = (itrUIObjectButton)sender;
            // The sender must be a button whose parent is a PauseView, otherwise the cast throws.
            PauseView pPauseView = (PauseView)myButton.getParent();

            if (ViewManager.getInstance().getCurrentView() != pPauseView)
            {
                return;
            }

            pPauseView.m_bOptionsVisited = true;
            pPauseView.ResetInput();
            syveTiaManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().OptionsView, true);
        }

        public static void projectSelectPressed(object sender)
        {
            itrUIObjectButton myButton = (itrUIObjectButton)sender;
            PauseView pPauseView = (PauseView)myButton.getParent();

            if (ViewManager.getInstance().getCurrentView() != pPauseView)
            {
                return;
            }
            pPauseView.m_bOptionsVisited = true;
            syveTiaManager.getInstance().soundMenuForward();
            
            // The shared popup is reconfigured as an exit-gameplay confirmation on every press
            // before being pushed; options is pushed with true here, the popup with false.
            dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;


            if (pPauseView != null)
            {
                pPopup.setPopupType(ePopupType.POPUP_CONFIRM_EXIT_GAMEPLAY);
                pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_CONFIRM_EXIT_GAME));
                ViewManager.getInstance().pushView(pPopup, false);
            }
        }
        public static void downloadZonesPressed(object sender)
        {
            itrUIObjectButton myButton = (itrUIObjectButton)sender;
            PauseView pPauseView = (PauseView)myButton.getParent();

            if (ViewManager.getInstance().getCurrentView() != pPauseView)
            {
                return;
            }
            pPauseView.m_bOptionsVisited = true;
            syveTiaManager.getInstance().soundMenuForward();


            // Only the two download return views change the game mode; any other ReturnView leaves
            // just the sound and the visited flag as effects.
            switch(syveTiaManager.getInstance().ReturnView)
            {
                case syveTiaManager.eReturnView.RETURN_VIEW_DOWNLOAD_LIST:
                    syveTiaManager.getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_RETURNING_TO_DOWNLOADSLIST);
                    break;
                case syveTiaManager.eReturnView.RETURN_VIEW_DOWNLOAD_PROJ_SELECT:
                    syveTiaManager.getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_RETURNING_TO_DOWNLOAD_PROJ_SELECT);
                    break;
            }
        }
        #endregion

        #region itrUIView override

        public static PauseView createInstance()
        {
            PauseView pView = new PauseView();

            if (pView == null)
            {
                return null;
            }

            // The hashed names must match the function names referenced by the layout that
            // LoadData reads; wrapping two of them in FUNC_PTR explicitly builds the same delegate
            // the others get implicitly.
            pView.setFunction(PauseView.resumePressed, elvevioHash.hashValue("pvResume"));
            pView.setFunction(PauseView.nextProjectPressed, elvevioHash.hashValue("pvNextProject"));
            pView.setFunction(new FUNC_PTR(PauseView.projectSelectPressed), elvevioHash.hashValue("pvProjectSelect"));
            pView.setFunction(new FUNC_PTR(PauseView.downloadZonesPressed), elvevioHash.hashValue("pvDownloadZones"));
            pView.setFunction(PauseView.optionsPressed, elvevioHash.hashValue("options"));

            return pView;
        }
    
        public override void Render()
        {
            base.Render();
        }

        public override void ClearObjects()
        {
            base.ClearObjects();
            m_pBtnDownloadZones = null;
            m_pBtnProjectSelect = null;
            m_bLoaded = false;

        }
        public override void LoadData(FileIO pFile)
        {
            if (m_bLoaded)
            {
                return;
            }

            base.LoadData(pFile);
            itrUIObjectButton myButton;

            myButton = getButtonByName(elvevioHash.hashValue("m_btResume"));
            // getButtonByName's result is used without a null check, so each of these names must
            // exist in the layout.
            myButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_RESUME));

            myButton = getButtonByName(elvevioHash.hashValue("m_btNextProject"));
            myButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_NEXT_PROJECT));

            myButton = getButtonByName(elvevioHash.hashValue("m_btOptions"));
            myButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_HELP_OPTIONS));

            itrUIObjectText txt = getTextByName(elvevioHash.hashValue("m_txtTitle"));
            txt.setText(EngineManager.Instance.GetString(TextConstants.TEXT_PAUSED).ToUpper());

            // The download-zones button keeps whatever title the layout gives it; only project
            // select gets a localized title.
            m_pBtnDownloadZones = getButtonByName(elvevioHash.hashValue("m_btDownloadZones"));
            m_pBtnProjectSelect = getButtonByName(elvevioHash.hashValue("m_btProjectSelect"));
            m_pBtnProjectSelect.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_PROJECT_SELECT));
            
            m_bLoaded = true;
        }

        public override void initImages()
        {
            base.initImages();

            // Both stored buttons must be non-null here, so LoadData has to have run; a ReturnView
            // not listed leaves both buttons' visibility unchanged.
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
        }

        public override void releaseImages() 
        {
            base.releaseImages();
        }

        public override void close()
        {
            // The condition reduces to "not (visited and difficulty changed)". For example, if
            // options was visited and the difficulty was changed, the Paused flag stays set and
            // sounds stay paused; otherwise both are cleared and input is reset.
            if (!m_bOptionsVisited || (m_bOptionsVisited && !syveTiaManager.getInstance().OptionsView.getDifficultyChanged()))
            {
                syveTiaManager.getInstance().GetCommon().Paused = false;
                EngineManager.Instance.GetAudioManager().UnPauseSounds();
                ResetInput();
            }
            // Physics input is re-enabled on every close, whichever branch was taken above.
            PhysicsView.getInstance().PhysInput = true;
            base.close();
        }
        #endregion

        public override void onDeviceButtonBack()
        {
            // The device back button behaves like Resume, passing the resume button as the sender;
            // resumePressed does not use the sender.
            resumePressed(getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btResume")));
        }
    }
}
