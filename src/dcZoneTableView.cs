/*
 * Builds a selectable list of game zones in three modes: official zones, custom zones, and a
 * browse list of downloadable zones. dcZoneTableView is its own table delegate. It answers row,
 * section and header queries from save-game, zone-manager and download-list state reached through
 * syveTiaManager, and it fills each reused dcZoneTableViewCell with a name, a creator, a tag and a
 * cell type. Each cell then redraws its subviews in updateScreen according to that type. Selecting
 * a row reports the zone to m_pZoneDelegate and moves the highlight from the previously displayed
 * zone's row to the tapped row. Download progress reaches a cell through downloadStarted and
 * downloadComplete. The cell's quick buttons call back into DownloadListView using the cell's tag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
	/// <summary>
	/// One row of the zone list, made of rotated images, two text lines, five rating stars, two
	/// quick buttons and an activity indicator. Its m_iTag is the row index that updateScreen and
	/// the button handlers use to look up the zone.
	/// </summary>
	public class dcZoneTableViewCell :
		itrUIObjectTableViewCell
	{
		private itrUIObjectActivityIndicator m_pActivity;
		/// <summary>
		/// Selects which branch of updateScreen runs, so setCellType must be called before
		/// updateScreen.
		/// </summary>
		private eZoneCellType m_iCellType;
		/// <summary>
		/// Set by downloadStarted and cleared by downloadComplete. The browse branch of
		/// updateScreen reads it to show the spinner instead of the quick buttons.
		/// </summary>
		private bool m_bDownloading;
		/// <summary>
		/// Refreshed from the save game in the official branch of updateScreen, for every row
		/// except the locked placeholder row.
		/// </summary>
		private int m_iLevelCompleteCount;

		/// <summary>
		/// The table view assigns these two names before redrawing. In browse mode they are also
		/// the key used to find a local copy of the zone and to match a finished download to its
		/// cell.
		/// </summary>
		public string m_sZoneName;
		public string m_sCreatorName;
		/// <summary>
		/// The two quick buttons sit at the same spot. In browse mode updateScreen shows at most
		/// one of them at a time.
		/// </summary>
		private itrUIObjectButton m_pBtnQuickDownload, m_pBtnQuickPlay;
		private itrUIObjectImage m_pImgStatus, m_pImgBackground;
		private itrUIObjectImage m_pImgHighlight;
		private itrUIObjectText m_pTxtZoneName,
								m_pTxtCreator;
		/// <summary>
		/// Always holds exactly five images, because createInstance adds five and updateScreen
		/// indexes 0 to 4.
		/// </summary>
		private List<itrUIObjectImage> m_pImgStarList;

		private bool m_bLoaded;
		public bool IsLoaded
		{
			get { return m_bLoaded; }
		}

		/// <summary>
		/// Protected, so every cell is built through createInstance, which adds the subviews.
		/// </summary>
		protected dcZoneTableViewCell(itrUIObjectTableView pParent, UInt32 iCellIdentifier)
			: base(pParent, iCellIdentifier)
		{ }

		/// <summary>
		/// Builds the cell and all of its subviews. The images and buttons are rotated -90 degrees,
		/// so their centers take the cell's Y dimension for the horizontal axis and its X dimension
		/// for the vertical axis. The two text lines are rotated +90 degrees instead.
		/// </summary>
		public static dcZoneTableViewCell createInstance(itrUIObjectTableView pParent, UInt32 iCellIdentifier)
		{
			dcZoneTableViewCell pObject = new dcZoneTableViewCell(pParent, iCellIdentifier);
			if (pObject == null)
			{
				return null;
			}

            // Registers the two static handlers on the cell under the hashes of their names.
            UInt32 iPlayPressed = ELVEVIO.elvevioHash.hashValue("playPressed");
            UInt32 iDownloadPressed = ELVEVIO.elvevioHash.hashValue("downloadPressed");

			pObject.setFunction(new FUNC_PTR(dcZoneTableViewCell.playPressed), iPlayPressed);
			pObject.setFunction(new FUNC_PTR(dcZoneTableViewCell.downloadPressed), iDownloadPressed);

			byte set = SpriteConstants.SP_SETID(7424);
						
			// The background and the highlight share the same size and center. The highlight
			// starts hidden, and updateScreen shows it from m_bHighlight.
			pObject.m_pImgBackground = itrUIObjectImage.createInstance(pObject.getDimensions(), new Vector2(pObject.getDimensions().Y/2, pObject.getDimensions().X/2), pParent);
			pObject.m_pImgBackground.setRotation(-90);
			pObject.m_pImgBackground.setImage(EngineManager.Instance.getImage(set), set, SpriteConstants.SP_SPRITEID(7429));
			pObject.AddSubview(pObject.m_pImgBackground, true);

			pObject.m_pImgHighlight = itrUIObjectImage.createInstance(pObject.getDimensions(), new Vector2(pObject.getDimensions().Y/2, pObject.getDimensions().X/2), pParent);
			pObject.m_pImgHighlight.setRotation(-90);
			pObject.m_pImgHighlight.setImage(EngineManager.Instance.getImage(set), set, SpriteConstants.SP_SPRITEID(7432));
			pObject.m_pImgHighlight.setHidden(true);
			pObject.AddSubview(pObject.m_pImgHighlight, true);

			// Starts with no texture. Only browse rows give it a category icon, in updateScreen.
			pObject.m_pImgStatus = itrUIObjectImage.createInstance(new Vector2(70, 70), new Vector2(pObject.getDimensions().Y / 2.0f, 45.0f), pParent);
			pObject.m_pImgStatus.setRotation(-90);
			pObject.m_pImgStatus.setImage((itlTexture)null, (byte)255, (byte)255);
			pObject.AddSubview(pObject.m_pImgStatus, true);

			// The cell is the button's parent, so the handlers can cast getParent() back to the
			// cell and read its tag. The handler fires on END_INSIDE.
			pObject.m_pBtnQuickDownload = itrUIObjectButton.createInstance(pObject, new Vector2(50, 50), new Vector2(pObject.getDimensions().Y / 2.0f, pObject.getDimensions().X - 60));
			pObject.m_pBtnQuickDownload.setRotation(-90);
			pObject.m_pBtnQuickDownload.setImage(EngineManager.Instance.getImage(set), itrUIObjectButton.EventType.NORMAL, set, SpriteConstants.SP_SPRITEID(7430));
			pObject.m_pBtnQuickDownload.setEvent(new FUNC_PTR(dcZoneTableViewCell.downloadPressed), itrUIObjectButton.EventType.END_INSIDE);
			pObject.AddSubview(pObject.m_pBtnQuickDownload, true, true);

			// Placed at the same center as the quick download button.
			pObject.m_pBtnQuickPlay = itrUIObjectButton.createInstance(pObject, new Vector2(50, 50), new Vector2(pObject.getDimensions().Y / 2.0f, pObject.getDimensions().X - 60));
			pObject.m_pBtnQuickPlay.setRotation(-90);
			pObject.m_pBtnQuickPlay.setImage(EngineManager.Instance.getImage(set), itrUIObjectButton.EventType.NORMAL, set, SpriteConstants.SP_SPRITEID(7431));
			pObject.m_pBtnQuickPlay.setEvent(new FUNC_PTR(dcZoneTableViewCell.playPressed), itrUIObjectButton.EventType.END_INSIDE);
            pObject.AddSubview(pObject.m_pBtnQuickPlay, true, true);
			
			// The zone name is centered 20 units to one side of the creator line. Both lines share
			// the same frame, font and alignment.
			pObject.m_pTxtZoneName = itrUIObjectText.createInstance(25, pObject);
			pObject.m_pTxtZoneName.setFrame(250, 20);
			pObject.m_pTxtZoneName.setCenter(pObject.getDimensions().Y/2 - 20, 110);
			pObject.m_pTxtZoneName.setFont(2);
			pObject.m_pTxtZoneName.setRotation(90);
            pObject.m_pTxtZoneName.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
			pObject.m_pTxtZoneName.setAlignment(Font.Alignment.ALIGN_LEFT);			
			pObject.AddSubview(pObject.m_pTxtZoneName, true);

			pObject.m_pTxtCreator = itrUIObjectText.createInstance(25, pObject);
			pObject.m_pTxtCreator.setFrame(250, 20);
			pObject.m_pTxtCreator.setCenter(pObject.getDimensions().Y/2, 110);
			pObject.m_pTxtCreator.setFont(2);
			pObject.m_pTxtCreator.setRotation(90);
            pObject.m_pTxtCreator.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
			pObject.m_pTxtCreator.setAlignment(Font.Alignment.ALIGN_LEFT);			
			pObject.AddSubview(pObject.m_pTxtCreator, true);

			// Five stars, 25 units apart along the vertical axis starting at 120, so the fifth
			// star (i = 4) sits at 220. They start with the empty-star sprite.
			pObject.m_pImgStarList = new List<itrUIObjectImage>();
			set = SpriteConstants.SP_SETID(5632);
			itrUIObjectImage pTemp = null;
			for(int i = 0; i < 5; i++)
			{				
				pTemp = itrUIObjectImage.createInstance(new Vector2(20, 20), new Vector2(pObject.getDimensions().Y - 25, 120 + i*25), pParent);
				pTemp.setRotation(-90);
				pTemp.setImage(EngineManager.Instance.getImage(set), set, syveTiaManager.getInstance().DownloadListView.m_iEmptyStarSpriteId);
				pObject.m_pImgStarList.Add(pTemp);
				pObject.AddSubview(pTemp, true);
			}

			// Shares its center with the quick buttons, so the spinner takes their place while a
			// download runs.
			pObject.m_pActivity = itrUIObjectActivityIndicator.createInstance(new Vector2(40,40), new Vector2(pObject.getDimensions().Y/2, pObject.getDimensions().X - 60), pObject);
			pObject.m_pActivity.setImage(EngineManager.Instance.getImage(SpriteConstants.SP_SETID(5120)),
				AnimationConstants.ANI_SETID(AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY), AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY), true);
			pObject.AddSubview(pObject.m_pActivity, true);


			return pObject;
		}

        /// <summary>
        /// The sender must be a quick button whose parent is a table cell. quickZonePressed has to
        /// come first so that the cell's zone is chosen before playPressed acts on it.
        /// </summary>
        public static void playPressed(object sender)
        {
            itrUIObjectButton pButton = (itrUIObjectButton)sender;
            itrUIObjectTableViewCell pParent = (itrUIObjectTableViewCell)pButton.getParent();
            syveTiaManager.getInstance().DownloadListView.quickZonePressed(pParent.m_iTag);
            syveTiaManager.getInstance().DownloadListView.playPressed();
        }
        /// <summary>
        /// Same flow as playPressed: the zone is selected by the cell's tag, then the download is
        /// requested.
        /// </summary>
        public static void downloadPressed(object sender)
        {
            itrUIObjectButton pButton = (itrUIObjectButton)sender;
            itrUIObjectTableViewCell pParent = (itrUIObjectTableViewCell)pButton.getParent();
            syveTiaManager.getInstance().DownloadListView.quickZonePressed(pParent.m_iTag);
            syveTiaManager.getInstance().DownloadListView.downloadPressed();
        }
		
       public override void Render()
		{
			base.Render();
		}

		/// <summary>
		/// Only stores the type. The change takes effect at the next updateScreen.
		/// </summary>
		public void setCellType(eZoneCellType eType)
		{
			m_iCellType = eType;
		}

		/// <summary>
		/// Stores the flag and redraws at once, so each call runs a full updateScreen.
		/// </summary>
		public override void setShouldHighlight(bool bHighlight)
		{
			m_bHighlight = bHighlight;
			updateScreen();
		}

        public bool getShouldHighlight()
		{
			return m_bHighlight;
		}

		/// <summary>
		/// Stops the spinner and redraws, so the browse branch can show the quick play or download
		/// button again.
		/// </summary>
		public void downloadComplete()
		{
			m_pActivity.stopAnimating();
			m_bDownloading = false;
			this.updateScreen();
		}

		/// <summary>
		/// Starts the spinner and redraws, so the browse branch hides both quick buttons.
		/// </summary>
		public void downloadStarted()
		{
			m_pActivity.startAnimating();
			m_bDownloading = true;
			this.updateScreen();
		}

        /// <summary>
        /// Redraws the cell for its current type and flags. Star and category sprites come from the
        /// sprite set computed here. The two text lines are refreshed after every branch.
        /// </summary>
        public void updateScreen()
		{
			byte set = SpriteConstants.SP_SETID(5632);

			switch(m_iCellType)
			{
			case (eZoneCellType.ZONE_CELLTYPE_OFFICIAL):
                // In official mode, the row whose tag equals the unlock count is the "more zones
                // to unlock" placeholder while fewer than 15 zones are unlocked. With 3 zones
                // unlocked, rows 0–2 are zones and row 3 is the placeholder, which never
                // highlights.
                if ((m_iTag == syveTiaManager.getInstance().GetCommon().m_pSaveGame.getZoneUnlockCount()) && syveTiaManager.getInstance().GetCommon().m_pSaveGame.getZoneUnlockCount() < 15)
				{
					this.m_pImgHighlight.setHidden(true);
				}
				else
				{
                    // The save game counts zones from 1, hence m_iTag + 1.
                    int iCompleteCount = syveTiaManager.getInstance().GetCommon().m_pSaveGame.getZoneLevelsCompleted(m_iTag + 1);
					if (m_iLevelCompleteCount != iCompleteCount)
					{
						this.m_iLevelCompleteCount = iCompleteCount;
					}
					
					this.m_pImgHighlight.setHidden(!m_bHighlight);					
				}	
				// Official rows show no quick buttons, status icon or stars. The custom and
				// download-play branches below do the same.
				m_pBtnQuickDownload.setHidden(true);
				m_pBtnQuickPlay.setHidden(true);
				m_pImgStatus.setHidden(true);
				for (int i = 0; i < 5; i++)
				{
                    m_pImgStarList[i].setHidden(true);				
				}						
				break;

			case(eZoneCellType.ZONE_CELLTYPE_CUSTOM):
                m_pImgHighlight.setHidden(!m_bHighlight);
				m_pBtnQuickDownload.setHidden(true);
				m_pBtnQuickPlay.setHidden(true);
				m_pImgStatus.setHidden(true);
				for (int i = 0; i < 5; i++)
				{
					m_pImgStarList[i].setHidden(true);				
				}						
				break;

			case(eZoneCellType.ZONE_CELLTYPE_DOWNLOAD_PLAY):
                m_pImgHighlight.setHidden(!m_bHighlight);
				m_pBtnQuickDownload.setHidden(true);
				m_pBtnQuickPlay.setHidden(true);
				m_pImgStatus.setHidden(true);
				for (int i = 0; i < 5; i++)
				{
					m_pImgStarList[i].setHidden(true);				
				}						
				break;

			// The browse branch. While more zones can be fetched, a tag at or past the zone count
			// marks the extra "load more" row.
			case(eZoneCellType.ZONE_CELLTYPE_DOWNLOAD_BROWSE):
				//if any more zones are available then add one more null zone at the end
				//specifically for getting the next n zones
                if (syveTiaManager.getInstance().DownloadListView.moreZonesAvailable() && m_iTag >= syveTiaManager.getInstance().DownloadListView.getZoneCount())
				{
					this.m_pImgStatus.setHidden(true);
					for (int i = 0; i < 5; i++)
					{
						this.m_pImgStarList[i].setHidden(true);				
					}						
				}
				else
				{
					ZoneInfo pZone = syveTiaManager.getInstance().DownloadListView.getZoneInfo(m_iTag);
					// Difficulty 0 and 1 share the misc icon, 2 uses the design icon and 3 uses
					// the challenge icon. Any other value leaves the status image as it was.
					int category = (int)pZone.m_iDifficulty;
					switch(category)
					{
						case(0):
						case(1):
							m_pImgStatus.setImage(EngineManager.Instance.getImage(set), set, syveTiaManager.getInstance().DownloadListView.m_iMiscCatSpriteId);
							break;
						case(2):
							m_pImgStatus.setImage(EngineManager.Instance.getImage(set), set, syveTiaManager.getInstance().DownloadListView.m_iDesignCatSpriteId);
							break;
						case(3):
							m_pImgStatus.setImage(EngineManager.Instance.getImage(set), set, syveTiaManager.getInstance().DownloadListView.m_iChallengeCatSpriteId);
							break;
					}
					this.m_pImgStatus.setHidden(false);
				}

                this.m_pImgHighlight.setHidden(!m_bHighlight);

				//don't show download/play button or rating for next zones option
                if (!syveTiaManager.getInstance().DownloadListView.moreZonesAvailable() || m_iTag < syveTiaManager.getInstance().DownloadListView.getZoneCount())
				{
                    // getZoneIndex returns -1 when no downloaded zone matches this creator and
                    // name. Any other result means the zone is already stored locally.
                    bool bLocallyAvailable = (-1 != syveTiaManager.getInstance().ZoneManager.getZoneIndex(this.m_sCreatorName, this.m_sZoneName, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED));
					// A running download hides both quick buttons. Otherwise play is offered for a
					// local zone and download for a remote one, each button enabled only while
					// visible.
					if (m_bDownloading)
					{
						m_pActivity.startAnimating();
						m_pBtnQuickDownload.setHidden(true);
						m_pBtnQuickPlay.setHidden(true);
					}
					else
					{
						m_pActivity.stopAnimating();
						if (bLocallyAvailable)
						{
							m_pBtnQuickDownload.setHidden(true);
							m_pBtnQuickDownload.setEnable(false);
							m_pBtnQuickPlay.setHidden(false);
							m_pBtnQuickPlay.setEnable(true);
						}
						else
						{
							m_pBtnQuickDownload.setHidden(false);
							m_pBtnQuickDownload.setEnable(true);
							m_pBtnQuickPlay.setHidden(true);
							m_pBtnQuickPlay.setEnable(false);
						}
					}

					// A missing zone entry leaves the rating at 0, so all five stars show empty.
					ZoneInfo zone = syveTiaManager.getInstance().DownloadListView.getZoneInfo(m_iTag);
                    float fRating = 0;
					if (zone != null)
					{
						fRating = zone.m_fRating;
					}

					// Stars below the integer part are full. The next star is half when the rating
					// has a fraction. For a rating of 3.5, stars 0–2 are full, star 3 is half and
					// star 4 is empty. A rating below 1, such as 0.5, shows no half star because
					// iStarCount is 0. Ratings of 5 or more show five full stars.
					int iStarCount = (int)fRating;
					for (int i = 0; i < 5; i++)
					{											
						m_pImgStarList[i].setHidden(false);
						if (i < iStarCount && iStarCount != 0)
						{											
							m_pImgStarList[i].setImage(EngineManager.Instance.getImage(set), set, syveTiaManager.getInstance().DownloadListView.m_iFullStarSpriteId);
						}
                        else if (i < fRating && iStarCount != 0)
						{											
							m_pImgStarList[i].setImage(EngineManager.Instance.getImage(set), set, syveTiaManager.getInstance().DownloadListView.m_iHalfStarSpriteId);
						}
						else
						{
							m_pImgStarList[i].setImage(EngineManager.Instance.getImage(set), set, syveTiaManager.getInstance().DownloadListView.m_iEmptyStarSpriteId);
						}			
                    }
				}
                else
                {
                    // The "load more" row shows no quick buttons.
                    m_pBtnQuickDownload.setHidden(true);
                    m_pBtnQuickPlay.setHidden(true);
                }
				break;
			}
			
            m_pTxtCreator.setText(m_sCreatorName);
            m_pTxtZoneName.setText(m_sZoneName);

			m_bDownloading = false;
			m_bHighlight = false;
		}
	}

	/// <summary>
	/// The zone list itself. It serves as its own itrUIObjectTableViewDelegate, and
	/// m_iTableViewType decides how every delegate method answers.
	/// </summary>
	public class dcZoneTableView :
		itrUIObjectTableView,
		itrUIObjectTableViewDelegate
	{
		/// <summary>
		/// Dereferenced without a null check in didSelectRowAtIndexPath, so it must be assigned
		/// before any row is selected.
		/// </summary>
		public dcZoneTableViewDelegate m_pZoneDelegate;
		public dcZoneTableViewDelegate ZoneDelegate
		{
			get { return m_pZoneDelegate; }
		}
		/// <summary>
		/// Defaults to 100. The section headers are built at half this height.
		/// </summary>
		private float m_fCellHeight;
        private eZoneTableViewType m_iTableViewType;
		private dcZoneTableViewHeader m_pCustomSectionHeader;
        private dcZoneTableViewHeader m_pDownloadSectionHeader;
		
		protected dcZoneTableView(itrHudView pParent, Vector2 dimensions, Vector2 center) : base(pParent, dimensions, center)
		{ }
		public static dcZoneTableView createInstance(itrHudView pParent, Vector2 dimensions, Vector2 center)
		{
			dcZoneTableView pObject = new dcZoneTableView(pParent, dimensions, center);
			if (pObject == null)
			{
				return null;
			}

			// Makes the base table route its row, height, header and selection queries to the
			// delegate methods of this class.
			pObject.m_pDelegate = pObject;

			pObject.m_fCellHeight = 100;
            pObject.m_iTableViewType = eZoneTableViewType.ZONE_TABLEVIEW_TYPE_OFFICIAL;

			// The custom header gets its title here. The download header is created with no title
			// set in this class.
			pObject.m_pCustomSectionHeader = dcZoneTableViewHeader.createInstance(pObject, new Vector2(dimensions.X, pObject.m_fCellHeight/2));
            pObject.m_pCustomSectionHeader.TitleText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_CUSTOM));

            pObject.m_pDownloadSectionHeader = dcZoneTableViewHeader.createInstance(pObject, new Vector2(dimensions.X, pObject.m_fCellHeight / 2));

			// setup runs only after the delegate, mode and headers are in place.
			pObject.setup();
			return pObject;
		}

        public override void Render()
		{
			base.Render();
		}

        /// <summary>
        /// Scrolls to and selects the current zone's row. Official zones and custom section 0 are
        /// 1-based, so zone 4 maps to row 3. The downloaded section uses the current zone value
        /// directly as a row. An index outside the section's rows is ignored.
        /// </summary>
        public void scrollToSelectedZone()
        {
            int iCurrentZone = syveTiaManager.getInstance().GetCommon().getCurrentZone();
            switch (m_iTableViewType)
            {
                case eZoneTableViewType.ZONE_TABLEVIEW_TYPE_OFFICIAL:
                    if ((iCurrentZone - 1) >= 0 && (iCurrentZone - 1) < this.numberOfRowsInSection(0))
                    {
                        selectRowAtIndexPath((iCurrentZone - 1), 0, false, itrUIObjectTableView.eScrollPosition.TABLE_VIEW_SCROLL_POSITION_TOP);
                    }
                    break;
                case eZoneTableViewType.ZONE_TABLEVIEW_TYPE_CUSTOM:
                    int iCustomSection = 0;
                    // The section follows CustomLevelType: downloaded levels are in section 1,
                    // everything else in section 0.
                    if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
                    {
                        iCustomSection = 1;
                    }

                    switch (iCustomSection)
                    {
                        case 0:
                            if (syveTiaManager.getInstance().ZoneManager.getNumZones() > 0 && (iCurrentZone - 1) >= 0 && (iCurrentZone - 1) < this.numberOfRowsInSection(iCustomSection))
                            {
                                selectRowAtIndexPath((iCurrentZone - 1), iCustomSection, false, itrUIObjectTableView.eScrollPosition.TABLE_VIEW_SCROLL_POSITION_TOP);
                            }
                            break;
                        case 1:
                            if (syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED) > 0 && iCurrentZone >= 0 && iCurrentZone < this.numberOfRowsInSection(iCustomSection))
                            {
                                selectRowAtIndexPath(iCurrentZone, iCustomSection, false, itrUIObjectTableView.eScrollPosition.TABLE_VIEW_SCROLL_POSITION_TOP);
                            }
                            break;
                    }
                    break;
            }
        }
		
		public void setCellHeight(float fCellHeight)
		{
			m_fCellHeight = fCellHeight;
		}

		public float getCellHeight()
		{
			return m_fCellHeight;
		}

		/// <summary>
		/// Reloads before scrolling so that the row-count checks in scrollToSelectedZone use the
		/// new mode's counts.
		/// </summary>
		public void setTableViewType(eZoneTableViewType eType)
		{
			m_iTableViewType = eType;
			this.reloadData();
            this.scrollToSelectedZone();
		}

        /// <summary>
        /// Only the browse list shows download state. Other modes ignore it, and so does an index
        /// of -1, a zone no longer listed.
        /// </summary>
        public void downloadComplete(int iIndex)
		{
			if (m_iTableViewType != eZoneTableViewType.ZONE_TABLEVIEW_TYPE_BROWSE || iIndex < 0)
			{
				return;
			}

			// The cell at this row may have been reused for a different zone, so its name and
			// creator must match the list entry before its spinner is stopped.
			itrUIObjectTableViewCell pCell = this.cellForRowAtIndexPath(iIndex, 0);			

			ZoneInfo pInfo = syveTiaManager.getInstance().DownloadListView.getZoneInfo(iIndex);

			dcZoneTableViewCell pZoneCell = (dcZoneTableViewCell)pCell;

            if (pZoneCell != null && pInfo != null && pInfo.m_sName == pZoneCell.m_sZoneName && pInfo.m_sCreator == pZoneCell.m_sCreatorName)
			{
				pZoneCell.downloadComplete();
			}
		}

		/// <summary>
		/// Only browse mode shows downloads. The row's cell is fetched through
		/// cellForRowAtIndexPath in section 0.
		/// </summary>
		public void downloadStarted(int iIndex)
		{
			if (m_iTableViewType != eZoneTableViewType.ZONE_TABLEVIEW_TYPE_BROWSE)
			{
				return;
			}

			itrUIObjectTableViewCell pCell = this.cellForRowAtIndexPath(iIndex, 0);
			dcZoneTableViewCell pZoneCell = (dcZoneTableViewCell)pCell;
            if (pZoneCell != null)
			{				
				pZoneCell.downloadStarted();
            }
		}
		
		#region TABLE VIEW DELEGATE FUNCTIONS

		/// <summary>
		/// Reuses a cell registered under the hash of "ZoneCell", or creates one. The previous
		/// name, creator and highlight are captured so the cell is redrawn again only when one of
		/// them changed.
		/// </summary>
		public itrUIObjectTableViewCell cellForRowAtIndexPath(int iRow, int iSection)
		{
			itrUIObjectTableViewCell pCell = null;
            
			UInt32 cellId = ELVEVIO.elvevioHash.hashValue("ZoneCell");
			pCell = dequeueReusableCellWithIdentifier(cellId, iRow, iSection);

			if (pCell == null)
			{
				pCell = dcZoneTableViewCell.createInstance(this, cellId);
			}
			
			dcZoneTableViewCell pZoneCell = (dcZoneTableViewCell)pCell;
            string sPreviousName = pZoneCell.m_sZoneName;
            string sPreviousCreator = pZoneCell.m_sCreatorName;
			bool bPreviousHighlight = pZoneCell.getShouldHighlight();

			switch(this.m_iTableViewType)
			{
				case(eZoneTableViewType.ZONE_TABLEVIEW_TYPE_OFFICIAL):
                    // Rows below the unlock count are real zones. Row iRow is zone iRow + 1, and
                    // its name comes from the zone text table for 1 to 15.
                    if (iRow < syveTiaManager.getInstance().GetCommon().m_pSaveGame.getZoneUnlockCount())
					{
						switch(iRow+1)
						{
							case 1: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_1_NAME); break;
							case 2: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_2_NAME); break;
							case 3: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_3_NAME); break;
							case 4: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_4_NAME); break;
							case 5: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_5_NAME); break;
							case 6: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_6_NAME); break;
							case 7: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_7_NAME); break;
							case 8: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_8_NAME); break;
							case 9: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_9_NAME); break;
							case 10: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_10_NAME); break;
							case 11: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_11_NAME); break;
							case 12: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_12_NAME); break;
							case 13: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_13_NAME); break;
							case 14: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_14_NAME); break;
							case 15: pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_15_NAME); break;
						}

						pZoneCell.m_sCreatorName = "Blue Kite Games";
					    pZoneCell.m_iTag = iRow;
					    pZoneCell.setCellType(eZoneCellType.ZONE_CELLTYPE_OFFICIAL);
					    // Highlights the row whose zone number equals the current zone.
					    if (iRow + 1 == syveTiaManager.getInstance().GetCommon().getCurrentZone())
					    {
							pZoneCell.setShouldHighlight(true);
						}
					    else
					    {
					        pZoneCell.setShouldHighlight(false);
					    }
					}
                    else
                    {
                        // The placeholder row names how many zones remain locked. With 6 unlocked
                        // it reads 9 followed by the "more zones to unlock" text. Its tag equals
                        // the unlock count, which updateScreen and didSelectRowAtIndexPath treat
                        // as the placeholder.
                        pZoneCell.m_sZoneName = (15 - syveTiaManager.getInstance().GetCommon().m_pSaveGame.getZoneUnlockCount()) + " " + EngineManager.Instance.GetString(TextConstants.TEXT_MORE_ZONES_TO_UNLOCK);
                        pZoneCell.m_sCreatorName = "";
                        pZoneCell.m_iTag = iRow;
                        pZoneCell.setCellType(eZoneCellType.ZONE_CELLTYPE_OFFICIAL);
                        pZoneCell.setShouldHighlight(false);
                    }
					pZoneCell.updateScreen();					
					break;

				case(eZoneTableViewType.ZONE_TABLEVIEW_TYPE_CUSTOM):
                    switch(iSection)
                    {
                        case(0):
							// With no custom zones, section 0 gets one "no custom zones" row with
							// tag 0. It is highlighted while the custom level type is active.
							if (iRow == 0 && syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM) == 0)
							{
								pZoneCell.m_sZoneName = EngineManager.Instance.GetString(TextConstants.TEXT_NO_CUSTOM_ZONES);
								pZoneCell.m_sCreatorName = "";
								pZoneCell.m_iTag = iRow;
								pZoneCell.setCellType(eZoneCellType.ZONE_CELLTYPE_CUSTOM);
								if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
								{
									pZoneCell.setShouldHighlight(true);
								}
								else
								{
									pZoneCell.setShouldHighlight(false);
								}
								pZoneCell.updateScreen();
							}
							else
							{
								// The tag is row + 1, so it matches the 1-based current zone used
								// for the highlight check. The creator line shows the created-date
								// text.
								dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(iRow);
								pZoneCell.m_sZoneName = pZone.getDisplayName();
								pZoneCell.m_sCreatorName = EngineManager.Instance.GetString(TextConstants.TEXT_CREATED_DATE);
								pZoneCell.m_iTag = iRow+1;
								pZoneCell.setCellType(eZoneCellType.ZONE_CELLTYPE_CUSTOM);
								if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM && (iRow + 1) == syveTiaManager.getInstance().GetCommon().getCurrentZone())
								{
									pZoneCell.setShouldHighlight(true);
								}
								else
								{
									pZoneCell.setShouldHighlight(false);
								}
								pZoneCell.updateScreen();
							}
							break;
                    }
					break;

				// Browse rows get no names, tag or type assigned here.
				case(eZoneTableViewType.ZONE_TABLEVIEW_TYPE_BROWSE):
					break;
			}

			if (pCell != null)
			{
                // A freshly created cell has null previous names, so only the highlight comparison
                // can trigger this redraw for it.
                if ((sPreviousName != null && pZoneCell.m_sZoneName != sPreviousName) ||
                    (sPreviousCreator != null && pZoneCell.m_sCreatorName != sPreviousCreator) ||
                    bPreviousHighlight != pZoneCell.getShouldHighlight())
				{
					pZoneCell.updateScreen();
				}
			}
			return pCell;
		}

		/// <summary>
		/// Every row has the same height, whatever its section.
		/// </summary>
		public float heightForRowAtIndexPath(int iRow, int iSection)
		{
			return m_fCellHeight;
		}
		
		/// <summary>
		/// Headers exist only in custom mode: section 0 uses the custom header and section 1 the
		/// download header.
		/// </summary>
		public itrBaseUIObject viewForHeaderInSection(int iSection)
		{
			switch(m_iTableViewType)
			{
                case eZoneTableViewType.ZONE_TABLEVIEW_TYPE_OFFICIAL:case eZoneTableViewType.ZONE_TABLEVIEW_TYPE_BROWSE:
					return null;
					
				case(eZoneTableViewType.ZONE_TABLEVIEW_TYPE_CUSTOM):
					if (iSection == 0)
					{
						return m_pCustomSectionHeader;
					}
					else if (iSection == 1)
					{
						return m_pDownloadSectionHeader;
					}
					return null;
				default:
					return null;
			}
		}

		/// <summary>
		/// Handles a tap. It reports the zone to the delegate, clears the highlight on the
		/// previously displayed zone's row, then highlights the tapped row, in that order.
		/// </summary>
		public void didSelectRowAtIndexPath(int iRow, int iSection)
		{
            int iSelectedSection = 0;

			switch(m_iTableViewType)
			{
				case(eZoneTableViewType.ZONE_TABLEVIEW_TYPE_OFFICIAL):
                    int iCurrentDisplayed = syveTiaManager.getInstance().ProjectSelect.getZoneDisplayed();
                    // Tapping the locked placeholder row does nothing.
                    if (iRow == syveTiaManager.getInstance().GetCommon().m_pSaveGame.getZoneUnlockCount() && syveTiaManager.getInstance().GetCommon().m_pSaveGame.getZoneUnlockCount() < 15)
					{
						return;
					}
					// Passes the 1-based zone number, with section -1 for official zones.
					m_pZoneDelegate.zonePressed(iRow+1, -1);

                    dcZoneTableViewCell pCell = null;

                    // getZoneDisplayed is 1-based here, so displayed zone 5 clears row 4. A value
                    // of 0 means no row to clear.
                    if ((iCurrentDisplayed - 1) != -1)
                    {
                        pCell = (dcZoneTableViewCell)cellForRowAtIndexPath((iCurrentDisplayed - 1), 0);
                    }
                    if (pCell != null)
                    {
                        pCell.setShouldHighlight(false);
                    }

                    pCell = (dcZoneTableViewCell)cellForRowAtIndexPath(iRow, iSection);
					pCell.setShouldHighlight(true);
					
					break;
                case (eZoneTableViewType.ZONE_TABLEVIEW_TYPE_CUSTOM):
                    // The displayed zone becomes a row index, and CustomLevelType minus 1 gives
                    // the section the old highlight lives in.
                    int iCurrentlySelected = syveTiaManager.getInstance().ProjectSelect.getZoneDisplayed() - 1;
                    iSelectedSection = (int)syveTiaManager.getInstance().GetCommon().CustomLevelType - 1;

                    switch (iSection)
                    {
                        case 0:
                            // Section 0 reports a 1-based zone (row + 1). Section 1 below reports
                            // the row itself.
                            m_pZoneDelegate.zonePressed((iRow + 1), iSection);

                            dcZoneTableViewCell pOldCell = null;
                            if (iCurrentlySelected != -1)
                            {
                                pOldCell = (dcZoneTableViewCell)cellForRowAtIndexPath(iCurrentlySelected, iSelectedSection);
                            }
                            if (pOldCell != null)
                            {
                                pOldCell.setShouldHighlight(false);
                            }

                            pOldCell = (dcZoneTableViewCell)cellForRowAtIndexPath(iRow, iSection);

                            pOldCell.setShouldHighlight(true);
                            break;
                        case 1:
                            m_pZoneDelegate.zonePressed(iRow, iSection);

                            dcZoneTableViewCell pNewCell = null;
                            if (iCurrentlySelected != -1)
                            {
                                pNewCell = (dcZoneTableViewCell)cellForRowAtIndexPath(iCurrentlySelected, iSelectedSection);
                            }
                            if (pNewCell != null)
                            {
                                pNewCell.setShouldHighlight(false);
                            }

                            pNewCell = (dcZoneTableViewCell)cellForRowAtIndexPath(iRow, iSection);

                            pNewCell.setShouldHighlight(true);
                            break;
                    }                    
                    break;
				case(eZoneTableViewType.ZONE_TABLEVIEW_TYPE_BROWSE):
					// The browse list's displayed index is already a row, and -1 means nothing is
					// displayed. The old row is looked up in section 0, since iSelectedSection
					// stays 0 in this mode.
					int iCurrentlyDisplayed = syveTiaManager.getInstance().DownloadListView.getZoneDisplayed();
					
					m_pZoneDelegate.zonePressed(iRow, 0);

					dcZoneTableViewCell pZoneCell = null;
					if (iCurrentlyDisplayed != -1)
					{
						pZoneCell = (dcZoneTableViewCell)cellForRowAtIndexPath(iCurrentlyDisplayed, iSelectedSection);
					}
					if (pZoneCell != null)
					{
						pZoneCell.setShouldHighlight(false);
					}

                    // The tapped row is highlighted only once the zone list has been loaded.
                    if (syveTiaManager.getInstance().DownloadListView.ZoneInfoArray != null)
                    {
                        pZoneCell = (dcZoneTableViewCell)cellForRowAtIndexPath(iRow, iSection);

                        pZoneCell.setShouldHighlight(true);
                    }
					break;
			}			
		}

		/// <summary>
		/// Official mode returns the unlock count plus one placeholder row, capped at 15 once all
		/// zones are unlocked: 14 unlocked gives 15 rows, and 15 unlocked also gives 15. Custom
		/// section 0 returns the zone count, or 1 for the empty-list row. Any other case returns 0.
		/// </summary>
		public int numberOfRowsInSection(int iSection)
		{
			switch(m_iTableViewType)
			{
				case(eZoneTableViewType.ZONE_TABLEVIEW_TYPE_OFFICIAL):
                    if (syveTiaManager.getInstance().GetCommon().m_pSaveGame.getZoneUnlockCount() == 15)
                    {
                        return 15;
                    }
                    return syveTiaManager.getInstance().GetCommon().m_pSaveGame.getZoneUnlockCount() + 1;

                case (eZoneTableViewType.ZONE_TABLEVIEW_TYPE_CUSTOM):
                    switch (iSection)
                    {
                        case 0:
							{
								int iZoneCount = syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
								if (iZoneCount == 0)
								{
									return 1;
								}
								return iZoneCount;
							}
                    }
                    break;

				// Browse mode adds the "load more" row only while more zones are available and
				// fewer than 100 are listed.
				case(eZoneTableViewType.ZONE_TABLEVIEW_TYPE_BROWSE):
					//if more zones are possible in the xml get one extra null zone for getting the next n zones.
					if (syveTiaManager.getInstance().DownloadListView.moreZonesAvailable() && syveTiaManager.getInstance().DownloadListView.getZoneCount() < 100)
					{
						return syveTiaManager.getInstance().DownloadListView.getZoneCount()+1;
					}
					return syveTiaManager.getInstance().DownloadListView.getZoneCount();
			}
			return 0;
		}

		/// <summary>
		/// Every mode reports a single section.
		/// </summary>
		public int numberOfSectionsInTableView()
		{
			switch(m_iTableViewType)
			{
                case (eZoneTableViewType.ZONE_TABLEVIEW_TYPE_OFFICIAL): case (eZoneTableViewType.ZONE_TABLEVIEW_TYPE_BROWSE):
						return 1;
					
				case(eZoneTableViewType.ZONE_TABLEVIEW_TYPE_CUSTOM):					
                    return 1;

				default:
					return 1;
			}
		}

		#endregion
	}
}
