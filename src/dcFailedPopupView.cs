namespace Implode
{
    using ELVEVIO;

    /// <summary>
    /// Level-failed screen: retry, replay and project select, and in editor test mode edit. Its
    /// button callbacks are static and are bound by name hash in createInstance.
    /// </summary>
    public class dcFailedPopupView : itrBaseView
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
        /// Each acts only while this view is on top, as the cleared screen's do.
        /// </summary>
        public static void retryPressed(object sender)
        {
            dcClearedPopupView.retry(syveTiaManager.getInstance().FailedView);
        }

        public static void replayPressed(object sender)
        {
            dcClearedPopupView.replay(syveTiaManager.getInstance().FailedView);
        }

        public static void projectSelectPressed(object sender)
        {
            dcClearedPopupView.leaveLevel(syveTiaManager.getInstance().FailedView);
        }

        public static void editPressed(object sender)
        {
            dcClearedPopupView.edit(syveTiaManager.getInstance().FailedView);
        }
        #endregion

        #region itrUIView override
        public static dcFailedPopupView createInstance()
        {
            dcFailedPopupView pView = new dcFailedPopupView();

            pView.setFunction(dcFailedPopupView.retryPressed, elvevioHash.hashValue("fvRetry"));
            pView.setFunction(dcFailedPopupView.replayPressed, elvevioHash.hashValue("fvReplay"));
            pView.setFunction(dcFailedPopupView.projectSelectPressed, elvevioHash.hashValue("fvProjectSelect"));
            pView.setFunction(dcFailedPopupView.editPressed, elvevioHash.hashValue("fvEdit"));

            return pView;
        }

        public override void ClearObjects()
        {
            base.ClearObjects();
            m_bLoaded = false;
        }

        /// <summary>
        /// Reads the layout once; ClearObjects resets the flag. The replay title comes from the
        /// layout data, and the test layout has no project select button.
        /// </summary>
        public override void LoadData(FileIO pFile)
        {
            if (m_bLoaded)
            {
                return;
            }

            base.LoadData(pFile);

            getTextByName(elvevioHash.hashValue("m_txtTitle")).setText(EngineManager.Instance.GetString(TextConstants.TEXT_FAILED_TITLE).ToUpper());
            getButtonByName(elvevioHash.hashValue("m_btRetry")).setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_RETRY));

            dcClearedPopupView.setOptionalTitle(this, "m_btProjectSelect", TextConstants.TEXT_BUTTON_PROJECT_SELECT);
            dcClearedPopupView.setOptionalTitle(this, "m_btEdit", TextConstants.TEXT_BUTTON_EDIT);

            m_bLoaded = true;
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
