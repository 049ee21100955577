/*
 * Shows an online high-score list read from the XNA gamer services leaderboard, 100 entries at a
 * time, inside a scroll view. Opening the view (initImages) or toggling the type (typePressed)
 * reads again only if no read is recorded or the last one is at least 120 seconds old; otherwise
 * the cached reader is shown again. requestList starts an asynchronous read, and the static
 * callbacks find the view through syveTiaManager, store the reader's entries under a lock and call
 * updateScreen. Failures only set flags such as m_bShowFailPopup, and Update turns those flags
 * into popups. Next and previous buttons page the stored worldwide reader and shift m_iScoreOffset
 * to match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ELVEVIO;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Implode
{
    public class OnlineLeaderboardView : itrBaseView
    {
        public enum eLeaderboardType
        {
	        LEADERBOARD_FRIENDS,
	        LEADERBOARD_GLOBAL,
        }

        /// <summary>
        /// Page size for every read. It is also the number of label rows built in createInstance
        /// and the step that the next and previous buttons move the rank offset by.
        /// </summary>
        private const int MAX_SCORES_DISPLAY = 100;
        /// <summary>
        /// Minimum age in seconds of the last read before opening the view or switching type starts
        /// a new read instead of reusing the cached reader.
        /// </summary>
        public const int LEADERBOARD_REQ_TIME_MIN_SEC = 120;

        /// <summary>
        /// -1 means no read is recorded, so the next check always requests. Otherwise it holds the
        /// seconds since m_iLastReadTime, recomputed just before each check.
        /// </summary>
        public double m_iSecondsSinceLastRead = -1;
        public double m_iSecondsSinceLastWrite = -1;

        /// <summary>
        /// Also set from outside this class. The shown code only initializes it and never reads it.
        /// </summary>
        public int m_iLastScoreUploaded;

        public DateTime m_iLastWriteTime;
        public DateTime m_iLastReadTime;

        /// <summary>
        /// Popup that Update shows when m_bShowGenericPopup is set; POPUP_UNKNOWN_ERROR takes a
        /// separate path there.
        /// </summary>
        public ePopupType m_eGenericPopupType = ePopupType.POPUP_NONE;

        public bool m_bShowGenericPopup;
        /// <summary>
        /// Set by requestList, the callbacks and cache checks instead of pushing a popup directly.
        /// The next Update pushes the connection-failed popup and clears it.
        /// </summary>
        private bool m_bShowFailPopup;

        /// <summary>
        /// Keeps LoadData from running twice; ClearObjects resets it.
        /// </summary>
        private bool m_bLoaded;

        private bool m_bRequestingList;

        private eLeaderboardType m_eCurrentLeaderboard = eLeaderboardType.LEADERBOARD_GLOBAL;

        /// <summary>
        /// Row index whose labels keep their colour when clearScrollView resets the others to
        /// white. initImages sets it to -1, so every row is reset.
        /// </summary>
        private int m_iRank;
        /// <summary>
        /// Zero-based rank of the first displayed row. updateScreen adds row index + 1 to it to
        /// print each rank.
        /// </summary>
        private int m_iScoreOffset;

        public itrUIObjectActivityIndicator m_pActivityIndicator;

        /// <summary>
        /// Guards the callbacks' updates of m_pLeaderboardEntries and m_pWorldwideLeaderboard.
        /// </summary>
        private object leaderboardLockObject = new Object();

        private ReadOnlyCollection<LeaderboardEntry> m_pLeaderboardEntries;

        private itrUIObjectButton m_pBtnNext;
        private itrUIObjectButton m_pBtnPrev;
        private itrUIObjectText m_pTxtNoHighscores;
        private itrUIObjectScrollView m_pScrollView;
        private List<itrUIObjectText> m_pRankLabels;
        private List<itrUIObjectText> m_pNameLabels;
        private List<itrUIObjectText> m_pPayoutLabels;
        private List<itrUIObjectText> m_pDateLabels;

        /// <summary>
        /// Only compared with null here; no shown code assigns it.
        /// </summary>
        private LeaderboardReader m_pFriendsLeaderboard;
        /// <summary>
        /// Reader from the last completed BeginRead. Paging and the prev/next button states always
        /// use it, whichever type is selected.
        /// </summary>
        private LeaderboardReader m_pWorldwideLeaderboard;

        public bool IsLoaded
        {
            get
            {
                return m_bLoaded;
            }
        }

        public static void backPressed(Object sender)
        {
            itrUIObjectButton pBtn = (itrUIObjectButton) sender;
            OnlineLeaderboardView pView = (OnlineLeaderboardView) pBtn.getParent();
            syveTiaManager.getInstance().soundMenuBack();
            pView.close();
        }

        /// <summary>
        /// Adds 100 to the offset before the page request completes and shows Prev at once, since
        /// any page after a next press has a page above it. LeaderboardPageDownCallback redraws and
        /// sets the button states from the reader.
        /// </summary>
        public static void nextPressed(Object sender)
        {
            itrUIObjectButton pBtn = (itrUIObjectButton) sender;
            OnlineLeaderboardView pView = (OnlineLeaderboardView) pBtn.getParent();
            pView.m_pBtnNext.setEnable(false);
            syveTiaManager.getInstance().soundMenuForward();
            pView.m_iScoreOffset += MAX_SCORES_DISPLAY;
            pView.m_pActivityIndicator.startAnimating();
            pView.m_pBtnPrev.setHidden(false);
            pView.m_pBtnPrev.setEnable(true);

            pView.m_pActivityIndicator.startAnimating();
            pView.m_pWorldwideLeaderboard.BeginPageDown(LeaderboardPageDownCallback, pView.m_pWorldwideLeaderboard);
        }

        /// <summary>
        /// Lowers the offset by 100 and clamps it at 0; for example 100 becomes 0, which also hides
        /// and disables Prev. LeaderboardPageUpCallback then replaces the entries and sets the
        /// button states from the reader.
        /// </summary>
        public static void prevPressed(Object sender)
        {
            itrUIObjectButton pBtn = (itrUIObjectButton) sender;
            OnlineLeaderboardView pView = (OnlineLeaderboardView) pBtn.getParent();
            pView.m_pBtnPrev.setEnable(false);
            syveTiaManager.getInstance().soundMenuForward();
            pView.m_iScoreOffset -= MAX_SCORES_DISPLAY;
            if (pView.m_iScoreOffset <= 0)
            {
                pView.m_iScoreOffset = 0;
                pView.m_pBtnPrev.setHidden(true);
                pView.m_pBtnPrev.setEnable(false);
            }

            pView.m_pActivityIndicator.startAnimating();
            pView.m_pWorldwideLeaderboard.BeginPageUp(LeaderboardPageUpCallback, pView.m_pWorldwideLeaderboard);
        }

        /// <summary>
        /// Flips between friends and global, then either starts a new read or redraws from cache
        /// under the same 120-second rule as initImages.
        /// </summary>
        public static void typePressed(Object sender)
        {
            itrUIObjectButton pBtn = (itrUIObjectButton) sender;
            OnlineLeaderboardView pView = (OnlineLeaderboardView) pBtn.getParent();
            if (pView.m_eCurrentLeaderboard == eLeaderboardType.LEADERBOARD_FRIENDS)
            {
                pView.m_eCurrentLeaderboard = eLeaderboardType.LEADERBOARD_GLOBAL;
            }
            else
            {
                pView.m_eCurrentLeaderboard = eLeaderboardType.LEADERBOARD_FRIENDS;
            }

            // refresh if buffer expired
            if (pView.m_iSecondsSinceLastRead != -1d)
            {
                // Elapsed seconds from tick differences. For example, a read 90 seconds ago gives
                // 90, which is below 120, so the cached data is reused.
                pView.m_iSecondsSinceLastRead = TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds - TimeSpan.FromTicks(pView.m_iLastReadTime.Ticks).TotalSeconds;
            }

            if (pView.m_iSecondsSinceLastRead == -1d || pView.m_iSecondsSinceLastRead >= LEADERBOARD_REQ_TIME_MIN_SEC)
            {
                pView.requestList();
            }
            else
            {
                // Reuses the cache only if the reader for the newly selected type exists;
                // otherwise it asks Update to show the failure popup.
                if (pView.m_pFriendsLeaderboard != null && pView.m_eCurrentLeaderboard == eLeaderboardType.LEADERBOARD_FRIENDS ||
                    pView.m_pWorldwideLeaderboard != null && pView.m_eCurrentLeaderboard == eLeaderboardType.LEADERBOARD_GLOBAL)
                {
                    pView.m_pTxtNoHighscores.setHidden(true);
                    pView.m_pScrollView.setContentOffset(0.0f, 0.0f);
                    pView.updateScreen();
                }
                else
                {
                    pView.m_bShowFailPopup = true;
                }
            }
        }

        /// <summary>
        /// Builds the view once: it registers the back, next and prev handlers under hashed names
        /// and creates the centred activity indicator. It also creates 100 rows of four rotated
        /// labels that updateScreen reuses, then loads the HUD layout.
        /// </summary>
        public static OnlineLeaderboardView createInstance()
        {
            OnlineLeaderboardView pView = new OnlineLeaderboardView();
            if (pView == null)
            {
                return null;
            }

            pView.setFunction(backPressed, elvevioHash.hashValue("backPressed"));
            pView.setFunction(nextPressed, elvevioHash.hashValue("nextPressed"));
            pView.setFunction(prevPressed, elvevioHash.hashValue("prevPressed"));

            pView.m_pActivityIndicator = itrUIObjectActivityIndicator.createInstance(new Vector2(40, 40), new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf()), pView);
            pView.m_pActivityIndicator.setImage(EngineManager.Instance.getImage(SpriteConstants.SP_SETID(5120)), AnimationConstants.ANI_SETID(AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY), AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY), true);

            pView.m_pRankLabels = new List<itrUIObjectText>();
            pView.m_pNameLabels = new List<itrUIObjectText>();
            pView.m_pPayoutLabels = new List<itrUIObjectText>();
            pView.m_pDateLabels = new List<itrUIObjectText>();
            // Only the starting frame; updateScreen moves every label with setCenter when it adds
            // the label to the scroll view.
            float yOffset = 20;
            itrUIObjectText pLabel = null;
            for (int i = 0; i < MAX_SCORES_DISPLAY; i++)
            {
                pLabel = itrUIObjectText.createInstance(25, pView);
                pLabel.setFrame(40, yOffset);
                pLabel.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_LEFT);
                pLabel.setAlignment(Font.Alignment.ALIGN_CENTER);
                pLabel.setFont(2);
                pLabel.setRotation(90);
                pView.m_pRankLabels.Add(pLabel);

                pLabel = itrUIObjectText.createInstance(25, pView);
                pLabel.setFrame(200, yOffset);
                pLabel.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_LEFT);
                pLabel.setAlignment(Font.Alignment.ALIGN_LEFT);
                pLabel.setFont(2);
                pLabel.setRotation(90);

                pView.m_pNameLabels.Add(pLabel);
                pLabel = itrUIObjectText.createInstance(25, pView);
                pLabel.setFrame(80, yOffset);
                pLabel.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_LEFT);
                pLabel.setAlignment(Font.Alignment.ALIGN_CENTER);
                pLabel.setFont(2);
                pLabel.setRotation(90);

                pView.m_pPayoutLabels.Add(pLabel);
                pLabel = itrUIObjectText.createInstance(25, pView);
                pLabel.setFrame(80, yOffset);
                pLabel.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_LEFT);
                pLabel.setAlignment(Font.Alignment.ALIGN_CENTER);
                pLabel.setFont(2);
                pLabel.setRotation(90);

                pView.m_pDateLabels.Add(pLabel);
            }

            pView.m_bOpaque = true;
            pView.m_iScoreOffset = 0;
            syveTiaManager.getInstance().LoadHudView(pView, EngineManager.Instance.getUiConfigFilename(16));

            return pView;
        }

        /// <summary>
        /// Turns the flags left by requests and callbacks into popups from the update loop. The
        /// failure flag is handled first, then the generic popup flag.
        /// </summary>
        override public void Update(float fTimeElapsed)
        {
	        base.Update(fTimeElapsed);
	        if (m_bShowFailPopup)
	        {
		        m_bShowFailPopup = false;
		        dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
		        pPopup.setPopupType(ePopupType.POPUP_CONNECTION_FAILED);
		        ViewManager.getInstance().pushView(pPopup, true);
                pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_SUBMISSION_FAILED_DESC));
	        }

	        if (m_bShowGenericPopup)
	        {
		        m_bShowGenericPopup = false;

                // A generic popup ends any pending request, so the spinner stops.
                m_pActivityIndicator.stopAnimating();
                if (m_eGenericPopupType == ePopupType.POPUP_UNKNOWN_ERROR)
		        {
			        // Unknown errors go to the manager's handler and return before any popup is
			        // pushed.
			        syveTiaManager.getInstance().onUnknownError(21);
			        return;
		        }

		        dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
		        pPopup.setPopupType(m_eGenericPopupType);
		        ViewManager.getInstance().pushView(pPopup, true);
	        }
        }

        override public void Render()
        {
            base.Render();
        }

        /// <summary>
        /// Drops the references taken in LoadData and clears m_bLoaded so the next LoadData looks
        /// the controls up again. The label lists and the indicator built in createInstance are
        /// kept.
        /// </summary>
        override public void ClearObjects()
        {
	        base.ClearObjects();
	        m_pBtnNext = null;
	        m_pBtnPrev = null;
	        m_pTxtNoHighscores = null;
	        m_pScrollView = null;

	        m_bLoaded = false;
        }

        /// <summary>
        /// Sets the localized titles and headers from the loaded layout and keeps the no-scores
        /// text and the paging buttons. It creates the scroll view over the border image's size and
        /// position and registers it for rendering and input.
        /// </summary>
        override public void LoadData(FileIO pFile)
        {
	        if (m_bLoaded)
		        return;

	        base.LoadData(pFile);

	        itrUIObjectButton pBtn = getButtonByName(elvevioHash.hashValue("m_btBack"));
	        pBtn.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK));

	        // World Wide/Friends button
	        pBtn = getButtonByName(elvevioHash.hashValue("m_btChangeType"));
	        pBtn.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CHANGE_LEADERBOARD));
	        // The friends/worldwide toggle is loaded but kept hidden.
	        pBtn.setHidden(true);

	        itrUIObjectText pText = getTextByName(elvevioHash.hashValue("m_txtTitle"));
	        pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_WORLDWIDE_BEST).ToUpper());

	        pText = getTextByName(elvevioHash.hashValue("m_txtRank"));
	        pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_LEADERBOARD_RANK));

	        pText = getTextByName(elvevioHash.hashValue("m_txtName"));
	        pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_LEADERBOARD_NAME));

	        pText = getTextByName(elvevioHash.hashValue("m_txtPayout"));
	        pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_LEADERBOARD_PAYOUT));

	        pText = getTextByName(elvevioHash.hashValue("m_txtDate"));
	        pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_LEADERBOARD_DATE));

	        m_pTxtNoHighscores = getTextByName(elvevioHash.hashValue("m_txtNoHighscores"));
            m_pTxtNoHighscores.setText(EngineManager.Instance.GetString(TextConstants.TEXT_RECORDS_NO_ONLINE_SCORES));

	        m_pBtnNext = getButtonByName(elvevioHash.hashValue("m_btNext"));
	        m_pBtnPrev = getButtonByName(elvevioHash.hashValue("m_btPrev"));

            m_pBtnNext.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_NEXT_100));
            m_pBtnPrev.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_PREV_100));
	
	        itrUIObjectImage pImg = getImageByName(elvevioHash.hashValue("m_imgBorder"));
	        m_pScrollView = itrUIObjectScrollView.createInstance(this, new Vector2(pImg.getDimensions().X, pImg.getDimensions().Y), pImg.getPosition());
	        PushViewRender(m_pScrollView);
	        PushViewInput(m_pScrollView);

	        m_bLoaded = true;
        }

        /// <summary>
        /// Adds the activity indicator to the render list.
        /// </summary>
        public override void PushCommonElementsFront()
        {
            PushViewRender(m_pActivityIndicator);
        }

        /// <summary>
        /// Runs each time the view is shown. It requests a fresh list when none is cached or the
        /// cache is 120 seconds old or more. Otherwise it redraws from cache if the network is
        /// reachable and a reader exists, and sets the failure popup flag if not.
        /// </summary>
        override public void initImages()
        {
	        base.initImages();

	        m_bRequestingList = false;

	        if (m_iSecondsSinceLastRead != -1d)
	        {
		        m_iSecondsSinceLastRead = TimeSpan.FromTicks(DateTime.Now.Ticks).TotalSeconds - TimeSpan.FromTicks(m_iLastReadTime.Ticks).TotalSeconds;
	        }

	        if ((m_iSecondsSinceLastRead == -1d || m_iSecondsSinceLastRead >= LEADERBOARD_REQ_TIME_MIN_SEC))
	        {
		        // Both paging buttons stay hidden until a read completes and updateScreen sets
		        // them from the reader.
		        m_pBtnPrev.setHidden(true);
		        m_pBtnPrev.setEnable(false);

		        m_pBtnNext.setHidden(true);
		        m_pBtnNext.setEnable(false);

		        m_pTxtNoHighscores.setHidden(true);
		        m_pScrollView.setContentOffset(0.0f, 0.0f);

		        if (!m_bRequestingList)
		        {
			        m_iScoreOffset = 0;
			        clearScrollView();

			        m_pActivityIndicator.startAnimating();
			        // -1 matches no row, so the next clearScrollView returns every label to white.
			        m_iRank = -1;

			        m_bRequestingList = true;
			        requestList();
		        }
	        }
	        else
	        {
                if (itlURLConnection.checkReachability())
		        {
			        if (m_pFriendsLeaderboard != null || m_pWorldwideLeaderboard != null)
			        {
				        m_pTxtNoHighscores.setHidden(true);
				        m_pScrollView.setContentOffset(0.0f, 0.0f);
				        updateScreen();
			        }
			        else
			        {
				        m_bShowFailPopup = true;
			        }
		        }
		        else
		        {
			        // With no reachable network, the old rows are removed along with the failure
			        // popup.
			        m_bShowFailPopup = true;
			        clearScrollView();
		        }
	        }
        }

        override public void releaseImages()
        {
	        base.releaseImages();
        }

        /// <summary>
        /// Turns physics input back on before closing, and drops any failure popup still pending.
        /// </summary>
        override public void close()
        {
	        PhysicsView.getInstance().PhysInput = true;
	        m_bShowFailPopup = false;
	        base.close();
        }

        override public void resume()
        {
        }

        /// <summary>
        /// Sends the device back button through backPressed, so it plays the same sound and closes
        /// the view.
        /// </summary>
        override public void onDeviceButtonBack()
        {
	        backPressed(getButtonByName(elvevioHash.hashValue("m_btBack")));
        }

        /// <summary>
        /// Returns 0 when no gamer is signed in, or when player one is a guest or not signed in to
        /// Live. Otherwise it returns the stored rank, which can still be -1 after initImages.
        /// </summary>
        public int getRank()
        {
	        // if not signed in, do not return a rank
            if (Gamer.SignedInGamers.Count == 0)
		        return 0;

	        SignedInGamer pSignedInGamer = Gamer.SignedInGamers[PlayerIndex.One];
            if (pSignedInGamer.IsGuest || !pSignedInGamer.IsSignedInToLive)
		        return 0;

	        return m_iRank;
        }
        public void setRank(int iRank) { m_iRank = iRank; }

        /// <summary>
        /// Rebuilds the rows from m_pLeaderboardEntries, showing at most 100 entries, and sets
        /// prev/next from the worldwide reader's paging flags. It stops the spinner and shows the
        /// no-scores text when there are no entries.
        /// </summary>
        public void updateScreen()
        {
	        bool hasHighScores = false;

            clearScrollView();

	        itrUIObjectText item = null;
	        float xOffset = 10;

	        if (m_pLeaderboardEntries != null)
	        {
		        if (m_pLeaderboardEntries.Count != 0)
		        {
			        hasHighScores = true;
		        }

		        int count = m_pLeaderboardEntries.Count;

		        if (count > MAX_SCORES_DISPLAY)
		        {
			        count = MAX_SCORES_DISPLAY;
		        }

		        if (m_pWorldwideLeaderboard.CanPageUp)
		        {
			        m_pBtnPrev.setHidden(false);
			        m_pBtnPrev.setEnable(true);
		        }
		        else
		        {
			        m_pBtnPrev.setHidden(true);
			        m_pBtnPrev.setEnable(false);
		        }

		        if (m_pWorldwideLeaderboard.CanPageDown)
		        {
			        m_pBtnNext.setHidden(false);
			        m_pBtnNext.setEnable(true);
		        }
		        else
		        {
			        m_pBtnNext.setHidden(true);
			        m_pBtnNext.setEnable(false);
		        }

		        // The labels are rotated 90 degrees, so rows advance along x by this 25 step even
		        // though the variable is named for y.
		        float yOffset = 25;
		        int rank = 0;
		        DateTime highScoreDate;
		        for (int i = 0; i < count; i++)
		        {
                    LeaderboardEntry kEntry = m_pLeaderboardEntries[i];

			        // For example, with offset 100 the fifth row (i = 4) shows rank 105.
			        rank = m_iScoreOffset + i + 1;

			        item = m_pRankLabels[i];
			        item.setText(rank.ToString());
			        item.setCenter(xOffset + 10, 35); 
			        m_pScrollView.AddSubview(item, true, false);
			
			        item = m_pNameLabels[i];
			        item.setText(kEntry.Gamer.Gamertag);
			        item.setCenter(xOffset + 10, 120); 
			        m_pScrollView.AddSubview(item, true, false);
			
			        item = m_pPayoutLabels[i];
			        // The Score column is turned to text, parsed as an int and formatted as money;
			        // a non-numeric value throws here.
			        item.setText(syveTiaManager.getInstance().GetCommon().convertToDollarString(Convert.ToInt32(((object)kEntry.Columns["Score"]).ToString())));
			        item.setCenter(xOffset + 10, 350); 
			        m_pScrollView.AddSubview(item, true, false);
			
			
			        highScoreDate = (DateTime)kEntry.Columns["TimeStamp"];
			        item = m_pDateLabels[i];
			        item.setText(highScoreDate.ToShortDateString());
			        item.setCenter(xOffset , 650); 
			        m_pScrollView.AddSubview(item, true, false);

			        xOffset += yOffset;
		        }
	        }

	        // The content length is the x position after the last row minus the starting 10. For
	        // example, 3 rows leave xOffset at 85, giving 75.
	        m_pScrollView.setContentSize(350.0f, xOffset - 10.0f);
            noConnection();

	        if (!hasHighScores)
	        {
		        m_pTxtNoHighscores.setHidden(false);
	        }
        }

        /// <summary>
        /// Checks that network calls are allowed, records the read time, then starts an
        /// asynchronous read of up to 100 BestScoreLifeTime entries for player one.
        /// LeaderboardCallback handles the result.
        /// </summary>
        public void requestList()
        {
	        if (!MainApp.bNetworkCallsAllowed)
	        {
		        m_eGenericPopupType = ePopupType.POPUP_NETWORKING_DISABLED;
		        m_bShowGenericPopup = true;
		        return;
	        }
	        // The time is stamped before the read is attempted, so a failed or guest attempt also
	        // starts the 120-second reuse window.
	        m_iLastReadTime = DateTime.Now;
	        m_iSecondsSinceLastRead = 0;

	        try
	        {
		        m_pActivityIndicator.startAnimating();

                // With no signed-in gamer, or a guest, no read is made and the no-scores text is
                // shown.
                if (Gamer.SignedInGamers.Count == 0)
		        {
			        clearScrollView();
			        m_pTxtNoHighscores.setHidden(false);
			        m_pActivityIndicator.stopAnimating();
			        return;
		        }

                SignedInGamer pSignedInGamer = Gamer.SignedInGamers[PlayerIndex.One];

		        if (pSignedInGamer.IsGuest)
		        {
			        clearScrollView();
			        m_pTxtNoHighscores.setHidden(false);
			        m_pActivityIndicator.stopAnimating();
			        return;
		        }

                LeaderboardReader.BeginRead(LeaderboardIdentity.Create(LeaderboardKey.BestScoreLifeTime), pSignedInGamer, MAX_SCORES_DISPLAY, LeaderboardCallback, pSignedInGamer);
	        }
            catch (GameUpdateRequiredException)
	        {
                m_pActivityIndicator.stopAnimating();
                MainApp.getInstance.HandleGameUpdateRequired();
	        }
	        catch (Exception)
	        {
                m_pActivityIndicator.stopAnimating();
		        m_bShowFailPopup = true;
	        }
        }

        /// <summary>
        /// Removes all 400 labels from the scroll view and scrolls back to the top. Labels in every
        /// row except the one at index m_iRank are returned to white first.
        /// </summary>
        private void clearScrollView()
        {
	        int i;
            itrUIObjectText item = null;

            m_pTxtNoHighscores.setHidden(true);

            for (i = 0; i < MAX_SCORES_DISPLAY; i++)
            {
                item = m_pRankLabels[i];
                if (m_iRank != i)
                {
                    item.setColor(1.0f, 1.0f, 1.0f);
                }
                m_pScrollView.RemoveSubview(item);

                item = m_pNameLabels[i];
                if (m_iRank != i)
                {
                    item.setColor(1.0f, 1.0f, 1.0f);
                }
                m_pScrollView.RemoveSubview(item);

                item = m_pPayoutLabels[i];
                if (m_iRank != i)
                {
                    item.setColor(1.0f, 1.0f, 1.0f);
                }
                m_pScrollView.RemoveSubview(item);

                item = m_pDateLabels[i];
                if (m_iRank != i)
                {
                    item.setColor(1.0f, 1.0f, 1.0f);
                }
                m_pScrollView.RemoveSubview(item);
            }


	        m_pScrollView.setContentOffset(0.0f, 0.0f);
        }

        private void noConnection()
        {
	        m_pActivityIndicator.stopAnimating();
        }

        /// <summary>
        /// Restarts the write timer at zero; the shown code never reads it back.
        /// </summary>
        public void resetLastWriteTime()
        {
	        m_iLastWriteTime = DateTime.Now;
	        m_iSecondsSinceLastWrite = 0;
        }

        /// <summary>
        /// Unlike the write reset, this sets the -1 sentinel, which forces a new read the next time
        /// the view opens or the type changes.
        /// </summary>
        public void resetLastReadTime()
        {
	        m_iLastReadTime = DateTime.Now;
	        m_iSecondsSinceLastRead = -1;
        }

        /// <summary>
        /// Ends the page-up request on the reader passed as state and takes its entries under the
        /// lock. It always redraws, stops the spinner and clears the request flag, even after a
        /// failure.
        /// </summary>
        public static void LeaderboardPageUpCallback(IAsyncResult pResult)
        {
	        OnlineLeaderboardView pView = syveTiaManager.getInstance().OnlineLeaderboardView;

	        try
	        {
                LeaderboardReader pLeaderboard = (LeaderboardReader)(pResult.AsyncState);
		        if (pLeaderboard != null)
		        {
			        lock (pView.leaderboardLockObject)
			        {
				        pLeaderboard.EndPageUp(pResult);
				        pView.m_pLeaderboardEntries = pLeaderboard.Entries;
			        }
		        }
	        }
            catch (GameUpdateRequiredException)
	        {
                pView.m_pActivityIndicator.stopAnimating();
                MainApp.getInstance.HandleGameUpdateRequired();
	        }
	        catch (Exception)
	        {
		        pView.m_bShowFailPopup = true;
	        }


	        pView.updateScreen();

	        pView.m_pActivityIndicator.stopAnimating();

	        pView.m_bRequestingList = false;
        }

        /// <summary>
        /// Same as the page-up callback, but it ends a page-down request.
        /// </summary>
        public static void LeaderboardPageDownCallback(IAsyncResult pResult)
        {
	        OnlineLeaderboardView pView = syveTiaManager.getInstance().OnlineLeaderboardView;

	        try
	        {
                LeaderboardReader pLeaderboard = (LeaderboardReader)(pResult.AsyncState);
		        if (pLeaderboard != null)
		        {
			        lock (pView.leaderboardLockObject)
			        {
				        pLeaderboard.EndPageDown(pResult);
				        pView.m_pLeaderboardEntries = pLeaderboard.Entries;
			        }
		        }
	        }
            catch (GameUpdateRequiredException)
	        {
                pView.m_pActivityIndicator.stopAnimating();
                MainApp.getInstance.HandleGameUpdateRequired();
	        }
	        catch (Exception)
	        {
		        pView.m_bShowFailPopup = true;
	        }


	        pView.updateScreen();

	        pView.m_pActivityIndicator.stopAnimating();

	        pView.m_bRequestingList = false;
        }

        /// <summary>
        /// Ends the initial read, stores the returned reader as the worldwide reader and sets the
        /// offset to its PageStart so the ranks match the page that was returned. It redraws only
        /// if no exception occurred; any other exception sets the failure popup flag.
        /// </summary>
        public static void LeaderboardCallback(IAsyncResult pResult)
        {
	        OnlineLeaderboardView pView = syveTiaManager.getInstance().OnlineLeaderboardView;

	        try
	        {
                SignedInGamer pSignedInGamer = (SignedInGamer)(pResult.AsyncState);
		        if (pSignedInGamer != null)
		        {
                    lock (pView.leaderboardLockObject)
			        {
				        LeaderboardReader pLeaderboard = LeaderboardReader.EndRead(pResult);
				        pView.m_pWorldwideLeaderboard = pLeaderboard;
				        pView.m_pLeaderboardEntries = pLeaderboard.Entries;
				        pView.m_iScoreOffset = pLeaderboard.PageStart;
			        }
		        }

		        pView.updateScreen();
	        }
            catch (GameUpdateRequiredException)
	        {
                pView.m_pActivityIndicator.stopAnimating();
                MainApp.getInstance.HandleGameUpdateRequired();
	        }
	        catch (Exception)
	        {
		        pView.m_bShowFailPopup = true;
	        }

	        pView.m_pActivityIndicator.stopAnimating();

	        pView.m_bRequestingList = false;
        }
    }
}
