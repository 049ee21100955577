/*
 * Records menu screen that shows saved demolition counts, total payout and the player's gamertag,
 * and runs its four buttons through static handlers that createInstance registers under a hash of
 * each name. LoadData sets localized labels and caches the score text objects once, until
 * ClearObjects drops them; initImages then fills them through updateScreen. submitPressed makes a
 * chain of checks (network, trial mode, sign-in, nonzero payout, repeat score, two-minute wait)
 * before it writes the payout to the lifetime best-score leaderboard, and shows each early exit as
 * a popup. The shared generic popup calls back into this view so the player can be offered
 * sign-in.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Implode
{
    public class dcRecordsMainView : itrBaseView, dcGenericPopupDelegate
    {
        /// <summary>
        /// Set by LoadData and cleared by ClearObjects, so the layout lookups in LoadData run once
        /// per load.
        /// </summary>
        private bool m_bLoaded;

        private itrUIObjectText m_pTxtSuccessScore;
        private itrUIObjectText m_pTxtAPlusScore;
        private itrUIObjectText m_pTxtPayoutScore;

        private itrUIObjectText m_pTxtGamerTag;

        public bool IsLoaded { get { return m_bLoaded; } }

        /// <summary>
        /// The sender must be a button whose parent is this view; the view is found through that
        /// parent, so any other sender makes the casts throw.
        /// </summary>
        public static void backPressed(Object sender)
        {
            itrUIObjectButton sendingObject = (itrUIObjectButton)sender;
            dcRecordsMainView pView = (dcRecordsMainView)sendingObject.getParent();

            syveTiaManager.getInstance().soundMenuBack();
            pView.close();
        }

        //---------------------------------------------------
        public static void leaderboardsPressed(Object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().OnlineLeaderboardView, true);
        }

        public static void myRecordsPressed(Object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().MyRecordsView, true);
        }

        /// <summary>
        /// Checks run in a fixed order and the first one that fails shows its popup and returns.
        /// Sign-in checks come before the payout checks, so a signed-out player with a zero payout
        /// is sent to sign in first.
        /// </summary>
        public static void submitPressed(Object sender)
        {
            itrUIObjectButton sendingObject = (itrUIObjectButton)sender;
            dcRecordsMainView pView = (dcRecordsMainView)sendingObject.getParent();

            OnlineLeaderboardView pOnlineView = syveTiaManager.getInstance().OnlineLeaderboardView;
            dcGenericPopupView pPopupView = syveTiaManager.getInstance().GenericPopupView;

            syveTiaManager.getInstance().soundMenuForward();

            if (!MainApp.bNetworkCallsAllowed)
            {
                pPopupView.setPopupType(ePopupType.POPUP_NETWORKING_DISABLED);
                ViewManager.getInstance().pushView(pPopupView, true);

                return;
            }

            if (MainApp.getInstance.IsTrialMode())
            {
                syveTiaManager.getInstance().UpsellPopup.setPopupState(dcUpsellPopup.eUpsellState.UPSELL_STATE_SUBMIT_SCORE);
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().UpsellPopup, false);
                return;
            }

            // With nobody signed in, PlayerIndex.One cannot be looked up below, so this exit must
            // come before that indexer.
            if (Gamer.SignedInGamers.Count == 0)
            {
                dcGenericPopupView popupView = syveTiaManager.getInstance().GenericPopupView;

                popupView.setPopupType(ePopupType.POPUP_SUBMIT_NO_NAME);
                // Makes this view the popup's delegate, so pressing OK reaches popupOkPressed,
                // which opens sign-in for this popup type.
                popupView.m_pCallback = pView;

                ViewManager.getInstance().pushView(popupView, true);

                return;
            }

            SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];

            // Guests and profiles not on Live both get the same sign-in prompt as having no gamer
            // at all.
            if (gamer.IsGuest || !gamer.IsSignedInToLive)
            {
                dcGenericPopupView popupView = syveTiaManager.getInstance().GenericPopupView;

                popupView.setPopupType(ePopupType.POPUP_SUBMIT_NO_NAME);
                popupView.m_pCallback = pView;

                ViewManager.getInstance().pushView(popupView, true);

                return;
            }

            // Regardless of the XP earned, don't allow uploading a zero score!
            if (syveTiaManager.getInstance().GetCommon().m_pSaveGame.m_iTotalPayout == 0)
            {
                // Show message box telling the user to try earning some XP
                dcGenericPopupView popupView = syveTiaManager.getInstance().GenericPopupView;

                popupView.setPopupType(ePopupType.POPUP_SUBMIT_NO_SCORE);
                // The callback is set here too, but popupOkPressed does nothing for this popup
                // type.
                popupView.m_pCallback = pView;
                ViewManager.getInstance().pushView(popupView, true);
                return;
            }

            // -1 marks that no write has been timed yet and is kept as it is; any other value is
            // refreshed to the seconds that have passed since m_iLastWriteTime.
            if (pOnlineView.m_iSecondsSinceLastWrite != -1)
            {
                // Both tick counts are turned into seconds and subtracted, so a last write made 90
                // seconds ago gives 90.
                pOnlineView.m_iSecondsSinceLastWrite = TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds - TimeSpan.FromTicks(pOnlineView.m_iLastWriteTime.Ticks).TotalSeconds;
            }

            // Check whether the same score is being submitted
            if (syveTiaManager.getInstance().GetCommon().m_pSaveGame.m_iTotalPayout == pOnlineView.m_iLastScoreUploaded)
            {
                dcGenericPopupView popupView = syveTiaManager.getInstance().GenericPopupView;

                // A repeat of the last uploaded score writes nothing and still reports success.
                popupView.setPopupType(ePopupType.POPUP_SUBMISSION_SUCCESSFUL);

                ViewManager.getInstance().pushView(popupView, true);

                return;
            }

            // A new score within 120 seconds of the last timed write is refused: 90 seconds after
            // a write shows the failure popup, while 120 or more goes on to the write.
            if ((pOnlineView.m_iSecondsSinceLastWrite != -1) && (pOnlineView.m_iSecondsSinceLastWrite < (120)))
            {
                dcGenericPopupView popupView = syveTiaManager.getInstance().GenericPopupView;

                popupView.setPopupType(ePopupType.POPUP_SUBMISSION_FAILED);

                ViewManager.getInstance().pushView(popupView, true);

                return;
            }

            try
            {
                // The payout is used both as the rating and as the "Score" column, and the time of
                // the write goes in "TimeStamp".
                LeaderboardWriter lw = gamer.LeaderboardWriter;

                LeaderboardEntry le = lw.GetLeaderboard(LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime));

                le.Rating = syveTiaManager.getInstance().GetCommon().m_pSaveGame.m_iTotalPayout;

                le.Columns.SetValue("Score", syveTiaManager.getInstance().GetCommon().m_pSaveGame.m_iTotalPayout);
                le.Columns.SetValue("TimeStamp", DateTime.Now);

                // Stored before the popup, so pressing submit again with the same payout stops at
                // the repeat-score check.
                pOnlineView.m_iLastScoreUploaded = syveTiaManager.getInstance().GetCommon().m_pSaveGame.m_iTotalPayout;

                // Moved this here because for testing the pop-up needs to wait
                // for the writes to actually complete
                pOnlineView.resetLastWriteTime();
                pOnlineView.resetLastReadTime();

                dcGenericPopupView popupView2 = syveTiaManager.getInstance().GenericPopupView;

                popupView2.setPopupType(ePopupType.POPUP_SUBMISSION_SUCCESSFUL);

                ViewManager.getInstance().pushView(popupView2, true);
            }
            catch (GameUpdateRequiredException)
            {
                // An update-required error is handed to the app and no result popup is pushed.
                MainApp.getInstance.HandleGameUpdateRequired();
                return;
            }
            catch (Exception)
            {
                // Every other exception goes to the manager's error handler with code 23 and no
                // result popup.
                syveTiaManager.getInstance().onUnknownError(23);
                return;
            }
        }

        /// <summary>
        /// The four handlers are registered under the hash of their names, and the view is marked
        /// opaque.
        /// </summary>
        public static dcRecordsMainView createInstance()
        {
            dcRecordsMainView pView = new dcRecordsMainView();

            if (pView == null)
                return null;

            pView.setFunction(backPressed, ELVEVIO.elvevioHash.hashValue("backPressed"));
            pView.setFunction(submitPressed, ELVEVIO.elvevioHash.hashValue("submitPressed"));
            pView.setFunction(leaderboardsPressed, ELVEVIO.elvevioHash.hashValue("leaderboardsPressed"));
            pView.setFunction(myRecordsPressed, ELVEVIO.elvevioHash.hashValue("myRecordsPressed"));

            pView.m_bOpaque = true;
            return pView;
        }

        //---------------------------------------------------------
        // Function : Render
        // Arguments: None
        // Returns : void
        //---------------------------------------------------------
        public override void Render()
        {
            base.Render();
        }

        /// <summary>
        /// Dropping the cached text objects and clearing m_bLoaded lets the next LoadData look
        /// everything up again in the new layout.
        /// </summary>
        public override void ClearObjects()
        {
            base.ClearObjects();

            m_pTxtPayoutScore = null;
            m_pTxtAPlusScore = null;
            m_pTxtSuccessScore = null;

            m_pTxtGamerTag = null;

            m_bLoaded = false;
        }

        //---------------------------------------------------------
        // Function : LoadData
        //
        // Arguments:
        // FileIO pFile
        //
        // Returns :
        // void
        //---------------------------------------------------------
        public override void LoadData(FileIO pFile)
        {
            // A second call while loaded returns at once, so base.LoadData does not run twice.
            if (m_bLoaded == true)
            {
                return;
            }

            base.LoadData(pFile);

            // Set Localized text

            itrUIObjectButton pButton = this.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btSubmit"));
            // Each button and label is found by the hash of its layout name and given localized
            // text; a name missing from the layout would leave a null here.
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_SUBMIT_ONLINE));

            pButton = this.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btBack"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK));

            pButton = this.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btMyRecords"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_MY_RECORDS));

            pButton = this.getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btLeaderboards"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_WORLDWIDE_BEST));

            itrUIObjectText pText = this.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtTitle"));
            pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_RECORDS));

            pText = this.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtPayout1"));
            pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_RECORDS_PAYOUT_PART1));

            pText = this.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtPayout2"));
            pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_RECORDS_PAYOUT_PART2));

            pText = this.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtSuccessHdr"));
            pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_SUCCESSFUL_DEMOLITIONS));

            pText = this.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtAPlusHdr"));
            pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_S_GRADE_DEMOLITIONS));

            // Cache off text objects for easier modification
            m_pTxtPayoutScore = this.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtPayoutScore"));
            m_pTxtAPlusScore = this.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtAPlusScore"));
            m_pTxtSuccessScore = this.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtSuccessScore"));

            m_pTxtGamerTag = this.getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtGamertag"));

            m_bLoaded = true;
        }

        //---------------------------------------------------------
        // Function : PushCommonElementsFront
        //
        // Arguments:
        // None
        //
        // Returns :
        // void
        //---------------------------------------------------------
        public override void PushCommonElementsFront()
        {
        }

        //---------------------------------------------------------
        // Function : initImages
        //
        // Arguments:
        // none
        //
        // Returns :
        // void
        //---------------------------------------------------------
        public override void initImages()
        {
            base.initImages();

            // updateScreen needs the text objects cached by LoadData, so this must not run before
            // the view is loaded.
            updateScreen();
        }

        //---------------------------------------------------------
        // Function : releaseImages
        //
        // Arguments:
        // none
        //
        // Returns :
        // void
        //---------------------------------------------------------
        public override void releaseImages()
        {
            base.releaseImages();
        }

        //---------------------------------------------------------
        // Function : close
        //
        // Arguments:
        // none
        //
        // Returns :
        // void
        //---------------------------------------------------------
        public override void close()
        {
            // Make sure to turn physics back on for main menu
            PhysicsView.getInstance().PhysInput = true;

            base.close();
        }

        //---------------------------------------------------------
        // Function : OnDeviceButtonBack
        //
        // Arguments:
        // none
        //
        // Returns :
        // void
        //---------------------------------------------------------

        public override void onDeviceButtonBack()
        {
            // The back button is passed as sender because backPressed finds the view through the
            // button's parent.
            backPressed(getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btBack")));
        }

        /// <summary>
        /// Counts are turned into strings by appending "", and the payout goes through
        /// convertToDollarString. The gamertag is shown for any signed-in player who is not a
        /// guest, even one not on Live, unlike the stricter check in submitPressed.
        /// </summary>
        public void updateScreen()
        {
            m_pTxtSuccessScore.setText(syveTiaManager.getInstance().GetCommon().m_pSaveGame.m_iSuccessfulDemos + "");
            m_pTxtAPlusScore.setText(syveTiaManager.getInstance().GetCommon().m_pSaveGame.m_iGrade_S_Demos + "");

            m_pTxtPayoutScore.setText(syveTiaManager.getInstance().GetCommon().convertToDollarString(syveTiaManager.getInstance().GetCommon().m_pSaveGame.m_iTotalPayout));

            // With no signed-in gamer the guest name is shown, and the return skips the
            // PlayerIndex.One lookup.
            if (Gamer.SignedInGamers.Count == 0)
            {
                m_pTxtGamerTag.setText(EngineManager.Instance.GetString(TextConstants.TEXT_GUEST_NAME));
                return;
            }

            SignedInGamer gamer = Gamer.SignedInGamers[PlayerIndex.One];

            if (gamer.IsGuest)
            {
                m_pTxtGamerTag.setText(EngineManager.Instance.GetString(TextConstants.TEXT_GUEST_NAME));
            }
            else
            {
                m_pTxtGamerTag.setText(gamer.Gamertag);
            }
        }

        #region dcGenericPopupDelegate Members
        /// <summary>
        /// The popup is shared, so its current type tells which prompt was confirmed; only the
        /// no-name prompt leads to sign-in.
        /// </summary>
        public void popupOkPressed()
        {
            if (syveTiaManager.getInstance().GenericPopupView.getPopupType() == ePopupType.POPUP_SUBMIT_NO_NAME)
            {
                MainApp.getInstance.ShowSignIn();
            }
        }

        /// <summary>
        /// Cancel just closes the popup, with nothing to do here.
        /// </summary>
        public void popupCancelPressed()
        {
        }
        #endregion
    }
}
