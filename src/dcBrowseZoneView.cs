/*
 * Browses zone packs shared through LevelShare, one category and one page at a time, and downloads
 * and installs the chosen packs. requestDownloadList sends a zone-list request, and
 * requestComplete fills or extends m_pZoneInfoList, then reloads the dcZoneTableView built in
 * LoadData. downloadPressed starts a pack download through AsyncLevelDownloader and records it in
 * m_pZoneDownloadIds. zoneDownloadComplete then checks the files, registers the zone with the zone
 * manager and reports to the table and the project-select view. Preview images go through
 * AsyncDownloadMgr into an img_cache folder keyed by list row and level. createInstance must run
 * before LoadData, and LoadData before initImages, because each uses objects the one before it
 * builds.
 */
namespace Implode
{
    using ELVEVIO;
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The view is passed as listener to three asynchronous sources. downloadComplete handles
    /// preview-image results by the ids AsyncDownloadMgr returned, requestComplete handles
    /// LevelShare replies, and zoneDownloadComplete handles pack results by AsyncLevelDownloader
    /// ids. It is also set as the zone delegate of its dcZoneTableView.
    /// </summary>
    public class dcBrowseZoneView : itrBaseView, dsrProtocol, aldProtocol, admProtocol, dcZoneTableViewDelegate
    {
        /// <summary>
        /// Count of finished zone downloads kept in achvDownloadCount.dat; zoneDownloadComplete
        /// raises it only until it reaches 5.
        /// </summary>
        private int m_iAchvDownloadsCount;
        /// <summary>
        /// Set at the end of LoadData and cleared by ClearObjects; while it is true LoadData
        /// returns at once, so layout lookups and the table view are built once per load.
        /// </summary>
        private bool m_bLoaded;
        private dcZoneTableView m_pZoneTableView;
        /// <summary>
        /// Zones of the current category in server order; a row index of the table is an index into
        /// this list. A reply at offset 0 replaces it and a later page extends it. close,
        /// categoryPressed and the random refresh set it to null.
        /// </summary>
        private List<ZoneInfo> m_pZoneInfoList;
        /// <summary>
        /// Zones whose packs are downloading, each holding its downloader id in m_iDownloadId.
        /// Entries are the same ZoneInfo objects taken from m_pZoneInfoList, so they outlive that
        /// list being cleared. Rows are found again by creator and name, never by a stored row
        /// index.
        /// </summary>
        private List<ZoneInfo> m_pZoneDownloadIds;
        /// <summary>
        /// One entry per preview image in flight, tying the AsyncDownloadMgr id to the list row and
        /// level it was requested for.
        /// </summary>
        private List<ImageDownloadInfo> m_pImageDownloadInfo;
        /// <summary>
        /// Set by quickZonePressed so the next downloadPressed or playPressed uses m_iQuickZoneId
        /// instead of m_iZoneDisplayed; both of those methods reset it.
        /// </summary>
        private bool m_bQuickButtonPressed;
        /// <summary>
        /// Filled by LevelShare.getZoneData in requestComplete; while it is true, a table row past
        /// the last zone asks for more zones (see zonePressed).
        /// </summary>
        private bool m_bMoreZonesAvailable;
        /// <summary>
        /// LevelShare of the current zone-list request; each request creates a new one and
        /// requestComplete releases it.
        /// </summary>
        private LevelShare m_pLevelShare;
        /// <summary>
        /// A second LevelShare used only for the download notification sent after a pack installs;
        /// requestComplete tells its reply apart by additionalInfo.
        /// </summary>
        private LevelShare m_pLevelDownloadNotifier;
        private AsyncLevelDownloader m_pLevelDownloader;
        private AsyncDownloadMgr m_pImageDownloadManager;
        private int m_iQuickZoneId = -1;
        /// <summary>
        /// Offset of the next page request; it grows by ZONE_REQ_AMT per extra page.
        /// requestComplete replaces the list when it is 0 and appends otherwise.
        /// </summary>
        private int m_iZoneListOffset;
        /// <summary>
        /// List row opened in the project-select view, or -1 when none is open; image caching and
        /// downloadPressed depend on it.
        /// </summary>
        private int m_iZoneDisplayed = -1;
        /// <summary>
        /// Level number within the displayed zone, starting at 1.
        /// </summary>
        private int m_iLevelDisplayed = -1;
        /// <summary>
        /// Category whose list is shown; each request sends it, and initImages highlights its
        /// button.
        /// </summary>
        private eCategory m_iCurrentCategory = eCategory.CATEGORY_NEW;
        /// <summary>
        /// Together with m_iLastImageZoneReq, the row and level of the last preview asked for; a
        /// finished image is shown only when it matches both.
        /// </summary>
        private int m_iLastImageLevelReq = -1;
        private int m_iLastImageZoneReq = -1;
        /// <summary>
        /// Spinner for zone-list loading, created in createInstance, started by requestDownloadList
        /// and stopped in requestComplete.
        /// </summary>
        private itrUIObjectActivityIndicator m_pActivity;
        /// <summary>
        /// Spinner for preview images, assigned from outside through ImageActivity; every use
        /// checks it for null.
        /// </summary>
        private itrUIObjectActivityIndicator m_pImageActivity;
        /// <summary>
        /// Image view waiting for a downloaded preview; loadCustomPreviewImg sets it, and a local
        /// preview or close clears it.
        /// </summary>
        private itrUIObjectImage m_pPreviewImage;
        private itrUIObjectButton m_pBtNew;
        private itrUIObjectButton m_pBtTopRated;
        private itrUIObjectButton m_pBtPopular;
        private itrUIObjectButton m_pBtRandom;
        /// <summary>
        /// Highlight and plain sprite ids of the four category buttons, read from the layout in
        /// LoadData and byte.MaxValue until then; setCategoryImage switches between the two sets.
        /// </summary>
        private byte m_iNewHighlightSpriteId = byte.MaxValue;
        private byte m_iTopRatedHighlightSpriteId = byte.MaxValue;
        private byte m_iPopularHighlightSpriteId = byte.MaxValue;
        private byte m_iRandomHighlightSpriteId = byte.MaxValue;
        private byte m_iNewSpriteId = byte.MaxValue;
        private byte m_iTopRatedSpriteId = byte.MaxValue;
        private byte m_iPopularSpriteId = byte.MaxValue;
        private byte m_iRandomSpriteId = byte.MaxValue;
        /// <summary>
        /// Sprite ids of the rating stars and zone-type icons, read from the layout in LoadData and
        /// public so code outside this class can read them.
        /// </summary>
        public byte m_iFullStarSpriteId = byte.MaxValue;
        public byte m_iHalfStarSpriteId = byte.MaxValue;
        public byte m_iEmptyStarSpriteId = byte.MaxValue;
        public byte m_iMiscCatSpriteId = byte.MaxValue;
        public byte m_iChallengeCatSpriteId = byte.MaxValue;
        public byte m_iDesignCatSpriteId = byte.MaxValue;
        public const int ZONE_LIST_MAX_ITEMS = 100;
        /// <summary>
        /// Page size of zone-list requests: 0x19 is 25, so the second page starts at offset 25 and
        /// the third at 50.
        /// </summary>
        public const int ZONE_REQ_AMT = 0x19;

        /// <summary>
        /// Protected so that instances come from createInstance, which adds the lists, handlers and
        /// downloaders. Several values set here differ from the field initializers:
        /// m_iLastImageLevelReq, m_iLastImageZoneReq, m_iQuickZoneId and m_iLevelDisplayed start at
        /// 0 rather than -1.
        /// </summary>
        protected dcBrowseZoneView()
        {
            this.m_pZoneInfoList = null;
            this.m_iCurrentCategory = eCategory.CATEGORY_NEW;
            this.m_pLevelShare = null;
            this.m_pLevelDownloadNotifier = null;
            this.m_iZoneListOffset = 0;
            this.m_iLastImageLevelReq = 0;
            this.m_iLastImageZoneReq = 0;
            this.m_pPreviewImage = null;
            this.m_bMoreZonesAvailable = false;
            this.m_iZoneDisplayed = -1;
            this.m_iLevelDisplayed = 0;
            this.m_iQuickZoneId = 0;
            this.m_bQuickButtonPressed = false;
        }

        public override void Update(float fTimeElapsed)
        {
            base.Update(fTimeElapsed);
        }

        public override void Render()
        {
            base.Render();
        }

        /// <summary>
        /// Drops the table and button references and clears m_bLoaded, so the next LoadData
        /// rebuilds them from the layout. setCategoryImage needs the buttons, so it cannot run
        /// between this call and that LoadData.
        /// </summary>
        public override void ClearObjects()
        {
            base.ClearObjects();
            if (this.m_pZoneTableView != null)
            {
                this.m_pZoneTableView.ClearObjects();
                this.m_pZoneTableView = null;
            }
            this.m_pBtNew = null;
            this.m_pBtTopRated = null;
            this.m_pBtPopular = null;
            this.m_pBtRandom = null;
            this.m_bLoaded = false;
        }

