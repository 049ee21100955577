/*
 * The popup has one close button, bound by name hash in createInstance. LoadData reads the layout
 * and keeps the title and description text objects. Each time the view is pushed, initImages fills
 * those objects from dcCommon's NotificationType. ClearObjects drops the references and the loaded
 * flag, so initImages depends on LoadData having run since the last ClearObjects. The device back
 * button acts as the close button.
 */
namespace Implode
{
    using ELVEVIO;

    /// <summary>
    /// Popup pushed over the cleared screen when dcCommon.determineNotificationText has set a
    /// notification; it shows that notification's header and text, and closes.
    /// </summary>
    public class dcNotificationPopup : itrBaseView
    {
        #region members
        private bool m_bLoaded = false;
        private itrUIObjectText m_pTxtTitle;
        private itrUIObjectText m_pTxtDescription;
        #endregion

        #region callback methods
        public static void closePressed(object sender)
        {
            dcNotificationPopup pView = syveTiaManager.getInstance().NotificationPopup;
            // The callback is static and can run while another view is on top, so it acts only
            // when this popup is the current view.
            if (ViewManager.getInstance().getCurrentView() != pView)
            {
                return;
            }
            syveTiaManager.getInstance().soundMenuBack();
            pView.close();
        }
        #endregion

        #region itrUIView override
        public static dcNotificationPopup createInstance()
        {
            dcNotificationPopup pView = new dcNotificationPopup();
            pView.setFunction(dcNotificationPopup.closePressed, elvevioHash.hashValue("npClose"));
            return pView;
        }

        public override void ClearObjects()
        {
            base.ClearObjects();
            // These are dropped along with the layout objects; the next LoadData fetches them
            // again by name.
            m_pTxtTitle = null;
            m_pTxtDescription = null;
            m_bLoaded = false;
        }

        public override void LoadData(FileIO pFile)
        {
            // The layout is read only once until ClearObjects resets this flag.
            if (m_bLoaded)
            {
                return;
            }

            base.LoadData(pFile);
            m_pTxtTitle = getTextByName(elvevioHash.hashValue("m_txtTitle"));
            m_pTxtDescription = getTextByName(elvevioHash.hashValue("m_txtDescription"));
            getButtonByName(elvevioHash.hashValue("m_btClose")).setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_PRESS_TO_CONTINUE));
            m_bLoaded = true;
        }

        /// <summary>
        /// Shows the header and text of the notification set for the level just cleared.
        /// </summary>
        public override void initImages()
        {
            base.initImages();

            // Zone unlocked is the default, so any notification type not matched below shows the
            // zone-unlocked header and text.
            int iTitle = TextConstants.TEXT_NOTIF_HDR_ZONE_UNLOCKED;
            int iText = TextConstants.TEXT_NOTIF_TXT_ZONE_UNLOCKED;
            switch (syveTiaManager.getInstance().GetCommon().NotificationType)
            {
                case dcCommon.eNotificationType.NOTIFICATION_SUBMIT_ONLINE_UNLOCKED:
                    iTitle = TextConstants.TEXT_NOTIF_HDR_ONLINE_UNLOCKED;
                    iText = TextConstants.TEXT_NOTIF_TXT_ONLINE_UNLOCKED;
                    break;
                case dcCommon.eNotificationType.NOTIFICATION_ZONE_FULLY_CLEARED:
                    iTitle = TextConstants.TEXT_NOTIF_HDR_ZONE_CLEARED;
                    iText = TextConstants.TEXT_NOTIF_TXT_ZONE_CLEARED;
                    break;
                case dcCommon.eNotificationType.NOTIFICATION_ALL_ZONE_PROJECTS_S_GRADE:
                    iTitle = TextConstants.TEXT_NOTIF_HDR_ZONE_ALL_S_GRADE;
                    iText = TextConstants.TEXT_NOTIF_TXT_ZONE_ALL_S_GRADE;
                    break;
                case dcCommon.eNotificationType.NOTIFICATION_EVERY_PROJECT_S_GRADE:
                    iTitle = TextConstants.TEXT_NOTIF_HDR_ALL_PROJECTS_S;
                    iText = TextConstants.TEXT_NOTIF_TXT_ALL_PROJECTS_S;
                    break;
                // All projects cleared reuses the zone-cleared header but has its own text.
                case dcCommon.eNotificationType.NOTIFICATION_ALL_PROJECTS_CLEARED:
                    iTitle = TextConstants.TEXT_NOTIF_HDR_ZONE_CLEARED;
                    iText = TextConstants.TEXT_NOTIF_TXT_ALL_PROJECTS_CLEAR;
                    break;
            }
            m_pTxtTitle.setText(EngineManager.Instance.GetString(iTitle));
            m_pTxtDescription.setText(EngineManager.Instance.GetString(iText));
        }
        #endregion

        public override void onDeviceButtonBack()
        {
            // Passing null is enough, since closePressed ignores its sender and still checks that
            // this popup is on top.
            closePressed(null);
        }
    }
}