        /// <summary>
        /// Reads the layout through base.LoadData, then looks up children by hashed name. It sets
        /// localized labels, captures the category and icon sprite ids, and builds the zone table
        /// over the download background.
        /// </summary>
        public override void LoadData(FileIO pFile)
        {
            if (this.m_bLoaded)
            {
                return;
            }
            base.LoadData(pFile);
            // Lookup results are used without null checks, so every named child must exist in the
            // layout.
            itrUIObjectButton back = this.getButtonByName(elvevioHash.hashValue("m_btBack"));
            back.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK));
            itrUIObjectText text = this.getTextByName(elvevioHash.hashValue("m_txtCategories"));
            text.setText(EngineManager.Instance.GetString(TextConstants.TEXT_DL_ZONES_CATEGORIES));
            text = this.getTextByName(elvevioHash.hashValue("m_txtTopRated"));
            text.setText(EngineManager.Instance.GetString(TextConstants.TEXT_CATEGORY_TOPRATED));
            text = this.getTextByName(elvevioHash.hashValue("m_txtNew"));
            text.setText(EngineManager.Instance.GetString(TextConstants.TEXT_CATEGORY_NEW));
            text = this.getTextByName(elvevioHash.hashValue("m_txtPopular"));
            text.setText(EngineManager.Instance.GetString(TextConstants.TEXT_CATEGORY_POPULAR));
            text = this.getTextByName(elvevioHash.hashValue("m_txtRandom"));
            text.setText(EngineManager.Instance.GetString(TextConstants.TEXT_CATEGORY_RANDOM));
            itrUIObjectImage image = this.getImageByName(elvevioHash.hashValue("m_imgNewHighlight"));
            this.m_iNewHighlightSpriteId = image.getSpriteId();
            image = this.getImageByName(elvevioHash.hashValue("m_imgTopHighlight"));
            this.m_iTopRatedHighlightSpriteId = image.getSpriteId();
            image = this.getImageByName(elvevioHash.hashValue("m_imgPopularHighlight"));
            this.m_iPopularHighlightSpriteId = image.getSpriteId();
            image = this.getImageByName(elvevioHash.hashValue("m_imgRandomHighlight"));
            this.m_iRandomHighlightSpriteId = image.getSpriteId();
            this.m_pBtNew = this.getButtonByName(elvevioHash.hashValue("m_btNew"));
            this.m_iNewSpriteId = this.m_pBtNew.getSpriteId();
            this.m_pBtTopRated = this.getButtonByName(elvevioHash.hashValue("m_btTopRated"));
            this.m_iTopRatedSpriteId = this.m_pBtTopRated.getSpriteId();
            this.m_pBtPopular = this.getButtonByName(elvevioHash.hashValue("m_btPopular"));
            this.m_iPopularSpriteId = this.m_pBtPopular.getSpriteId();
            this.m_pBtRandom = this.getButtonByName(elvevioHash.hashValue("m_btRandom"));
            this.m_iRandomSpriteId = this.m_pBtRandom.getSpriteId();
            // image now holds the download background; the star and icon lookups below do not
            // reassign it, and the spinner and table take their position and size from it.
            image = this.getImageByName(elvevioHash.hashValue("m_imgDownloadBg"));
            this.m_iFullStarSpriteId = this.getImageByName(elvevioHash.hashValue("m_imgFullStar")).getSpriteId();
            this.m_iHalfStarSpriteId = this.getImageByName(elvevioHash.hashValue("m_imgHalfStar")).getSpriteId();
            this.m_iEmptyStarSpriteId = this.getImageByName(elvevioHash.hashValue("m_imgEmptyStar")).getSpriteId();
            this.m_iMiscCatSpriteId = this.getImageByName(elvevioHash.hashValue("m_imgMisc")).getSpriteId();
            this.m_iChallengeCatSpriteId = this.getImageByName(elvevioHash.hashValue("m_imgChallenge")).getSpriteId();
            this.m_iDesignCatSpriteId = this.getImageByName(elvevioHash.hashValue("m_imgDesign")).getSpriteId();
            // m_pActivity comes from createInstance, which must already have run.
            this.m_pActivity.setPosition(image.getPosition());
            // The table gets the background's width and its height less 30, so a 400 by 300
            // background gives a 400 by 270 table at the same position.
            this.m_pZoneTableView = dcZoneTableView.createInstance(this, new Vector2(image.getDimensions().X, image.getDimensions().Y - 30f), image.getPosition());
            this.m_pZoneTableView.setTableViewType(eZoneTableViewType.ZONE_TABLEVIEW_TYPE_BROWSE);
            this.m_pZoneTableView.m_pZoneDelegate = this;
            // The table is pushed for both rendering and input, while the spinner is pushed only
            // for rendering, after the table.
            this.PushViewRender(this.m_pZoneTableView);
            this.PushViewInput(this.m_pZoneTableView);
            this.PushViewRender(this.m_pActivity);
            this.m_bLoaded = true;
        }

        /// <summary>
        /// Runs each time the screen is shown. It highlights only the current category, resets the
        /// displayed zone, level and paging, then shows the networking-disabled popup or requests
        /// the first page.
        /// </summary>
        public override void initImages()
        {
            base.initImages();
            // Loops over every value below CATEGORY_COUNT; ALL_ZONES and FEATURED have no button,
            // so setCategoryImage changes nothing for them.
            for (int i = 0; i < (int) eCategory.CATEGORY_COUNT; i++)
            {
                if (i == (int) this.m_iCurrentCategory)
                {
                    this.setCategoryImage((eCategory) i, true);
                }
                else
                {
                    this.setCategoryImage((eCategory) i, false);
                }
            }
            this.m_iZoneDisplayed = -1;
            this.m_iLevelDisplayed = 1;
            this.m_bMoreZonesAvailable = false;
            this.m_iZoneListOffset = 0;
            if (!MainApp.bNetworkCallsAllowed)
            {
                dcGenericPopupView generic = syveTiaManager.getInstance().GenericPopupView;
                generic.setPopupType(ePopupType.POPUP_NETWORKING_DISABLED);
                ViewManager.getInstance().pushView(generic, true);
            }
            else
            {
                this.requestDownloadList(this.m_iZoneListOffset, ZONE_REQ_AMT);
            }
            // Refreshes the table at once; requestComplete refreshes it again when the list
            // arrives.
            this.updateScreen();
        }

        public override void releaseImages()
        {
            base.releaseImages();
        }

        /// <summary>
        /// Releases the list and the preview state, cancels every image download and deletes
        /// img_cache. Zone pack downloads in m_pZoneDownloadIds are not cancelled here;
        /// performCleanupOnTerminate does that.
        /// </summary>
        public override void close()
        {
            this.m_pLevelShare = null;
            this.m_pLevelDownloadNotifier = null;
            if (this.m_pZoneInfoList != null)
            {
                // Entries are nulled before Clear; ZoneInfo objects that are also in
                // m_pZoneDownloadIds stay reachable through that list.
                for (int i = 0; i < this.m_pZoneInfoList.Count; i++)
                {
                    this.m_pZoneInfoList[i] = null;
                }
                this.m_pZoneInfoList.Clear();
                this.m_pZoneInfoList = null;
            }
            this.m_pImageDownloadManager.cancelAllDownloads();
            this.m_pImageDownloadInfo.Clear();
            if (this.m_pImageActivity != null)
            {
                this.m_pImageActivity.stopAnimating();
            }
            this.m_pPreviewImage = null;
            FileIO.remove("img_cache", true);
            // Hands input back to PhysicsView before base.close.
            PhysicsView.getInstance().PhysInput = true;
            base.close();
        }

        /// <summary>
        /// Empties the list and reloads the table before switching, so the old category's rows
        /// disappear while the new first page is on its way; getZoneCount reports 0 while the list
        /// is null. The category must be stored before requestDownloadList, which sends it.
        /// </summary>
        public void categoryPressed(eCategory category)
        {
            this.m_bMoreZonesAvailable = false;
            if (this.m_pZoneInfoList != null)
            {
                for (int i = 0; i < this.m_pZoneInfoList.Count; i++)
                {
                    this.m_pZoneInfoList[i] = null;
                }
                this.m_pZoneInfoList.Clear();
                this.m_pZoneInfoList = null;
            }
            this.reloadData();
            this.m_iZoneListOffset = 0;
            this.m_iCurrentCategory = category;
            this.requestDownloadList(this.m_iZoneListOffset, ZONE_REQ_AMT);
        }

        /// <summary>
        /// Button handler registered by hashed name in createInstance; the sender's parent must be
        /// this view. The old category is unhighlighted before categoryPressed changes
        /// m_iCurrentCategory, and the new one is highlighted after it, so the three calls must
        /// stay in this order.
        /// </summary>
        public static void topRatedPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton) sender;
            dcBrowseZoneView view = (dcBrowseZoneView) button.getParent();
            syveTiaManager.getInstance().soundMenuForward();
            if (!MainApp.bNetworkCallsAllowed)
            {
                dcGenericPopupView generic = syveTiaManager.getInstance().GenericPopupView;
                generic.setPopupType(ePopupType.POPUP_NETWORKING_DISABLED);
                ViewManager.getInstance().pushView(generic, true);
            }
            else
            {
                view.setCategoryImage(view.m_iCurrentCategory, false);
                view.categoryPressed(eCategory.CATEGORY_TOP_RATED);
                view.setCategoryImage(view.m_iCurrentCategory, true);
            }
        }

        /// <summary>
        /// Same steps as topRatedPressed, for the popular category.
        /// </summary>
        public static void popularPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton) sender;
            dcBrowseZoneView view = (dcBrowseZoneView) button.getParent();
            syveTiaManager.getInstance().soundMenuForward();
            if (!MainApp.bNetworkCallsAllowed)
            {
                dcGenericPopupView generic = syveTiaManager.getInstance().GenericPopupView;
                generic.setPopupType(ePopupType.POPUP_NETWORKING_DISABLED);
                ViewManager.getInstance().pushView(generic, true);
            }
            else
            {
                view.setCategoryImage(view.m_iCurrentCategory, false);
                view.categoryPressed(eCategory.CATEGORY_POPULAR);
                view.setCategoryImage(view.m_iCurrentCategory, true);
            }
        }

        /// <summary>
        /// Builds the view and wires the button handlers by hashed name. It also creates the pack
        /// and image downloaders, the tracking lists and a spinner centred on the screen, and loads
        /// the saved download count. It must run before LoadData, which positions m_pActivity.
        /// </summary>
        public static dcBrowseZoneView createInstance()
        {
            dcBrowseZoneView view = new dcBrowseZoneView();
            if (view == null)
            {
                return null;
            }
            view.m_pZoneInfoList = new List<ZoneInfo>();
            view.setFunction(new FUNC_PTR(dcBrowseZoneView.backPressed), elvevioHash.hashValue("backPressed"));
            view.setFunction(new FUNC_PTR(dcBrowseZoneView.newPressed), elvevioHash.hashValue("newPressed"));
            view.setFunction(new FUNC_PTR(dcBrowseZoneView.topRatedPressed), elvevioHash.hashValue("topRatedPressed"));
            view.setFunction(new FUNC_PTR(dcBrowseZoneView.popularPressed), elvevioHash.hashValue("popularPressed"));
            view.setFunction(new FUNC_PTR(dcBrowseZoneView.randomPressed), elvevioHash.hashValue("randomPressed"));
            view.m_bOpaque = true;
            view.m_pLevelDownloader = AsyncLevelDownloader.createInstance();
            // Preview images use their own AsyncDownloadMgr, apart from the AsyncLevelDownloader
            // used for packs.
            view.m_pImageDownloadManager = AsyncDownloadMgr.createInstance(3, 10);
            view.m_pZoneDownloadIds = new List<ZoneInfo>(5);
            view.m_pImageDownloadInfo = new List<ImageDownloadInfo>(10);
            view.loadDownloadCount();
            view.m_pActivity = itrUIObjectActivityIndicator.createInstance(new Vector2(40f, 40f), new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf()), view);
            view.m_pActivity.setImage(EngineManager.Instance.getImage(SpriteConstants.SP_SETID(0x1400)), AnimationConstants.ANI_SETID(AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY), AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY), true);
            return view;
        }

        /// <summary>
        /// Result of one preview-image download. Most branches look up the ImageDownloadInfo by
        /// m_uID, remove it and call notifyComplete with the id. When no entry matches, the lookup
        /// yields null, and List.Remove(null) then removes nothing.
        /// </summary>
        public void downloadComplete(int returnCode, byte[] data, uint downloadID, uint associativeID, uint flags)
        {
            switch (returnCode)
            {
                case 0:
                {
                    ImageDownloadInfo pDownloadInfo = null;
                    // Linear search; pDownloadInfo is reset after each miss, so it ends as null
                    // when no id matches.
                    for (int i = 0; i < this.m_pImageDownloadInfo.Count; i++)
                    {
                        pDownloadInfo = this.m_pImageDownloadInfo[i];
                        if (pDownloadInfo.m_uID == downloadID)
                        {
                            break;
                        }
                        pDownloadInfo = null;
                    }
                    // Data is written only when the id is known and some zone is displayed.
                    if ((pDownloadInfo != null) && (this.m_iZoneDisplayed != -1))
                    {
                        string sPath = "img_cache";
                        if (!FileIO.directoryExists(sPath))
                        {
                            FileIO.createDirectory("img_cache");
                        }
                        // The cache file name uses the zone index and the level id. Zone indexes
                        // belong to one list, which is why requestDownloadList and close wipe
                        // img_cache, so images from another list are not reused.
                        string sFileName = sPath + "\\iphone" + pDownloadInfo.m_iZoneIndex + "_" + pDownloadInfo.m_iLevelId + ".png";
                        // A null payload writes nothing, so the fileExists check below hides the
                        // preview unless an earlier copy is on disk.
                        if (data != null)
                        {
                            FileIO pFile = FileIO.createInstance((uint) data.Length, sFileName);
                            if (pFile != null)
                            {
                                pFile.writeStream(data, (uint) data.Length);
                                FileIO.close(pFile);
                            }
                        }
                        // The image is shown only if the preview still waits for this exact row
                        // and level; an image for a level the user has since left is cached but
                        // not shown.
                        if (((this.m_pPreviewImage != null) && (this.m_iLastImageLevelReq == pDownloadInfo.m_iLevelId)) && (this.m_iLastImageZoneReq == pDownloadInfo.m_iZoneIndex))
                        {
                            if (FileIO.fileExists(sFileName))
                            {
                                this.m_pPreviewImage.setHidden(false);
                                this.m_pPreviewImage.setImage(itlTexture.createInstance(sFileName), 0xff, 0xff);
                            }
                            else
                            {
                                this.m_pPreviewImage.setHidden(true);
                            }
                        }
                        this.m_pImageDownloadInfo.Remove(pDownloadInfo);
                    }
                    // The spinner stops once no image downloads remain tracked.
                    if ((this.m_pImageDownloadInfo.Count == 0) && (this.m_pImageActivity != null))
                    {
                        this.m_pImageActivity.stopAnimating();
                    }
                    // Tells the manager the id is finished, even when no entry matched.
                    this.m_pImageDownloadManager.notifyComplete(downloadID);
                    break;
                }
                // Handled as a lost connection. It shows one can't-connect popup unless the popup
                // is already current, then cancels every pack and image download and clears the
                // tracking list.
                case -408:
                {
                    dcGenericPopupView generic = syveTiaManager.getInstance().GenericPopupView;
                    if ((ViewManager.getInstance().getCurrentView() != generic) && (generic != null))
                    {
                        generic.setPopupType(ePopupType.POPUP_FAILED);
                        generic.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
                        ViewManager.getInstance().pushView(generic, false);
                    }
                    if (this.m_pLevelDownloader != null)
                    {
                        this.m_pLevelDownloader.cancelAllDownloads();
                    }
                    if (this.m_pImageDownloadManager != null)
                    {
                        this.m_pImageDownloadManager.cancelAllDownloads();
                    }
                    this.m_pImageDownloadInfo.Clear();
                    this.updateScreen();
                    break;
                }
                // Removes the entry and shows the write-error popup, but not over the popup itself
                // or PhysicsView, and not while a game is running.
                case -403:
                {
                    ImageDownloadInfo pDownloadInfo = null;
                    for (int i = 0; i < this.m_pImageDownloadInfo.Count; i++)
                    {
                        pDownloadInfo = this.m_pImageDownloadInfo[i];
                        if (pDownloadInfo.m_uID == downloadID)
                        {
                            break;
                        }
                        pDownloadInfo = null;
                    }
                    this.m_pImageDownloadInfo.Remove(pDownloadInfo);
                    this.m_pImageDownloadManager.notifyComplete(downloadID);
                    dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                    if (((ViewManager.getInstance().getCurrentView() != pPopup) && (ViewManager.getInstance().getCurrentView() != PhysicsView.getInstance())) && (!syveTiaManager.getInstance().InGame && (pPopup != null)))
                    {
                        pPopup.setPopupType(ePopupType.POPUP_FAILED);
                        pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_WRITE_ERROR_SPACE));
                        ViewManager.getInstance().pushView(pPopup, false);
                    }
                    break;
                }
                // With the network unreachable, the popup is shown and all image downloads are
                // cancelled. Otherwise one retry is asked for, and only a negative result from
                // retryDownload drops the entry and reports failure.
                case -402:
                    if (!DataSendReceive.checkReachability())
                    {
                        dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                        if ((ViewManager.getInstance().getCurrentView() != pPopup) && (pPopup != null))
                        {
                            pPopup.setPopupType(ePopupType.POPUP_FAILED);
                            pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
                            ViewManager.getInstance().pushView(pPopup, false);
                        }
                        this.m_pImageDownloadManager.cancelAllDownloads();
                    }
                    else if (this.m_pImageDownloadManager.retryDownload(downloadID) < 0)
                    {
                        ImageDownloadInfo pDownloadInfo = null;
                        for (int i = 0; i < this.m_pImageDownloadInfo.Count; i++)
                        {
                            pDownloadInfo = this.m_pImageDownloadInfo[i];
                            if (pDownloadInfo.m_uID == downloadID)
                            {
                                break;
                            }
                            pDownloadInfo = null;
                        }
                        this.m_pImageDownloadInfo.Remove(pDownloadInfo);
                        dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                        if ((ViewManager.getInstance().getCurrentView() != pPopup) && (pPopup != null))
                        {
                            pPopup.setPopupType(ePopupType.POPUP_FAILED);
                            ViewManager.getInstance().pushView(pPopup, false);
                        }
                        this.m_pImageDownloadManager.notifyComplete(downloadID);
                    }
                    break;

                // Works like the -402 branch, except that an unreachable network also cancels pack
                // downloads and refreshes the table, and a failed retry shows the can't-connect
                // text.
                case -401:
                    if (!DataSendReceive.checkReachability())
                    {
                        dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                        if ((ViewManager.getInstance().getCurrentView() != pPopup) && (pPopup != null))
                        {
                            pPopup.setPopupType(ePopupType.POPUP_FAILED);
                            pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
                            ViewManager.getInstance().pushView(pPopup, false);
                        }
                        if (this.m_pLevelDownloader != null)
                        {
                            this.m_pLevelDownloader.cancelAllDownloads();
                        }
                        if (this.m_pImageDownloadManager != null)
                        {
                            this.m_pImageDownloadManager.cancelAllDownloads();
                        }
                        ImageDownloadInfo pDownloadInfo = null;
                        for (int i = 0; i < this.m_pImageDownloadInfo.Count; i++)
                        {
                            pDownloadInfo = this.m_pImageDownloadInfo[i];
                            if (pDownloadInfo.m_uID == downloadID)
                            {
                                break;
                            }
                            pDownloadInfo = null;
                        }
                        this.m_pImageDownloadInfo.Remove(pDownloadInfo);
                        this.updateScreen();
                    }
                    else if (this.m_pImageDownloadManager.retryDownload(downloadID) < 0)
                    {
                        ImageDownloadInfo pDownloadInfo = null;
                        for (int i = 0; i < this.m_pImageDownloadInfo.Count; i++)
                        {
                            pDownloadInfo = this.m_pImageDownloadInfo[i];
                            if (pDownloadInfo.m_uID == downloadID)
                            {
                                break;
                            }
                            pDownloadInfo = null;
                        }
                        this.m_pImageDownloadInfo.Remove(pDownloadInfo);
                        dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                        if ((ViewManager.getInstance().getCurrentView() != pPopup) && (pPopup != null))
                        {
                            pPopup.setPopupType(ePopupType.POPUP_FAILED);
                            pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
                            ViewManager.getInstance().pushView(pPopup, false);
                            this.updateScreen();
                        }
                        this.m_pImageDownloadManager.notifyComplete(downloadID);
                    }
                    break;

                // Any other code drops the entry and notifies the manager, without a popup.
                default:
                {
                    ImageDownloadInfo pDownloadInfo = null;
                    for (int i = 0; i < this.m_pImageDownloadInfo.Count; i++)
                    {
                        pDownloadInfo = this.m_pImageDownloadInfo[i];
                        if (pDownloadInfo.m_uID == downloadID)
                        {
                            break;
                        }
                        pDownloadInfo = null;
                    }
                    if (this.m_pImageDownloadInfo.Count == 0)
                    {
                        if (this.m_pImageActivity != null)
                        {
                            this.m_pImageActivity.stopAnimating();
                        }
                    }
                    this.m_pImageDownloadInfo.Remove(pDownloadInfo);
                    this.m_pImageDownloadManager.notifyComplete(downloadID);
                    break;
                }
            }
        }

        /// <summary>
        /// Starts downloading the chosen pack after a chain of checks, any of which ends the call.
        /// They stop on trial mode, 65000 or more downloaded zones, an out-of-range or empty row, a
        /// creator or name that is not a single path part, the zone already pending, or a folder
        /// that cannot be made.
        /// </summary>
        public void downloadPressed()
        {
            syveTiaManager.getInstance().soundMenuForward();
            if (MainApp.getInstance.IsTrialMode())
            {
                dcGenericPopupView trial = syveTiaManager.getInstance().GenericPopupView;
                if (trial != null)
                {
                    trial.setPopupType(ePopupType.POPUP_TRIAL_FEATURE_NOT_AVAILABLE);
                    ViewManager.getInstance().pushView(trial, false);
                }
                return;
            }
            if (syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED) >= 65000)
            {
                dcGenericPopupView full = syveTiaManager.getInstance().GenericPopupView;
                if (full != null)
                {
                    full.setPopupType(ePopupType.POPUP_FAILED);
                    ViewManager.getInstance().pushView(full, false);
                }
                return;
            }
            int iZone = 0;
            // The quick flag is consumed before the range check, so a failed check does not leave
            // it set.
            if (this.m_bQuickButtonPressed)
            {
                iZone = this.m_iQuickZoneId;
            }
            else
            {
                iZone = this.m_iZoneDisplayed;
            }
            this.m_bQuickButtonPressed = false;
            if ((iZone < 0) || (iZone >= this.m_pZoneInfoList.Count))
            {
                return;
            }
            ZoneInfo info = this.m_pZoneInfoList[iZone];
            if (info == null)
            {
                return;
            }
            // The pack folder is built from creator and name, so a slash, backslash or colon in
            // either would place it somewhere other than one folder directly under DownloadLevels.
            if (!isPathComponent(info.m_sCreator) || !isPathComponent(info.m_sName))
            {
                dcGenericPopupView invalid = syveTiaManager.getInstance().GenericPopupView;
                if (invalid != null)
                {
                    invalid.setPopupType(ePopupType.POPUP_FAILED);
                    ViewManager.getInstance().pushView(invalid, false);
                }
                return;
            }
            // A zone counts as pending when creator and name match, so pressing download twice
            // starts only one download.
            if (this.m_pZoneDownloadIds != null)
            {
                int count = this.m_pZoneDownloadIds.Count;
                for (int i = 0; i < count; i++)
                {
                    ZoneInfo pending = this.m_pZoneDownloadIds[i];
                    if (((pending != null) && (info.m_sName == pending.m_sName)) && (info.m_sCreator == pending.m_sCreator))
                    {
                        return;
                    }
                }
            }
            string sPath = "DownloadLevels";
            bool bCreated = false;
            if (!FileIO.directoryExists(sPath))
            {
                bCreated = FileIO.createDirectory("DownloadLevels");
                if (!bCreated)
                {
                    dcGenericPopupView generic = syveTiaManager.getInstance().GenericPopupView;
                    if (generic != null)
                    {
                        generic.setPopupType(ePopupType.POPUP_FAILED);
                        ViewManager.getInstance().pushView(generic, false);
                    }
                    return;
                }
            }
            // For example, creator "abc" and name "hills" give DownloadLevels\abc_hills. An
            // existing folder of that name is deleted first, so no files from an earlier download
            // remain.
            sPath = sPath + "\\" + info.m_sCreator + "_" + info.m_sName;
            if (FileIO.directoryExists(sPath))
            {
                FileIO.remove(sPath, true);
            }
            bCreated = FileIO.createDirectory(sPath);
            if (!bCreated)
            {
                dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                if (pPopup != null)
                {
                    pPopup.setPopupType(ePopupType.POPUP_FAILED);
                    ViewManager.getInstance().pushView(pPopup, false);
                }
                FileIO.remove(sPath, true);
                return;
            }
            bool bError = false;
            // downloadZone reports failure through bError, and the new folder is then deleted
            // again.
            uint id = this.m_pLevelDownloader.downloadZone(info, ref bError, this);
            if (bError)
            {
                dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                if (pPopup != null)
                {
                    pPopup.setPopupType(ePopupType.POPUP_FAILED);
                    ViewManager.getInstance().pushView(pPopup, false);
                }
                FileIO.remove(sPath, true);
                return;
            }
            // The returned id is stored on the shared ZoneInfo, and zoneDownloadComplete finds the
            // pending entry by it.
            info.m_iDownloadId = (int) id;
            this.m_pZoneDownloadIds.Add(info);
            this.onDownloadStarted(iZone);
        }

        /// <summary>
        /// True when value is null or has no backslash, slash or colon: "hills" passes, while "a/b"
        /// and "c:x" fail.
        /// </summary>
        private static bool isPathComponent(string value)
        {
            return (value == null) || (value.IndexOfAny(new char[] { '\\', '/', ':' }) < 0);
        }

        /// <summary>
        /// Same steps as topRatedPressed, for the new category.
        /// </summary>
        public static void newPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton) sender;
            dcBrowseZoneView view = (dcBrowseZoneView) button.getParent();
            syveTiaManager.getInstance().soundMenuForward();
            if (!MainApp.bNetworkCallsAllowed)
            {
                dcGenericPopupView generic = syveTiaManager.getInstance().GenericPopupView;
                generic.setPopupType(ePopupType.POPUP_NETWORKING_DISABLED);
                ViewManager.getInstance().pushView(generic, true);
            }
            else
            {
                view.setCategoryImage(view.m_iCurrentCategory, false);
                view.categoryPressed(eCategory.CATEGORY_NEW);
                view.setCategoryImage(view.m_iCurrentCategory, true);
            }
        }

        /// <summary>
        /// Same steps as topRatedPressed, for the random category.
        /// </summary>
        public static void randomPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton) sender;
            dcBrowseZoneView view = (dcBrowseZoneView) button.getParent();
            syveTiaManager.getInstance().soundMenuForward();
            if (!MainApp.bNetworkCallsAllowed)
            {
                dcGenericPopupView generic = syveTiaManager.getInstance().GenericPopupView;
                generic.setPopupType(ePopupType.POPUP_NETWORKING_DISABLED);
                ViewManager.getInstance().pushView(generic, true);
            }
            else
            {
                view.setCategoryImage(view.m_iCurrentCategory, false);
                view.categoryPressed(eCategory.CATEGORY_RANDOM);
                view.setCategoryImage(view.m_iCurrentCategory, true);
            }
        }

        /// <summary>
        /// Closes this view, pops back to PhysicsView and returns to the main screen;
        /// onDeviceButtonBack routes here with the layout's back button as sender.
        /// </summary>
        public static void backPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton) sender;
            dcBrowseZoneView parent = (dcBrowseZoneView) button.getParent();
            syveTiaManager.getInstance().soundMenuBack();
            parent.close();
            ViewManager.getInstance().popTillView(PhysicsView.getInstance());
            syveTiaManager.getInstance().returnToMain();
        }

        /// <summary>
        /// Null when no zone is displayed, the list is gone or the index is past its end.
        /// </summary>
        public ZoneInfo getCurrentZoneInfo()
        {
            if (((this.m_pZoneInfoList != null) && (this.m_iZoneDisplayed >= 0)) && (this.m_iZoneDisplayed < this.m_pZoneInfoList.Count))
            {
                return this.m_pZoneInfoList[this.m_iZoneDisplayed];
            }
            return null;
        }

        public eCategory getDownloadCategory()
        {
            return this.m_iCurrentCategory;
        }

        /// <summary>
        /// 0 while the list is null, for example after a category change and before the reply
        /// arrives.
        /// </summary>
        public int getZoneCount()
        {
            if (this.m_pZoneInfoList != null)
            {
                return this.m_pZoneInfoList.Count;
            }
            return 0;
        }

        public int getZoneDisplayed()
        {
            return this.m_iZoneDisplayed;
        }

        /// <summary>
        /// Only the upper bound is checked; callers must not pass a negative index.
        /// </summary>
        /// <summary>
        /// The row of the browse list holding the zone with this creator and name, or -1 when the
        /// list is gone or no longer holds it.
        /// </summary>
        private int listedZoneIndex(ZoneInfo pZone)
        {
            // The null check sits in the loop condition, so a list set to null by a category
            // change yields -1 instead of an exception.
            for (int i = 0; (this.m_pZoneInfoList != null) && (i < this.m_pZoneInfoList.Count); i++)
            {
                // C# string == compares contents, so an entry in a newly fetched list still
                // matches the same zone.
                if ((pZone.m_sName == this.m_pZoneInfoList[i].m_sName) && (pZone.m_sCreator == this.m_pZoneInfoList[i].m_sCreator))
                {
                    return i;
                }
            }
            return -1;
        }

        public ZoneInfo getZoneInfo(int iZone)
        {
            if ((this.m_pZoneInfoList != null) && (iZone < this.m_pZoneInfoList.Count))
            {
                return this.m_pZoneInfoList[iZone];
            }
            return null;
        }

        /// <summary>
        /// Checks the row's creator and name against the pending list; -1 or a row past the end
        /// gives false.
        /// </summary>
        public bool isDownloadingZone(int iZone)
        {
            if (((this.m_pZoneInfoList == null) || (iZone == -1)) || (iZone >= this.m_pZoneInfoList.Count))
            {
                return false;
            }
            ZoneInfo info = this.m_pZoneInfoList[iZone];
            ZoneInfo pending = null;
            for (int i = 0; i < this.m_pZoneDownloadIds.Count; i++)
            {
                pending = this.m_pZoneDownloadIds[i];
                if ((pending.m_sCreator == info.m_sCreator) && (pending.m_sName == info.m_sName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows a level preview in pPreviewImgView. With useUrl, zoneDisplayed is a browse-list
        /// row and the image comes from img_cache or the server. Without it, zoneDisplayed indexes
        /// the downloaded zones and the image comes from the pack folder.
        /// </summary>
        public void loadCustomPreviewImg(ref itrUIObjectImage pPreviewImgView, bool useUrl, int zoneDisplayed, int levelDisplayed)
        {
            if (useUrl)
            {
                ZoneInfo info = this.m_pZoneInfoList[zoneDisplayed];
                if (info != null)
                {
                    string sPath = "img_cache\\";
                    // For example, row 4 and level 2 read img_cache\iphone4_2.png, the same name
                    // downloadComplete writes.
                    string sFileName = sPath + "iphone" + zoneDisplayed + "_" + levelDisplayed + ".png";
                    pPreviewImgView.setImage(itlTexture.createInstance(sFileName), 0xff, 0xff);
                    // When the cached file is missing or unreadable, HasTexture is false and the
                    // image is waited for or fetched.
                    if (pPreviewImgView.HasTexture)
                    {
                        this.m_iLastImageLevelReq = levelDisplayed;
                        this.m_iLastImageZoneReq = zoneDisplayed;
                        pPreviewImgView.setHidden(false);
                        if (this.m_pImageActivity != null)
                        {
                            this.m_pImageActivity.stopAnimating();
                        }
                    }
                    else
                    {
                        pPreviewImgView.setHidden(true);
                        // If a download for this row and level is already in flight, the code only
                        // waits for it, so returning to a level does not start a second download.
                        ImageDownloadInfo pPending = null;
                        for (int i = 0; i < this.m_pImageDownloadInfo.Count; i++)
                        {
                            pPending = this.m_pImageDownloadInfo[i];
                            if ((levelDisplayed == pPending.m_iLevelId) && (zoneDisplayed == pPending.m_iZoneIndex))
                            {
                                break;
                            }
                            pPending = null;
                        }
                        if (pPending != null)
                        {
                            if (this.m_pImageActivity != null)
                            {
                                this.m_pImageActivity.startAnimating();
                            }
                            this.m_iLastImageLevelReq = levelDisplayed;
                            this.m_iLastImageZoneReq = zoneDisplayed;
                            this.m_pPreviewImage = pPreviewImgView;
                        }
                        else
                        {
                            bool bMaxDownload;
                            bool bReachable = DataSendReceive.checkReachability();
                            string sImageUrl = null;
                            // With no network the spinner stops and the view stays hidden;
                            // m_pPreviewImage and the last-request fields keep their old values.
                            if (!bReachable)
                            {
                                if (this.m_pImageActivity != null)
                                {
                                    this.m_pImageActivity.stopAnimating();
                                }
                            }
                            else
                            {
                                string sServerUrl = LevelShare.getURL();
                                // Creator and name are lower-cased and URL-encoded: name "Hills"
                                // by creator "ABC" at level 2 becomes
                                // {server}/implode/abc/hills/iphone2.png.
                                string sCreator = DataSendReceive.urlEncodeValue(info.m_sCreator.ToLower());
                                string sName = DataSendReceive.urlEncodeValue(info.m_sName.ToLower());
                                sImageUrl = sServerUrl + "/implode/" + sCreator + "/" + sName + "/iphone" + levelDisplayed + ".png";
                                if (this.m_pImageActivity != null)
                                {
                                    this.m_pImageActivity.startAnimating();
                                }
                                bMaxDownload = false;
                                uint id = this.m_pImageDownloadManager.download(sImageUrl, ref bMaxDownload, this);
                                ImageDownloadInfo pDownloadInfo = new ImageDownloadInfo {
                                    m_iLevelId = levelDisplayed,
                                    m_iZoneIndex = zoneDisplayed,
                                    m_uID = id
                                };
                                // The new entry ties the returned id to this row and level, so
                                // downloadComplete can write the cache file and show it if it is
                                // still wanted.
                                this.m_pImageDownloadInfo.Add(pDownloadInfo);
                                this.m_iLastImageLevelReq = levelDisplayed;
                                this.m_iLastImageZoneReq = zoneDisplayed;
                                this.m_pPreviewImage = pPreviewImgView;
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                if (this.m_pImageActivity != null)
                {
                    this.m_pImageActivity.stopAnimating();
                }
                string sPath = "DownloadLevels";
                dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(zoneDisplayed, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                // Level numbers here start at 1, so getLevelName receives levelDisplayed - 1.
                string sLevelName = pZone.getLevelName(levelDisplayed - 1);
                sPath = sPath + "\\" + pZone.getDirectoryName();
                // Four characters are cut and "png" is added, so the dot survives only for a
                // four-letter extension: x_project_1.phys becomes x_project_1.png.
                sPath = sPath + "\\" + sLevelName.Substring(0, sLevelName.Length - 4);
                sPath = sPath + "png";
                pPreviewImgView.setImage(itlTexture.createInstance(sPath), 0xff, 0xff);
                pPreviewImgView.setHidden(false);
                // Clearing m_pPreviewImage stops a late download in downloadComplete from
                // replacing this local image.
                this.m_pPreviewImage = null;
            }
        }

        /// <summary>
        /// Reads the counter written by saveDownloadCount; when createInstance returns null, the
        /// count stays 0.
        /// </summary>
        private void loadDownloadCount()
        {
            FileIO pFile = FileIO.createInstance("achvDownloadCount.dat");
            if (pFile != null)
            {
                this.m_iAchvDownloadsCount = (int) pFile.readInt();
                FileIO.close(pFile);
            }
        }

        /// <summary>
        /// Leaves the browser. It closes the view, pops to PhysicsView and loads into the level
        /// editor the level named by GetCommon's CurrentDownloadZone and CurrentDownloadLevelId
        /// (1-based, hence - 1). It then resets and starts the game with the fade-out skipped.
        /// </summary>
        public void loadSelectedLevel()
        {
            this.close();
            ViewManager.getInstance().popTillView(PhysicsView.getInstance());
            dcCustomZone currentDownloadZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(syveTiaManager.getInstance().GetCommon().CurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
            syveTiaManager.getInstance().LevelEditor.LoadDownload(currentDownloadZone.getLevelName(syveTiaManager.getInstance().GetCommon().CurrentDownloadLevelId - 1), currentDownloadZone.getDirectoryName());
            syveTiaManager.getInstance().Reset();
            syveTiaManager.getInstance().SkipFadeOut = true;
            syveTiaManager.getInstance().LoadStart();
            syveTiaManager.getInstance().SkipFadeOut = true;
            EngineManager.Instance.GetAudioManager().setFadeManual(false);
        }

        public bool moreZonesAvailable()
        {
            return this.m_bMoreZonesAvailable;
        }

        /// <summary>
        /// iIndex is -1 when the zone is no longer listed, and it is still passed to the table and
        /// the project-select view. When nothing is displayed it equals m_iZoneDisplayed, which
        /// also triggers a refresh.
        /// </summary>
        public void onDownloadComplete(int iIndex)
        {
            this.m_pZoneTableView.downloadComplete(iIndex);
            if (iIndex == this.m_iZoneDisplayed)
            {
                this.updateScreen();
            }
            dcSelectProjectView projectSelect = syveTiaManager.getInstance().ProjectSelect;
            projectSelect.onDownloadComplete(iIndex);
        }

        /// <summary>
        /// Tells both the table and the project-select view that this row is downloading.
        /// </summary>
        public void onDownloadStarted(int iIndex)
        {
            this.m_pZoneTableView.downloadStarted(iIndex);
            dcSelectProjectView projectSelect = syveTiaManager.getInstance().ProjectSelect;
            projectSelect.onDownloadStarted(iIndex);
        }

        /// <summary>
        /// Passes the layout's back button, so that backPressed finds this view as the button's
        /// parent.
        /// </summary>
        public override void onDeviceButtonBack()
        {
            backPressed(this.getButtonByName(elvevioHash.hashValue("m_btBack")));
        }

        /// <summary>
        /// Cancels all pack downloads and deletes the folder of every pending zone, which holds
        /// only a partly downloaded pack at that point, then empties the pending list.
        /// </summary>
        public void performCleanupOnTerminate()
        {
            if (this.m_pLevelDownloader != null)
            {
                this.m_pLevelDownloader.cancelAllDownloads();
            }
            ZoneInfo info = null;
            for (int i = 0; i < this.m_pZoneDownloadIds.Count; i++)
            {
                info = this.m_pZoneDownloadIds[i];
                if (info != null)
                {
                    string sPath = "DownloadLevels";
                    sPath = sPath + "\\" + info.m_sCreator + "_" + info.m_sName;
                    FileIO.remove(sPath, true);
                }
            }
            this.m_pZoneDownloadIds.Clear();
        }

        /// <summary>
        /// Plays the chosen zone. It marks the level type as download, maps the list row to the
        /// zone manager's downloaded-zone index by creator and name, stores zone and level in
        /// GetCommon and hands over to loadSelectedLevel. The quick path always starts at level 1.
        /// </summary>
        public void playPressed()
        {
            EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_MENU_LOAD);
            syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
            syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
            int iZone = 0;
            int iLevel = 0;
            if (this.m_bQuickButtonPressed)
            {
                iZone = this.m_iQuickZoneId;
                iLevel = 1;
            }
            else
            {
                iZone = this.m_iZoneDisplayed;
                iLevel = this.m_iLevelDisplayed;
            }
            // No range check is made here, so iZone must be a valid row of the current list.
            ZoneInfo info = this.m_pZoneInfoList[iZone];
            int zoneIndex = syveTiaManager.getInstance().ZoneManager.getZoneIndex(info.m_sCreator, info.m_sName, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
            syveTiaManager.getInstance().GetCommon().setCurrentZone(zoneIndex);
            syveTiaManager.getInstance().GetCommon().setCurrentLevelId(iLevel);
            this.m_bQuickButtonPressed = false;
            syveTiaManager.getInstance().ReturnView = syveTiaManager.eReturnView.RETURN_VIEW_DOWNLOAD_LIST;
            this.loadSelectedLevel();
        }

        /// <summary>
        /// Only records the row; the next downloadPressed or playPressed reads it.
        /// </summary>
        public void quickZonePressed(int iZone)
        {
            this.m_iQuickZoneId = iZone;
            this.m_bQuickButtonPressed = true;
        }

        /// <summary>
        /// Resets the rows; categoryPressed and the random refresh call it right after emptying the
        /// list.
        /// </summary>
        public void reloadData()
        {
            this.reloadData(true);
        }

        public void reloadData(bool bResetRows)
        {
            this.m_pZoneTableView.reloadData(bResetRows);
        }

        /// <summary>
        /// Starts the spinner and sends one zone-list request for the current category. The
        /// category goes as its enum value, so CATEGORY_TOP_RATED is sent as 3.
        /// </summary>
        public void requestDownloadList(int iOffset, int iMaxResults)
        {
            this.m_pActivity.startAnimating();
            this.m_pLevelShare = null;
            this.m_pLevelDownloadNotifier = null;
            // The new LevelShare replaces any earlier one, so only the latest list request stays
            // referenced.
            this.m_pLevelShare = LevelShare.createInstance();
            Request request = Request.createInstance();
            request.eRequest = eLS_RequestType.LS_REQ_GET_ZONE_LIST;
            request.uiResultsOffset = (uint) iOffset;
            request.iMaxNumResults = iMaxResults;
            request.uiCategory = (uint) this.m_iCurrentCategory;
            request.strPassword = null;
            request.strUsername = null;
            this.m_pLevelShare.sendRequest(request, this);
            request = null;
            FileIO.remove("img_cache", true);
        }

        /// <summary>
        /// Handles replies from both LevelShare objects. On 1 the zone data is taken from
        /// m_pLevelShare. An additionalInfo of 4 is treated as the download-notification reply: it
        /// gets no popup and releases m_pLevelDownloadNotifier instead of m_pLevelShare.
        /// </summary>
        public void requestComplete(int returnCode, byte[] data, uint additionalInfo)
        {
            switch (returnCode)
            {
                case 1:
                    // Offset 0 replaces the list and later pages append, so two full pages leave
                    // rows 0 to 49.
                    if (this.m_iZoneListOffset == 0)
                    {
                        if (this.m_pZoneInfoList != null)
                        {
                            for (int j = 0; j < this.m_pZoneInfoList.Count; j++)
                            {
                                this.m_pZoneInfoList[j] = null;
                            }
                            this.m_pZoneInfoList.Clear();
                            this.m_pZoneInfoList = null;
                        }
                        this.m_bMoreZonesAvailable = false;
                        this.m_pZoneInfoList = this.m_pLevelShare.getZoneData(ref this.m_bMoreZonesAvailable);
                    }
                    else
                    {
                        this.m_bMoreZonesAvailable = false;
                        List<ZoneInfo> zoneData = this.m_pLevelShare.getZoneData(ref this.m_bMoreZonesAvailable);
                        for (int i = 0; i < zoneData.Count; i++)
                        {
                            this.m_pZoneInfoList.Add(zoneData[i]);
                        }
                        zoneData = null;
                    }
                    // The selection is cleared and the table reloaded, with rows reset only for a
                    // first page.
                    this.m_iZoneDisplayed = -1;
                    this.reloadData(this.m_iZoneListOffset == 0);
                    this.updateScreen();
                    break;

                // Treated as a lost connection: zone and image downloads are cancelled, the table
                // refreshed, and the can't-connect popup shown unless this was the notification
                // reply.
                case -408:
                {
                    if (this.m_pLevelDownloader != null)
                    {
                        this.m_pLevelDownloader.cancelAllDownloads();
                    }
                    if (this.m_pImageDownloadManager != null)
                    {
                        this.m_pImageDownloadManager.cancelAllDownloads();
                    }
                    this.updateScreen();
                    if (additionalInfo != 4)
                    {
                        dcGenericPopupView generic = syveTiaManager.getInstance().GenericPopupView;
                        if (generic != null)
                        {
                            generic.setPopupType(ePopupType.POPUP_CANT_CONNECT);
                            generic.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
                            ViewManager.getInstance().pushView(generic, false);
                        }
                    }
                    break;
                }
                // Same popup rule, without cancelling any downloads.
                case -401:
                {
                    this.updateScreen();
                    if (additionalInfo != 4)
                    {
                        dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                        if (pPopup != null)
                        {
                            pPopup.setPopupType(ePopupType.POPUP_CANT_CONNECT);
                            pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
                            ViewManager.getInstance().pushView(pPopup, false);
                        }
                    }
                    break;
                }
            }
            if (additionalInfo != 4)
            {
                this.m_pLevelShare = null;
            }
            else
            {
                this.m_pLevelDownloadNotifier = null;
            }
            // Runs for every return code, including codes with no case above.
            this.m_pActivity.stopAnimating();
        }

        /// <summary>
        /// Writes the counter as one 4-byte integer, matching the size passed to createInstance.
        /// </summary>
        private void saveDownloadCount()
        {
            FileIO pFile = FileIO.createInstance(4, "achvDownloadCount.dat");
            if (pFile != null)
            {
                pFile.writeInt((uint) this.m_iAchvDownloadsCount);
                FileIO.close(pFile);
            }
        }

        /// <summary>
        /// Switches the normal state of a category button between its highlight and plain sprite,
        /// both from one shared sprite set. Categories without a button fall through both switches
        /// unchanged. The buttons come from LoadData, so LoadData must run first.
        /// </summary>
        public void setCategoryImage(eCategory category, bool bHighlight)
        {
            byte spriteId = SpriteConstants.SP_SETID(0x1d00);
            itlTexture image = EngineManager.Instance.getImage(spriteId);
            if (bHighlight)
            {
                switch (category)
                {
                    case eCategory.CATEGORY_NEW:
                        this.m_pBtNew.setImage(image, itrUIObjectButton.EventType.NORMAL, spriteId, this.m_iNewHighlightSpriteId);
                        return;

                    case eCategory.CATEGORY_TOP_RATED:
                        this.m_pBtTopRated.setImage(image, itrUIObjectButton.EventType.NORMAL, spriteId, this.m_iTopRatedHighlightSpriteId);
                        return;

                    case eCategory.CATEGORY_POPULAR:
                        this.m_pBtPopular.setImage(image, itrUIObjectButton.EventType.NORMAL, spriteId, this.m_iPopularHighlightSpriteId);
                        return;

                    case eCategory.CATEGORY_RANDOM:
                        this.m_pBtRandom.setImage(image, itrUIObjectButton.EventType.NORMAL, spriteId, this.m_iRandomHighlightSpriteId);
                        return;
                }
            }
            else
            {
                switch (category)
                {
                    case eCategory.CATEGORY_NEW:
                        this.m_pBtNew.setImage(image, itrUIObjectButton.EventType.NORMAL, spriteId, this.m_iNewSpriteId);
                        break;

                    case eCategory.CATEGORY_TOP_RATED:
                        this.m_pBtTopRated.setImage(image, itrUIObjectButton.EventType.NORMAL, spriteId, this.m_iTopRatedSpriteId);
                        break;

                    case eCategory.CATEGORY_POPULAR:
                        this.m_pBtPopular.setImage(image, itrUIObjectButton.EventType.NORMAL, spriteId, this.m_iPopularSpriteId);
                        break;

                    case eCategory.CATEGORY_RANDOM:
                        this.m_pBtRandom.setImage(image, itrUIObjectButton.EventType.NORMAL, spriteId, this.m_iRandomSpriteId);
                        break;
                }
            }
        }

        /// <summary>
        /// No range check; getCurrentZoneInfo guards its own reads of this value.
        /// </summary>
        public void setLevelDisplayed(int iLevel)
        {
            this.m_iLevelDisplayed = iLevel;
        }

        public void setZoneDisplayed(int iZone)
        {
            this.m_iZoneDisplayed = iZone;
        }

        /// <summary>
        /// Result of one pack download. Each branch looks up the pending ZoneInfo by downloader id
        /// and maps it to a list row with listedZoneIndex. Most branches also remove it, delete its
        /// folder when the download failed, and call notifyComplete.
        /// </summary>
        public void zoneDownloadComplete(int returnCode, uint zoneDownloadID)
        {
            switch (returnCode)
            {
                case 0:
                {
                    ZoneInfo pPending = null;
                    int iZone = -1;
                    // m_iDownloadId is an int and zoneDownloadID a uint; C# compares them as long,
                    // so an entry set to -1 never matches any id.
                    for (int i = 0; i < this.m_pZoneDownloadIds.Count; i++)
                    {
                        pPending = this.m_pZoneDownloadIds[i];
                        if (pPending.m_iDownloadId == zoneDownloadID)
                        {
                            break;
                        }
                        pPending = null;
                    }
                    if (pPending != null)
                    {
                        // The entry is marked finished before the file checks run.
                        pPending.m_iDownloadId = -1;
                        // The browse list may have been replaced since the download started, for
                        // example by a category change. The pending entry is therefore matched to
                        // a row by creator and name rather than by index. iZone is -1 when the
                        // zone is no longer listed.
                        iZone = this.listedZoneIndex(pPending);
                        string sPath = "DownloadLevels\\" + pPending.m_sCreator + "_" + pPending.m_sName;
                        string sProjectPrefix = sPath + "\\" + pPending.m_sName + "_project_";
                        bool bMissingFile = false;
                        int iLevel = 1;
                        // Integrity check: every level 1..m_iNumLevels must have its .png, .dat
                        // and .phys files in the pack folder. The first level missing any of the
                        // three sets bMissingFile and stops the scan. For example, with 3 levels the scan
                        // looks for _project_1.png/.dat/.phys through _project_3.png/.dat/.phys.
                        while (iLevel <= pPending.m_iNumLevels)
                        {
                            string sFileName = sProjectPrefix + iLevel + ".png";
                            if (FileIO.fileExists(sFileName))
                            {
                                sFileName = sProjectPrefix + iLevel + ".dat";
                                if (FileIO.fileExists(sFileName))
                                {
                                    sFileName = sProjectPrefix + iLevel + ".phys";
                                    if (FileIO.fileExists(sFileName))
                                    {
                                        iLevel++;
                                        continue;
                                    }
                                }
                            }
                            bMissingFile = true;
                            break;
                        }
                        // A failed check deletes the whole pack folder and drops the entry, so a
                        // later downloadPressed can start over.
                        if (bMissingFile)
                        {
                            dcGenericPopupView generic = syveTiaManager.getInstance().GenericPopupView;
                            generic.setPopupType(ePopupType.POPUP_FAILED);
                            generic.setDescriptionText("");
                            ViewManager.getInstance().pushView(generic, false);
                            FileIO.remove(sPath, true);
                            this.m_pZoneDownloadIds.Remove(pPending);
                            this.onDownloadComplete(iZone);
                        }
                        else
                        {
                            dcCustomZone zone = dcCustomZone.createInstance(pPending.m_sName, pPending.m_sCreator, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
                            if (zone != null)
                            {
                                FileIO pFile = null;
                                string sDatFileName = null;
                                int iAPlusScore = 0;
                                // The first integer of each level's .dat is read as its A-plus
                                // score, then the file is deleted. k = 0 reads _project_1.dat, and
                                // a .dat that cannot be opened gives 0.
                                for (int k = 0; k < pPending.m_iNumLevels; k++)
                                {
                                    sDatFileName = "DownloadLevels\\" + pPending.m_sCreator + "_" + pPending.m_sName + "\\" + pPending.m_sName + "_project_" + (k + 1) + ".dat";
                                    pFile = FileIO.createInstance(sDatFileName);
                                    if (pFile != null)
                                    {
                                        iAPlusScore = (int) pFile.readInt();
                                        FileIO.close(pFile);
                                        FileIO.remove(sDatFileName);
                                    }
                                    else
                                    {
                                        iAPlusScore = 0;
                                    }
                                    zone.addNewLevel(iAPlusScore);
                                }
                                syveTiaManager.getInstance().ZoneManager.addDownloadedZone(zone);
                            }
                            if (this.m_pLevelDownloadNotifier != null)
                            {
                                this.m_pLevelDownloadNotifier = null;
                            }
                            // requestComplete treats additionalInfo 4 as this reply, so the
                            // notification does not disturb a list request held in m_pLevelShare.
                            this.m_pLevelDownloadNotifier = LevelShare.createInstance();
                            Request request = Request.createInstance();
                            request.eRequest = eLS_RequestType.LS_REQ_DOWNLOAD_NOTIFICATION;
                            request.strZoneName = pPending.m_sName;
                            request.strCreator = pPending.m_sCreator;
                            this.m_pLevelDownloadNotifier.sendRequest(request, this);
                            request = null;
                            this.m_pZoneDownloadIds.Remove(pPending);
                            this.onDownloadComplete(iZone);
                            // The fifth successful download sets the counter to 5, and later
                            // downloads leave the file untouched.
                            if (this.m_iAchvDownloadsCount < 5)
                            {
                                this.m_iAchvDownloadsCount++;
                                this.saveDownloadCount();
                            }
                        }
                    }
                    // Reached on success whether or not a pending entry matched.
                    this.m_pLevelDownloader.notifyComplete(zoneDownloadID);
                    return;
                }
                // Drops the entry and deletes its folder, then shows a failure popup unless the
                // popup or PhysicsView is current or a game is running.
                case -410:
                case -409:
                {
                    ZoneInfo pPending = null;
                    int iZone = -1;
                    for (int i = 0; i < this.m_pZoneDownloadIds.Count; i++)
                    {
                        pPending = this.m_pZoneDownloadIds[i];
                        if (pPending.m_iDownloadId == zoneDownloadID)
                        {
                            break;
                        }
                        pPending = null;
                    }
                    if (pPending != null)
                    {
                        iZone = this.listedZoneIndex(pPending);
                        string sPath = "DownloadLevels";
                        sPath = sPath + "\\" + pPending.m_sCreator + "_" + pPending.m_sName;
                        FileIO.remove(sPath, true);
                    }
                    // pPending may be null here; Remove then removes nothing and
                    // onDownloadComplete gets -1.
                    this.m_pZoneDownloadIds.Remove(pPending);
                    this.onDownloadComplete(iZone);
                    this.m_pLevelDownloader.notifyComplete(zoneDownloadID);
                    dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                    if (((ViewManager.getInstance().getCurrentView() != pPopup) && (ViewManager.getInstance().getCurrentView() != PhysicsView.getInstance())) && !syveTiaManager.getInstance().InGame)
                    {
                        pPopup.setPopupType(ePopupType.POPUP_FAILED);
                        ViewManager.getInstance().pushView(pPopup, false);
                    }
                    break;
                }
                // Handled as a lost connection: the can't-connect popup is shown, every pack and
                // image download is cancelled and all pending zones are forgotten, while their
                // folders stay on disk.
                case -408:
                {
                    dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                    if (pPopup != null)
                    {
                        pPopup.setPopupType(ePopupType.POPUP_CANT_CONNECT);
                        pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
                        ViewManager.getInstance().pushView(pPopup, false);
                    }
                    if (this.m_pLevelDownloader != null)
                    {
                        this.m_pLevelDownloader.cancelAllDownloads();
                    }
                    if (this.m_pImageDownloadManager != null)
                    {
                        this.m_pImageDownloadManager.cancelAllDownloads();
                    }
                    this.m_pZoneDownloadIds.Clear();
                    this.updateScreen();
                    return;
                }
                case -407:
                {
                    dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                    pPopup.setPopupType(ePopupType.POPUP_FAILED);
                    return;
                }
                // Deletes the pack folder, drops the entry and shows a plain failure popup under
                // the same view and game conditions as the other failures.
                case -404:
                {
                    ZoneInfo pPending = null;
                    int iZone = -1;
                    for (int i = 0; i < this.m_pZoneDownloadIds.Count; i++)
                    {
                        pPending = this.m_pZoneDownloadIds[i];
                        if (pPending.m_iDownloadId == zoneDownloadID)
                        {
                            break;
                        }
                        pPending = null;
                    }
                    if (pPending != null)
                    {
                        iZone = this.listedZoneIndex(pPending);
                        string sPath = "DownloadLevels";
                        sPath = sPath + "\\" + pPending.m_sCreator + "_" + pPending.m_sName;
                        FileIO.remove(sPath, true);
                        this.m_pZoneDownloadIds.Remove(pPending);
                        this.onDownloadComplete(iZone);
                    }
                    dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                    if (((ViewManager.getInstance().getCurrentView() != pPopup) && (ViewManager.getInstance().getCurrentView() != PhysicsView.getInstance())) && (!syveTiaManager.getInstance().InGame && (pPopup != null)))
                    {
                        pPopup.setPopupType(ePopupType.POPUP_FAILED);
                        ViewManager.getInstance().pushView(pPopup, false);
                    }
                    this.m_pLevelDownloader.notifyComplete(zoneDownloadID);
                    return;
                }
                // Same as -404, with the write-error text added to the popup.
                case -403:
                {
                    ZoneInfo pPending = null;
                    int iZone = -1;
                    for (int i = 0; i < this.m_pZoneDownloadIds.Count; i++)
                    {
                        pPending = this.m_pZoneDownloadIds[i];
                        if (pPending.m_iDownloadId == zoneDownloadID)
                        {
                            break;
                        }
                        pPending = null;
                    }
                    if (pPending != null)
                    {
                        iZone = this.listedZoneIndex(pPending);
                        string sPath = "DownloadLevels";
                        sPath = sPath + "\\" + pPending.m_sCreator + "_" + pPending.m_sName;
                        FileIO.remove(sPath, true);
                        this.m_pZoneDownloadIds.Remove(pPending);
                        this.onDownloadComplete(iZone);
                    }
                    dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                    if (((ViewManager.getInstance().getCurrentView() != pPopup) && (ViewManager.getInstance().getCurrentView() != PhysicsView.getInstance())) && (!syveTiaManager.getInstance().InGame && (pPopup != null)))
                    {
                        pPopup.setPopupType(ePopupType.POPUP_FAILED);
                        pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_WRITE_ERROR_SPACE));
                        ViewManager.getInstance().pushView(pPopup, false);
                    }
                    this.m_pLevelDownloader.notifyComplete(zoneDownloadID);
                    return;
                }
                // Asks the downloader for a retry; only a negative result cleans up and reports,
                // otherwise the zone stays pending.
                case -402:
                    if (this.m_pLevelDownloader.retryDownload(zoneDownloadID) < 0)
                    {
                        ZoneInfo pPending = null;
                        int iZone = -1;
                        for (int i = 0; i < this.m_pZoneDownloadIds.Count; i++)
                        {
                            pPending = this.m_pZoneDownloadIds[i];
                            if (pPending.m_iDownloadId == zoneDownloadID)
                            {
                                break;
                            }
                            pPending = null;
                        }
                        if (pPending != null)
                        {
                            iZone = this.listedZoneIndex(pPending);
                            string sPath = "DownloadLevels";
                            sPath = sPath + "\\" + pPending.m_sCreator + "_" + pPending.m_sName;
                            FileIO.remove(sPath, true);
                            this.m_pZoneDownloadIds.Remove(pPending);
                            this.onDownloadComplete(iZone);
                        }
                        dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                        if (((ViewManager.getInstance().getCurrentView() != pPopup) && (ViewManager.getInstance().getCurrentView() != PhysicsView.getInstance())) && (!syveTiaManager.getInstance().InGame && (pPopup != null)))
                        {
                            pPopup.setPopupType(ePopupType.POPUP_FAILED);
                            pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
                            ViewManager.getInstance().pushView(pPopup, false);
                        }
                        this.m_pLevelDownloader.notifyComplete(zoneDownloadID);
                    }
                    return;

                // Same as -402, except the popup depends on the retry result: -407 gives a plain
                // failure and any other negative value the can't-connect text.
                case -401:
                {
                    int iRetry = this.m_pLevelDownloader.retryDownload(zoneDownloadID);
                    if (iRetry < 0)
                    {
                        ZoneInfo pPending = null;
                        int iZone = -1;
                        for (int i = 0; i < this.m_pZoneDownloadIds.Count; i++)
                        {
                            pPending = this.m_pZoneDownloadIds[i];
                            if (pPending.m_iDownloadId == zoneDownloadID)
                            {
                                break;
                            }
                            pPending = null;
                        }
                        if (pPending != null)
                        {
                            iZone = this.listedZoneIndex(pPending);
                            string sPath = "DownloadLevels";
                            sPath = sPath + "\\" + pPending.m_sCreator + "_" + pPending.m_sName;
                            FileIO.remove(sPath, true);
                            this.m_pZoneDownloadIds.Remove(pPending);
                            this.onDownloadComplete(iZone);
                        }
                        dcGenericPopupView pPopup = syveTiaManager.getInstance().GenericPopupView;
                        if (((ViewManager.getInstance().getCurrentView() != pPopup) && (ViewManager.getInstance().getCurrentView() != PhysicsView.getInstance())) && (!syveTiaManager.getInstance().InGame && (pPopup != null)))
                        {
                            if (iRetry == -407)
                            {
                                pPopup.setPopupType(ePopupType.POPUP_FAILED);
                            }
                            else
                            {
                                pPopup.setPopupType(ePopupType.POPUP_CANT_CONNECT);
                                pPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
                            }
                            ViewManager.getInstance().pushView(pPopup, false);
                        }
                        this.m_pLevelDownloader.notifyComplete(zoneDownloadID);
                    }
                    return;
                }
                // Other codes drop the entry and notify the downloader without deleting the folder
                // or showing a popup.
                case -406:
                case -405:
                default:
                {
                    ZoneInfo pPending = null;
                    int iZone = -1;
                    for (int i = 0; i < this.m_pZoneDownloadIds.Count; i++)
                    {
                        pPending = this.m_pZoneDownloadIds[i];
                        if (pPending.m_iDownloadId == zoneDownloadID)
                        {
                            break;
                        }
                        pPending = null;
                    }
                    if (pPending != null)
                    {
                        iZone = this.listedZoneIndex(pPending);
                        this.m_pZoneDownloadIds.Remove(pPending);
                        this.onDownloadComplete(iZone);
                    }
                    this.m_pLevelDownloader.notifyComplete(zoneDownloadID);
                    return;
                }
            }
        }

        /// <summary>
        /// A tag at or past the zone count while more zones exist is the load-more row. With 25
        /// rows listed, tag 25 raises the offset to 25 and appends rows 25 to 49. For the random
        /// category the list is emptied and fetched again from the unchanged offset, giving a new
        /// batch. Any other tag opens that row in the project-select view at level 1.
        /// </summary>
        public void zonePressed(int tag, int type)
        {
            syveTiaManager.getInstance().soundMenuForward();
            if (this.moreZonesAvailable() && (tag >= this.getZoneCount()))
            {
                if (this.m_iCurrentCategory == eCategory.CATEGORY_RANDOM)
                {
                    this.m_bMoreZonesAvailable = false;
                    if (this.m_pZoneInfoList != null)
                    {
                        for (int i = 0; i < this.m_pZoneInfoList.Count; i++)
                        {
                            this.m_pZoneInfoList[i] = null;
                        }
                        this.m_pZoneInfoList.Clear();
                        this.m_pZoneInfoList = null;
                    }
                    this.reloadData();
                }
                else
                {
                    this.m_iZoneListOffset += ZONE_REQ_AMT;
                }
                this.requestDownloadList(this.m_iZoneListOffset, ZONE_REQ_AMT);
                return;
            }
            this.m_iZoneDisplayed = tag;
            this.m_iLevelDisplayed = 1;
            dcSelectProjectView projectSelect = syveTiaManager.getInstance().ProjectSelect;
            projectSelect.switchToDownloadList();
            projectSelect.setCurrentZone(tag);
            projectSelect.setCurrentLevel(this.m_iLevelDisplayed);
            ViewManager.getInstance().pushView(projectSelect, true);
        }

        /// <summary>
        /// Relies on the table built in LoadData; the failure branches above call it after
        /// cancelling downloads.
        /// </summary>
        private void updateScreen()
        {
            this.m_pZoneTableView.reloadData();
        }

        public bool IsLoaded
        {
            get
            {
                return this.m_bLoaded;
            }
        }

        /// <summary>
        /// The live list, not a copy; it is null between a category change and the next reply.
        /// </summary>
        public List<ZoneInfo> ZoneInfoArray
        {
            get
            {
                return this.m_pZoneInfoList;
            }
        }

        public AsyncDownloadMgr ImageDownloadManager
        {
            get
            {
                return this.m_pImageDownloadManager;
            }
        }

        /// <summary>
        /// The live tracking list; downloadComplete and loadCustomPreviewImg match entries in it by
        /// id, row and level.
        /// </summary>
        public List<ImageDownloadInfo> ImageDownloadInfoArray
        {
            get
            {
                return this.m_pImageDownloadInfo;
            }
        }

        public itrUIObjectImage PreviewImage
        {
            get
            {
                return this.m_pPreviewImage;
            }
        }

        /// <summary>
        /// Null is allowed, since every use of the spinner checks it first.
        /// </summary>
        public itrUIObjectActivityIndicator ImageActivity
        {
            get
            {
                return this.m_pImageActivity;
            }
            set
            {
                this.m_pImageActivity = value;
            }
        }

        /// <summary>
        /// requestDownloadList sends the enum value as uiCategory, so the order matters: ALL_ZONES
        /// is 0 and RANDOM is 5. CATEGORY_COUNT is 6 and bounds the loop in initImages.
        /// </summary>
        public enum eCategory
        {
            CATEGORY_ALL_ZONES,
            CATEGORY_FEATURED,
            CATEGORY_NEW,
            CATEGORY_TOP_RATED,
            CATEGORY_POPULAR,
            CATEGORY_RANDOM,
            CATEGORY_COUNT
        }
    }
}
