/*
 * Drives the project (level) select screen: one zone's ten level slots, a preview image, the best
 * score and buttons to play, edit, delete, browse zones or report a zone. It serves three lists:
 * the official zones, the custom list (which switches between the player's own zones and
 * downloaded zones), and the online download list fed by DownloadListView. Most static button
 * callbacks find the view through the sender's parent, change its fields, then call updateScreen
 * for a full redraw or onProjectChanged for a lighter one. createInstance must run before
 * LoadData, which resolves the widgets and fills the slot lists; updateScreen, onProjectChanged
 * and Update all need LoadData to have run, and ClearObjects undoes it. The displayed zone and
 * level are copied into the shared dcCommon object so they outlive the view, and a login,
 * name-check and upload sequence advances through requestComplete callbacks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using System.Text;

namespace Implode
{
	/// Project select
    public class dcSelectProjectView : itrBaseView, dsrProtocol, dcGenericPopupDelegate
	{
		/// <summary>
		/// Normal mode shows play and editor buttons; edit mode shows per-slot delete buttons.
		/// editPressed toggles it, and Update reads it to decide which way the fade runs.
		/// </summary>
		private enum eSelectState
		{
			SELECT_STATE_NORMAL = 0,
			SELECT_STATE_EDIT
		};
		
		/// <summary>
		/// Steps of the login, account-registration, zone-name check and upload sequence. It is set
		/// by login, checkZoneUploadName and the popup callbacks, and requestComplete reads it to
		/// decide what a successful reply means.
		/// </summary>
		private enum eUploadState
		{
			UPLOAD_STATE_NONE = 0,
			UPLOAD_STATE_CONFIRM,
			UPLOAD_STATE_LOGIN,
			UPLOAD_STATE_CREATE_ACCT,
			UPLOAD_STATE_LOGIN_AFTER_REGISTER,
			UPLOAD_STATE_CHECKNAME,
			UPLOAD_STATE_RENAMEZONE,
			UPLOAD_STATE_SENDING
		};
		
		/// <summary>
		/// Its meaning depends on the list. Official zones use the zone number. Own custom zones
		/// are 1-based and looked up with minus one. Downloaded zones are 0-based. In the download
		/// list it is a position in DownloadListView.ZoneInfoArray unless m_bReturnedFromGame is
		/// set. -1 marks "no zone" in the custom list.
		/// </summary>
		private int m_iZoneDisplayed = 1;
		/// <summary>
		/// 1-based slot number from 1 to 10. It is compared with project button Tags, which
		/// LoadData sets to 1..10, and it is reduced by one wherever a 0-based level index is
		/// needed.
		/// </summary>
		private int m_iLevelDisplayed = 1;
		private int m_iZoneUnlockPopup = -1;
		
		/// <summary>
		/// Stops LoadData from running twice. ClearObjects resets it so the widgets can be looked
		/// up again after they are dropped.
		/// </summary>
		private bool m_bLoaded = false;
		
		/// <summary>
		/// Set to true only when the server accepts the zone name in requestComplete;
		/// checkZoneUploadName resets it.
		/// </summary>
		private bool m_bUploadZoneNameValid = false;
		
		/// <summary>
		/// Which of the three lists is shown. It is set only by the switchTo...List methods and
		/// chooses the branch in updateScreen, onProjectChanged and loadSelectedLevel.
		/// </summary>
		private dcCommon.eLevelType m_iCurrentLevelList;
		/// <summary>
		/// When true, m_iZoneDisplayed in the download list is already a ZoneManager
		/// downloaded-zone index, so the ZoneInfoArray lookup is skipped. releaseImages clears it.
		/// </summary>
		private bool m_bReturnedFromGame = false;
		private eSelectState m_eCurrentState;
		/// <summary>
		/// Fade progress, from 0 in normal mode to 1 in edit mode. Delete buttons use this alpha,
		/// while grade images, Play and Editor use 1 minus it, so the two groups cross-fade.
		/// </summary>
		private float m_fFadeAlpha = 0.0f;
		/// <summary>
		/// True while Update is still stepping m_fFadeAlpha. updateScreen keeps some buttons
		/// visible while it is set so the fade can be seen.
		/// </summary>
		private bool m_bFadeDeleteBtns = false;
		/// <summary>
		/// 0-based level index taken from a delete button's Tag in deleteProjectPressed and used
		/// later by deleteProject.
		/// </summary>
		private int m_iDeleteId;
		private dcCommon.eLevelType m_iDeleteType;
		/// <summary>
		/// Current step of the upload sequence; initImages and every failure path reset it to NONE.
		/// </summary>
		private eUploadState m_eUploadState;
		private string m_sZoneUploadName;
		private string m_sZoneUploadUsername;
		/// <summary>
		/// Each request object is dropped in requestComplete; additionalInfo decides which of these
		/// two fields is cleared.
		/// </summary>
		private LevelShare m_pLevelShare = null;
		private LevelShare m_pLevelUpload = null;
		/// <summary>
		/// Authentication request object. It is replaced whenever login, account creation or a
		/// login after registration starts.
		/// </summary>
		private Authentication m_pAuthentication = null;
		/// <summary>
		/// Button positions taken from the layout in LoadData, so updateScreen can move Play and
		/// Report Concern around and later put them back.
		/// </summary>
		private Vector2 m_vPlayPosition;
		private Vector2 m_vFindPosition;
		private Vector2 m_vDeletePosition;
		private Vector2 m_vReportConcernPosition; 
		private Vector2 m_vRecordsPosition;
		/// <summary>
		/// Display name and creator of the shown zone, saved by updateScreen and passed to the
		/// report view by reportConcernPressed.
		/// </summary>
		private string m_sZoneName;
		private string m_sCreatorName;
		
		/// <summary>
		/// initImages resets it and loginSuccessful sets it. login only starts an authentication
		/// request while it is false.
		/// </summary>
		private bool m_bLoggedIn;
		
		private itrUIObjectButton m_pBtnPlay;
		private itrUIObjectButton m_pBtnDownload;
		private itrUIObjectButton m_pBtnFind;
		private itrUIObjectButton m_pBtnBack;
		private itrUIObjectButton m_pBtnRecords;
		private itrUIObjectButton m_pBtnDelete;
		private itrUIObjectButton m_pBtnReportConcern;
		private itrUIObjectButton m_pBtnEditor;
		private itrUIObjectButton m_pBtnUpload;
		private itrUIObjectButton m_pBtnEdit;
		private itrUIObjectButton m_pBtnCreate;
		private itrUIObjectButton m_pBtnNextZone;
		private itrUIObjectButton m_pBtnPrevZone;
		
		private itrUIObjectText m_pTxtTitle;
		private itrUIObjectText m_pTxtZoneName;
		private itrUIObjectText m_pTxtCreatorName;
		private itrUIObjectText m_pTxtZonePayout;	
		private itrUIObjectText m_pTxtNoDownloads;
		private itrUIObjectText m_pTxtBestDemolition;
		private itrUIObjectImage m_pImgLevelPreview;
		private itrUIObjectImage m_pImgPreviewBorder;
		private itrUIObjectImage m_pImgCustomHelp;
		private itrUIObjectActivityIndicator m_pImageActivity;
		private itrUIObjectActivityIndicator m_pDownloadActivity;
		
		/// <summary>
		/// Popup used to name a new zone. It is created in createInstance and loaded, cleared and
		/// released along with this view.
		/// </summary>
		private dcZoneNamePopup m_pZoneNamePopup;
		
		/// <summary>
		/// 0xFF until LoadData reads the real ids from the sprites that the layout file gives to
		/// the first slot buttons and grade images. Those sprites act as samples for the select,
		/// complete, incomplete and grade images.
		/// </summary>
		private byte m_iSelectedSpriteId = 0xFF;
		private byte m_iCompleteSpriteId = 0xFF;
		private byte m_iIncompleteSpriteId = 0xFF;
		private byte m_iSGradeSpriteId = 0xFF;
		private byte m_iScoreAPlusSpriteId = 0xFF;
		private byte m_iScoreASpriteId = 0xFF;
		private byte m_iScoreBSpriteId = 0xFF;
		private byte m_iScoreCSpriteId = 0xFF;
		private byte m_iScoreDSpriteId = 0xFF;
		private byte m_iScoreNoneSpriteId = 0xFF;
		private byte m_iScoreCheckmarkSpriteId = 0xFF;
		private byte m_iScoreXSpriteId = 0xFF;
		
		/// <summary>
		/// Four parallel lists that LoadData fills with ten entries each, where index i is slot
		/// i+1. The loops that use them assume the count of ten.
		/// </summary>
		private List<itrUIObjectButton> m_pProjectButtons;
		private List<itrUIObjectText> m_pProjectTitleLabels;
		private List<itrUIObjectImage> m_pProjectGradeImages;
		private List<itrUIObjectButton> m_pProjectDeleteButtons;
		
		/// <summary>
		/// Lets callers skip LoadData when the view's widgets are already resolved.
		/// </summary>
		public bool IsLoaded
		{
			get
			{
				return m_bLoaded;
			}
		}
		
		// BUTTON CALLBACKS
		public static void playPressed(System.Object sender)
		{
			// Commits the displayed zone and level to dcCommon and then starts the level through
			// loadSelectedLevel. loadSelectedLevel reads the level id back from dcCommon, so these
			// setters must run first.
			itrUIObjectButton pBtn = (itrUIObjectButton)sender;
			dcSelectProjectView pView = (dcSelectProjectView)pBtn.getParent();
			
			GC.Collect();
			
			// The download list keeps a browse-list position, so it is turned into the local
			// downloaded-zone index by creator and name before being stored. This is not needed
			// after returning from a game, when the field already holds that index.
			if (pView.m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
			{
				EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CONFIRM_CLICK1);
				int iZoneIndex = -1;
				if (!pView.m_bReturnedFromGame)
				{
					
					dcBrowseZoneView pDownloadView = syveTiaManager.getInstance().DownloadListView;
					ZoneInfo pZoneInfo = pDownloadView.ZoneInfoArray[pView.m_iZoneDisplayed];
					// updateScreen treats -1 from this lookup as "not downloaded". Play is only
					// shown once the lookup succeeds.
					iZoneIndex = syveTiaManager.getInstance().ZoneManager.getZoneIndex(
						pZoneInfo.m_sCreator, pZoneInfo.m_sName, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
				}
				else
				{
					iZoneIndex = pView.m_iZoneDisplayed;
				}
				
				syveTiaManager.getInstance().GetCommon().setCurrentZone(iZoneIndex);
				syveTiaManager.getInstance().GetCommon().setCurrentLevelId(pView.m_iLevelDisplayed);
				pView.loadSelectedLevel();
			}
			else
			{
				EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CONFIRM_CLICK1);
				
				syveTiaManager.getInstance().GetCommon().setCurrentZone(pView.m_iZoneDisplayed);
				syveTiaManager.getInstance().GetCommon().setCurrentLevelId(pView.m_iLevelDisplayed);
				
				// ShowChooseDifficulty is a one-shot flag. When it is set, the difficulty popup is
				// pushed instead of loading the level, and the flag is cleared so later presses
				// load directly.
				if (syveTiaManager.getInstance().ShowChooseDifficulty)
				{
					syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_CHOOSE_DIFFICULTY);
					ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView);
					syveTiaManager.getInstance().ShowChooseDifficulty = false;
				}
				else
				{
					pView.loadSelectedLevel();
				}
			}
		}
		
		/// <summary>
		/// Passes the press to the browse view, which owns the download. This view is refreshed
		/// afterwards through onDownloadStarted and onDownloadComplete.
		/// </summary>
		public static void downloadPressed(System.Object sender)
		{
			dcBrowseZoneView pBrowseView = syveTiaManager.getInstance().DownloadListView;
			pBrowseView.downloadPressed();
		}
		
		public static void findPressed(System.Object sender)
		{
			// Opens the zone selector on the list that matches this view. In the download list
			// neither switch runs, so the selector keeps its previous list.
			syveTiaManager.getInstance().soundMenuForward();
			
			itrUIObjectButton pBtn = (itrUIObjectButton)sender;
			dcSelectProjectView pView = (dcSelectProjectView)pBtn.getParent();
			
			dcZoneSelectorView pZoneSelector = syveTiaManager.getInstance().ZoneSelectorView;
			if (pView.m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL)
			{
				pZoneSelector.switchToOfficialList();
			}
			else if (pView.m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
			{
				pZoneSelector.switchToCustomList();
			}
			ViewManager.getInstance().pushView(pZoneSelector);
		}
		
		/// <summary>
		/// Asks for confirmation before deleting the whole displayed zone; deleteZone performs the
		/// removal. The branch follows the custom sub-mode, so own zones are looked up with the
		/// 1-based index minus one and downloaded zones with the 0-based index as it is.
		/// </summary>
		public static void deletePressed(System.Object sender)
		{
			itrUIObjectButton pBtn = (itrUIObjectButton)sender;
			dcSelectProjectView pView = (dcSelectProjectView)pBtn.getParent();
			
			syveTiaManager.getInstance().soundMenuForward();
			dcGenericPopupView pPopupView;
			if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
			{
				dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(
					pView.m_iZoneDisplayed-1, dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
				pPopupView = syveTiaManager.getInstance().GenericPopupView;
				// The popup text is the localized delete prompt followed by the zone's display
				// name in quotes and a question mark.
				pPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_DELETE)
					+ " '" + pZone.getDisplayName() + "'?");
				pPopupView.setPopupType(ePopupType.POPUP_DELETE_ZONE);
				ViewManager.getInstance().pushView(pPopupView);
			}
			else
			{
				dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(
					pView.m_iZoneDisplayed, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
				pPopupView = syveTiaManager.getInstance().GenericPopupView;
				pPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_DELETE)
					+ " '" + pZone.getDisplayName() + "'?");
				pPopupView.setPopupType(ePopupType.POPUP_DELETE_ZONE);
				ViewManager.getInstance().pushView(pPopupView);
			}
		}
		
		/// <summary>
		/// The delete button's Tag is 0-based (LoadData sets it to i-1), so the prompt adds one.
		/// For example, the third delete button has Tag 2 and the prompt reads "Zone name - 3". The
		/// stored id is used later by deleteProject.
		/// </summary>
		public static void deleteProjectPressed(System.Object sender)
		{	
			syveTiaManager.getInstance().soundMenuForward();
			
			itrUIObjectButton pBtn = (itrUIObjectButton)sender;
			dcSelectProjectView pView = (dcSelectProjectView)pBtn.getParent();
			
			pView.m_iDeleteId = pBtn.Tag;
			
			dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(pView.m_iZoneDisplayed-1);
			dcGenericPopupView pPopupView = syveTiaManager.getInstance().GenericPopupView;
			pPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CONFIRM_PROJ_DELETE)
				+ " '" + pZone.getDisplayName() + " - " + (pView.m_iDeleteId+1) + "'?");
			pPopupView.setPopupType(ePopupType.POPUP_DELETE_PROJECT);
			ViewManager.getInstance().pushView(pPopupView);
		}
		
		/// <summary>
		/// Always closes the view, which gives input back to the physics view. Outside the download
		/// list it also unwinds the view stack to PhysicsView and returns to the main menu.
		/// </summary>
		public static void backPressed(System.Object sender)
		{
			itrUIObjectButton pBtn = (itrUIObjectButton)sender;
			dcSelectProjectView pView = (dcSelectProjectView)pBtn.getParent();
			
			syveTiaManager.getInstance().soundMenuBack();
			pView.close();
			
			if (pView.m_iCurrentLevelList != dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
			{
				ViewManager.getInstance().popTillView(PhysicsView.getInstance());
				syveTiaManager.getInstance().returnToMain();
			}
		}
		
		/// <summary>
		/// Pushes the shared records view; nothing on this view changes.
		/// </summary>
		public static void recordsPressed(System.Object sender)
		{
			syveTiaManager.getInstance().soundMenuForward();
			ViewManager.getInstance().pushView(syveTiaManager.getInstance().RecordsView);
		}
		
		/// <summary>
		/// Blocks the report when network calls are turned off. Otherwise it copies the zone and
		/// creator names that the last updateScreen or onProjectChanged stored, so the report view
		/// gets the zone currently shown.
		/// </summary>
		public static void reportConcernPressed(System.Object sender)
		{
			itrUIObjectButton pBtn = (itrUIObjectButton)sender;
			dcSelectProjectView pView = (dcSelectProjectView)pBtn.getParent();
			
			syveTiaManager.getInstance().soundMenuForward();
			dcGenericPopupView pErrorView;
				
			if (!MainApp.bNetworkCallsAllowed)
			{
				pErrorView = syveTiaManager.getInstance().GenericPopupView;
				pErrorView.setPopupType(ePopupType.POPUP_NETWORKING_DISABLED);
				ViewManager.getInstance().pushView(pErrorView);
				return;
			}
			
			dcReportConcernView pView1 = syveTiaManager.getInstance().ReportConcernView;
			pView1.m_sZoneName = pView.m_sZoneName;
			pView1.m_sCreatorName = pView.m_sCreatorName;
			ViewManager.getInstance().pushView(pView1);
		}
		
		/// <summary>
		/// Moves one zone back. In the custom list the own and downloaded sub-lists form one cycle.
		/// Example: with 3 own zones, going back from downloaded zone 0 gives -1, which becomes own
		/// zone 3. The official and own lists have no lower bound here because updateScreen hides
		/// Previous at zone 1.
		/// </summary>
		public static void prevZonePressed(System.Object sender)
		{
			itrUIObjectButton pBtn = (itrUIObjectButton)sender;
			dcSelectProjectView pView = (dcSelectProjectView)pBtn.getParent();
			
			syveTiaManager.getInstance().soundMenuForward();
			
			pView.m_iZoneDisplayed--;
			// The download list only changes its browse position; dcCommon and the selected level
			// are left alone.
			if (pView.m_iCurrentLevelList != dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
			{
				if (pView.m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
				{
					switch (syveTiaManager.getInstance().GetCommon().CustomLevelType)
					{
					case dcCommon.eLevelType.LEVEL_TYPE_CUSTOM:
						break;
					case dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD:
						if (pView.m_iZoneDisplayed < 0)
						{
							pView.m_iZoneDisplayed = syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
							syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
							syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
						}
						break;
					}
				}
				
				syveTiaManager.getInstance().GetCommon().setCurrentZone(pView.m_iZoneDisplayed);
				
				// Any zone change starts on slot 1, so a slot number from the old zone never
				// points past the new zone's levels.
				pView.m_iLevelDisplayed = 1;
			}
			pView.updateScreen();
		}
		
		/// <summary>
		/// Moves one zone forward, continuing the same cycle. Example: with 3 own zones, zone 3
		/// goes to 4, which is more than 3, so it becomes downloaded zone 0. With 2 downloaded
		/// zones, zone 1 goes to 2, which is at least 2, so it becomes own zone 1. The official
		/// list has no upper check here; updateScreen hides Next at the last reachable zone.
		/// </summary>
		public static void nextZonePressed(System.Object sender)
		{
			itrUIObjectButton pBtn = (itrUIObjectButton)sender;
			dcSelectProjectView pView = (dcSelectProjectView)pBtn.getParent();
			
			syveTiaManager.getInstance().soundMenuForward();
			
			pView.m_iZoneDisplayed++;
			
			if (pView.m_iCurrentLevelList != dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
			{
				if (pView.m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
				{
					switch (syveTiaManager.getInstance().GetCommon().CustomLevelType)
					{
					case dcCommon.eLevelType.LEVEL_TYPE_CUSTOM:
						if (pView.m_iZoneDisplayed > syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM))
						{
							pView.m_iZoneDisplayed = 0;
							syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
							syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
						}
						break;
					case dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD:
						if (pView.m_iZoneDisplayed >= syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED))
						{
							pView.m_iZoneDisplayed = 1;
							syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
							syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
						}
						break;
					}
				}
				
				syveTiaManager.getInstance().GetCommon().setCurrentZone(pView.m_iZoneDisplayed);
				
				pView.m_iLevelDisplayed = 1;
			}
			pView.updateScreen();
		}
		
		/// <summary>
		/// The button Tag is the 1-based slot number. Pressing the slot already selected does
		/// nothing; otherwise onProjectChanged redraws only the parts that depend on the level.
		/// </summary>
		public static void projectPressed(System.Object sender)
		{
			itrUIObjectButton pBtn = (itrUIObjectButton)sender;
			dcSelectProjectView pView = (dcSelectProjectView)pBtn.getParent();
			
			syveTiaManager.getInstance().soundMenuForward();
			
			if (pView.m_iLevelDisplayed != pBtn.Tag)
			{
				pView.m_iLevelDisplayed = pBtn.Tag;
				pView.onProjectChanged();
			}
		}
		
		public static void uploadPressed(System.Object sender)
		{
		}
		
		/// <summary>
		/// Leaves the select screen for the level editor. The chosen zone and slot go into the
		/// custom-level fields of dcCommon. An empty slot gets a new level built from the template;
		/// a slot that holds a level loads that level.
		/// </summary>
		public static void editorPressed(System.Object sender)
		{
			dcSelectProjectView pView = (dcSelectProjectView)((itrUIObjectButton)sender).getParent();
			
			pView.close();
			ViewManager.getInstance().popTillView(PhysicsView.getInstance());
			EngineManager.Instance.GetAudioManager().PlaySound(AudioConstants.AUDIO_EFFECTS_CONFIRM_CLICK1);
			
			syveTiaManager.getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_EDITOR);
			
			// When dcCommon allows the saved bomb positions to be used, their file is deleted
			// before editing begins.
			if (syveTiaManager.getInstance().GetCommon().canUseSavedBombPos())
			{
				FileIO.remove("ImplodeBombPosData.dat");
			}
			
			// The level name below is read from CurrentCustomLevelId minus one, which was just set
			// to the displayed slot, so these two assignments must come first.
			syveTiaManager.getInstance().GetCommon().CurrentCustomZone = pView.m_iZoneDisplayed;
			syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId = pView.m_iLevelDisplayed;
			
			dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(pView.m_iZoneDisplayed-1);
			if (!pZone.getLevelExists(pView.m_iLevelDisplayed-1))
			{
				// The count is checked before addNewLevel, so zero means the level about to be
				// added is the first custom level anywhere, and only then is the editor tutorial
				// flagged.
				if (syveTiaManager.getInstance().ZoneManager.getNumCustomLevels() == 0)
				{
					syveTiaManager.getInstance().ShowEditorTutorial = true;
				}
				
				// The new level is added before its name is read, so getLevelName has an entry to
				// return, and the editor is then pointed at that file before the template is
				// loaded into it.
				pZone.addNewLevel();
				syveTiaManager.getInstance().LevelEditor.SetCurrentLevelFile(
					pZone.getLevelName(
						syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId-1), 
						pZone.getDirectoryName());
				GC.Collect();
				syveTiaManager.getInstance().LevelEditor.LoadNewTemplateLevel(ELVEVIO.elvevioHash.hashValue("template_a_1.phys"));
			}
			else
			{
				GC.Collect();
				syveTiaManager.getInstance().LevelEditor.Load(
					pZone.getLevelName(
						syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId-1),
						pZone.getDirectoryName());
			}
		}
		
		/// <summary>
		/// Switches between normal and edit mode, changes the Edit button's title, and sets the
		/// starting alpha for the fade that Update then runs. Entering edit starts from 0 so the
		/// delete buttons fade in; leaving starts from 1 so they fade out.
		/// </summary>
		public static void editPressed(System.Object sender)
		{
			itrUIObjectButton pBtn = (itrUIObjectButton)sender;
			dcSelectProjectView pView = (dcSelectProjectView)pBtn.getParent();
			
			syveTiaManager.getInstance().soundMenuForward();
			if (pView.m_eCurrentState == eSelectState.SELECT_STATE_NORMAL)
			{
				pView.m_eCurrentState = eSelectState.SELECT_STATE_EDIT;
				pView.m_fFadeAlpha = 0.0f;
				pView.m_bFadeDeleteBtns = true;
				pView.m_pBtnEdit.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_DONE));
			}
			else
			{
				pView.m_eCurrentState = eSelectState.SELECT_STATE_NORMAL;
				pView.m_fFadeAlpha = 1.0f;
				pView.m_bFadeDeleteBtns = true;
				pView.m_pBtnEdit.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EDIT));
			}
			
			itrUIObjectButton pDeleteBtn = null;
			// Applies the starting alpha at once so nothing flashes at full opacity before the
			// first Update step.
			for (int i = 0; i < 10; ++i)
			{
				pDeleteBtn = pView.m_pProjectDeleteButtons[i];
				pDeleteBtn.setAlpha(pView.m_fFadeAlpha);
			}
			
			itrUIObjectImage pGradeImg = null;
			for (int i = 0; i < 10; ++i)
			{
				pGradeImg = pView.m_pProjectGradeImages[i];
				pGradeImg.setAlpha(1.0f - pView.m_fFadeAlpha);
			}
			pView.m_pBtnPlay.setAlpha(1.0f - pView.m_fFadeAlpha);
			pView.m_pBtnEditor.setAlpha(1.0f - pView.m_fFadeAlpha);
			pView.m_pBtnDelete.setAlpha(pView.m_fFadeAlpha);
			
			// Runs while m_bFadeDeleteBtns is still true, so updateScreen keeps both groups of
			// buttons visible until the fade has finished.
			pView.updateScreen();
		}
		
		public static void createPressed(System.Object sender)
		{
			itrUIObjectButton pBtn = (itrUIObjectButton)sender;
			dcSelectProjectView pView = (dcSelectProjectView)pBtn.getParent();
			
			syveTiaManager.getInstance().soundMenuForward();
			// only allow 50 zones of created zones
			int iTotalZones = syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
			// The check uses equality with 50. When the limit is reached a popup appears and the
			// name popup does not open.
			if (iTotalZones == 50)
			{
				syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_CANT_ADD_ZONE_MAX_ZONES);
				ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView);
				return;
			}
			// The zone name popup is opened in new-zone mode; this view does nothing more until it
			// is called back.
			pView.showNameZonePopup(dcZoneNamePopup.eZonePopupType.ZONE_POPUP_NEW_ZONE);
		}
		
		/// <summary>
		/// Builds the view and its zone name popup and registers every button callback under the
		/// hash of a name used in the layout file. Some of those names differ from the method
		/// names: reportPressed, nextPressed and previousPressed. The slot lists are created here
		/// because LoadData appends to them.
		/// </summary>
		public static dcSelectProjectView createInstance()
		{
			dcSelectProjectView pView = new dcSelectProjectView();
			
			if (null == pView)
			{
				return null;
			}
			
			pView.m_pProjectButtons = new List<itrUIObjectButton>();
			pView.m_pProjectDeleteButtons = new List<itrUIObjectButton>();
			pView.m_pProjectGradeImages = new List<itrUIObjectImage>();
			pView.m_pProjectTitleLabels = new List<itrUIObjectText>();
			pView.m_bOpaque = true;
			
			pView.m_pZoneNamePopup = dcZoneNamePopup.createInstance();
	
			pView.setFunction(backPressed, ELVEVIO.elvevioHash.hashValue("backPressed"));
			pView.setFunction(projectPressed, ELVEVIO.elvevioHash.hashValue("projectPressed"));
			pView.setFunction(recordsPressed, ELVEVIO.elvevioHash.hashValue("recordsPressed"));
			pView.setFunction(findPressed, ELVEVIO.elvevioHash.hashValue("findPressed"));
			pView.setFunction(playPressed, ELVEVIO.elvevioHash.hashValue("playPressed"));
			pView.setFunction(editPressed, ELVEVIO.elvevioHash.hashValue("editPressed"));
			pView.setFunction(downloadPressed, ELVEVIO.elvevioHash.hashValue("downloadPressed"));
			pView.setFunction(deletePressed, ELVEVIO.elvevioHash.hashValue("deletePressed"));
			pView.setFunction(editorPressed, ELVEVIO.elvevioHash.hashValue("editorPressed"));
			pView.setFunction(reportConcernPressed, ELVEVIO.elvevioHash.hashValue("reportPressed"));
			pView.setFunction(nextZonePressed, ELVEVIO.elvevioHash.hashValue("nextPressed"));
			pView.setFunction(prevZonePressed, ELVEVIO.elvevioHash.hashValue("previousPressed"));
			pView.setFunction(createPressed, ELVEVIO.elvevioHash.hashValue("createPressed"));
			pView.setFunction(uploadPressed, ELVEVIO.elvevioHash.hashValue("uploadPressed"));
			pView.setFunction(deleteProjectPressed, ELVEVIO.elvevioHash.hashValue("deleteProjectPressed"));
			return pView;
		}
		
		/// <summary>
		/// Steps the edit-mode fade by 0.25 on each call, whatever the elapsed time, so a full fade
		/// takes four updates. Grade images are faded only for own custom zones.
		/// </summary>
		public override void Update(float fTimeElapsed)
		{
			base.Update(fTimeElapsed);
			
			switch (m_eCurrentState)
			{
			case eSelectState.SELECT_STATE_NORMAL:
				if (m_bFadeDeleteBtns && m_fFadeAlpha > 0.0f)
				{
					m_fFadeAlpha -= 0.25f;
					itrUIObjectButton pDeleteBtn = null;
					for (int i = 0; i < 10; ++i)
					{
						pDeleteBtn = m_pProjectDeleteButtons[i];
						pDeleteBtn.setAlpha(m_fFadeAlpha);
					}
					
					if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
					{
						itrUIObjectImage pGradeImg = null;
						for (int i = 0; i < 10; ++i)
						{
							pGradeImg = m_pProjectGradeImages[i];
							pGradeImg.setAlpha(1.0f - m_fFadeAlpha);
						}
					}
					m_pBtnPlay.setAlpha(1.0f - m_fFadeAlpha);
					m_pBtnEditor.setAlpha(1.0f - m_fFadeAlpha);
					m_pBtnDelete.setAlpha(m_fFadeAlpha);
					
					// Create, Report and Find change only while the fade alpha is at least 0.5.
					// Leaving edit mode goes 0.75 then 1.0 and then stays at 1.0. Entering edit
					// mode goes 1.0, 0.75, 0.5, so those buttons end half transparent.
					if (m_fFadeAlpha >= 0.5f)
					{
						m_pBtnCreate.setAlpha(0.5f + (1.0f - m_fFadeAlpha));
						m_pBtnReportConcern.setAlpha(0.5f + (1.0f - m_fFadeAlpha));
						m_pBtnFind.setAlpha(0.5f + (1.0f - m_fFadeAlpha));
					}
					// When the fade ends the flag is cleared and updateScreen runs again, hiding
					// the controls that stayed visible only for the fade.
					if (m_fFadeAlpha <= 0.0f)
					{
						m_bFadeDeleteBtns = false;
						updateScreen();
					}
				}
				break;
			case eSelectState.SELECT_STATE_EDIT:
				if (m_bFadeDeleteBtns && m_fFadeAlpha < 1.0f)
				{
					m_fFadeAlpha += 0.25f;
					itrUIObjectButton pDeleteBtn = null;
					for (int i = 0; i < 10; ++i)
					{
						pDeleteBtn = m_pProjectDeleteButtons[i];
						pDeleteBtn.setAlpha(m_fFadeAlpha);
					}
				
					if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
					{
						itrUIObjectImage pGradeImg = null;
						for (int i = 0; i < 10; ++i)
						{
							pGradeImg = m_pProjectGradeImages[i];
							pGradeImg.setAlpha(1.0f - m_fFadeAlpha);
						}
					}
					m_pBtnPlay.setAlpha(1.0f - m_fFadeAlpha);
					m_pBtnEditor.setAlpha(1.0f - m_fFadeAlpha);
					m_pBtnDelete.setAlpha(m_fFadeAlpha);
					
					if (m_fFadeAlpha >= 0.5f)
					{
						m_pBtnCreate.setAlpha(0.5f + (1.0f - m_fFadeAlpha));
						m_pBtnReportConcern.setAlpha(0.5f + (1.0f - m_fFadeAlpha));
						m_pBtnFind.setAlpha(0.5f + (1.0f - m_fFadeAlpha));
					}
					if (m_fFadeAlpha >= 1.0f)
					{
						m_bFadeDeleteBtns = false;
						updateScreen();
					}
				}
				break;
			}
			
		}
		
		/// <summary>
		/// Adds nothing to the base rendering; the activity indicators are drawn because LoadData
		/// pushed them onto the view's render list.
		/// </summary>
		public override void Render()
		{
			base.Render();
		}
		
		/// <summary>
		/// Drops every widget reference and empties the slot lists without replacing them, so the
		/// lists from createInstance are reused. Resetting m_bLoaded makes the next LoadData look
		/// everything up again.
		/// </summary>
		public override void ClearObjects()
		{
			base.ClearObjects();
			
			m_pBtnPlay = null;
			m_pBtnDownload = null;
			m_pBtnFind = null;
			m_pBtnBack = null;
			m_pBtnRecords = null;
			m_pBtnDelete = null;
			m_pBtnReportConcern = null;
			m_pBtnEditor = null;
			m_pBtnUpload = null;
			m_pBtnEdit = null;
			m_pBtnCreate = null;
			m_pBtnNextZone = null;
			m_pBtnPrevZone = null;
		
			m_pTxtTitle = null;
			m_pTxtZoneName = null;
			m_pTxtCreatorName = null;
			m_pTxtZonePayout = null;
			m_pTxtNoDownloads = null;
			m_pTxtBestDemolition = null;
			m_pImgLevelPreview = null;
			m_pImgPreviewBorder = null;
			m_pImgCustomHelp = null;
			
			m_pDownloadActivity = null;
			m_pImageActivity = null;
			
			m_pProjectButtons.Clear();
			m_pProjectDeleteButtons.Clear();
			m_pProjectGradeImages.Clear();
			m_pProjectTitleLabels.Clear();
			
			m_pZoneNamePopup.ClearObjects();
			
			m_bLoaded = false;
		}

		/// <summary>
		/// Loads the layout through the base class, then finds every widget by the hash of its
		/// layout name, sets the localized texts, builds the four slot lists and records the sample
		/// sprite ids. The early return keeps the lists from being filled twice.
		/// </summary>
		public override void LoadData(FileIO pFile)
		{
			if (m_bLoaded)
				return;
			base.LoadData(pFile);
			
			m_pBtnPlay = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btPlay"));
			m_pBtnDownload = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btDownload"));
			m_pBtnFind = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btFind"));
			m_pBtnBack = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btBack"));
			m_pBtnRecords = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btRecords"));
			m_pBtnDelete = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btDelete"));
			m_pBtnReportConcern = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btReportConcern"));
			m_pBtnEditor = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btEditor"));
			m_pBtnUpload = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btUpload"));
			m_pBtnEdit = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btEdit")); 
			m_pBtnCreate = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btCreate")); 
			m_pBtnNextZone = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btNextZone"));
			m_pBtnPrevZone = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btPrevZone"));
		
			m_pTxtTitle = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtTitle"));
			m_pTxtZoneName = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtZoneName"));
			m_pTxtCreatorName = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtCreator"));
			m_pTxtZonePayout = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtUnlock"));
			m_pTxtNoDownloads = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtNoDownloads"));
			m_pTxtBestDemolition = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtBestDemolition"));
			
			m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_SELECT_A_PROJECT));
			m_pTxtNoDownloads.setText(EngineManager.Instance.GetString(TextConstants.TEXT_PSELECT_CUSTOM_NO_ZONES));
			m_pBtnPlay.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_PLAY));
			m_pBtnFind.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_FIND));
			m_pBtnBack.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK));
			m_pBtnRecords.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_RECORDS));
			m_pBtnDelete.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_DELETE));
			m_pBtnReportConcern.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_REPORT_CONCERN));
			m_pBtnEditor.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EDITOR));
			m_pBtnUpload.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_SUBMIT_ONLINE));
			m_pBtnEdit.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EDIT));
			m_pBtnCreate.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CREATE_ZONE));
			m_pBtnNextZone.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_NEXT_ZONE));
			m_pBtnPrevZone.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_PREVIOUS_ZONE));
			
			m_pImgLevelPreview = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgPreview"));
			m_pImgPreviewBorder = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgBorder"));
			m_pImgCustomHelp = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgCreate"));
			m_pImgLevelPreview.setUV(0.0f, 1.0f, 1.0f, 0.0f);
			
			// The upload button is hidden, made transparent and disabled here, and nothing in this
			// view shows it again.
			m_pBtnUpload.setHidden(true);
			m_pBtnUpload.setAlpha(0.0f);
			m_pBtnUpload.setEnable(false);
			
			itrUIObjectImage pImg = null;
			itrUIObjectButton pBtn = null;
			itrUIObjectText pText = null;
			// Slots use the suffixes 1 to 10 in the layout. Project buttons are tagged 1..10 to
			// match m_iLevelDisplayed, and delete buttons 0..9 to match 0-based level indices.
			for (int i = 1; i < 11; ++i)
			{
				pImg = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgGrade" + i));
				m_pProjectGradeImages.Add(pImg);
				
				pBtn = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btProj" + i));
				pBtn.Tag = i;
				m_pProjectButtons.Add(pBtn);
				
				pBtn = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btDelete" + i));
				pBtn.Tag = (i-1);
				m_pProjectDeleteButtons.Add(pBtn);
				
				pText = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtProj" + i));
				m_pProjectTitleLabels.Add(pText);
			}
			
			// Saved before updateScreen can move any of these buttons.
			m_vPlayPosition = m_pBtnPlay.getPosition();
			m_vFindPosition = m_pBtnFind.getPosition();
			m_vDeletePosition = m_pBtnDelete.getPosition();
			m_vReportConcernPosition = m_pBtnReportConcern.getPosition();
			m_vRecordsPosition = m_pBtnRecords.getPosition();
			
			// These ids come from the sprites the layout places on particular slots, so they must
			// be read before any updateScreen replaces those images.
			m_iIncompleteSpriteId = m_pProjectButtons[0].getSpriteId();
			m_iCompleteSpriteId = m_pProjectButtons[1].getSpriteId();
			m_iSGradeSpriteId = m_pProjectButtons[2].getSpriteId();
			m_iSelectedSpriteId = m_pProjectButtons[3].getSpriteId();
			
			m_iScoreNoneSpriteId = m_pProjectGradeImages[0].getSpriteId();
			m_iScoreAPlusSpriteId = m_pProjectGradeImages[1].getSpriteId();
			m_iScoreASpriteId = m_pProjectGradeImages[2].getSpriteId();
			m_iScoreBSpriteId = m_pProjectGradeImages[3].getSpriteId();
			m_iScoreCSpriteId = m_pProjectGradeImages[4].getSpriteId();
			m_iScoreDSpriteId = m_pProjectGradeImages[5].getSpriteId();
			m_iScoreCheckmarkSpriteId = m_pProjectGradeImages[6].getSpriteId();
			m_iScoreXSpriteId = m_pProjectGradeImages[7].getSpriteId();
			
			// Two 40 by 40 spinners: one over the preview image for remote previews, one over the
			// Download button while a zone downloads. Both use the same activity animation.
			m_pImageActivity = itrUIObjectActivityIndicator.createInstance(new Vector2(40.0f, 40.0f), m_pImgLevelPreview.getPosition(), this);
			m_pImageActivity.setImage(EngineManager.Instance.getImage(SpriteConstants.SP_SETID(5120)),
				AnimationConstants.ANI_SETID(AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY), AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY), true);
			m_pDownloadActivity = itrUIObjectActivityIndicator.createInstance(new Vector2(40.0f, 40.0f), m_pBtnDownload.getPosition(), this);
			m_pDownloadActivity.setImage(EngineManager.Instance.getImage(SpriteConstants.SP_SETID(5120)),
				AnimationConstants.ANI_SETID(AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY), AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY), true);
			
			PushViewRender(m_pImageActivity);
			PushViewRender(m_pDownloadActivity);
			
			// The zone name popup uses its own layout config, loaded through the manager.
			syveTiaManager.getInstance().LoadHudView(m_pZoneNamePopup, EngineManager.Instance.getUiConfigFilename(18));
			
			m_bLoaded = true;
		}
		
		/// <summary>
		/// Deliberately empty, so the base class adds no common elements to this view.
		/// </summary>
		public override void PushCommonElementsFront()
		{
		}
		
		/// <summary>
		/// Prepares the view for display. It moves the custom list to whichever sub-list has zones,
		/// replaces stored zone indices that no longer resolve, copies the current zone and level
		/// from dcCommon, resets mode, fade and login state, restores full alpha and then redraws.
		/// </summary>
		public override void initImages()
		{
			PhysicsView.getInstance().PhysInput = false;
			if (m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
			{
				// With no own zones but some downloaded zones, the view moves to downloaded zone 0
				// so it does not open on an empty list.
				if (syveTiaManager.getInstance().GetCommon().CustomLevelType == 
					dcCommon.eLevelType.LEVEL_TYPE_CUSTOM && 
					syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM) == 0)
				{
					if (syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED) > 0)
					{
						m_iZoneDisplayed = 0;
						m_iLevelDisplayed = 1;
						syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
						syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
						syveTiaManager.getInstance().GetCommon().setCurrentZone(m_iZoneDisplayed);
						syveTiaManager.getInstance().GetCommon().setCurrentLevelId(m_iLevelDisplayed);
					}
				}
				else if (syveTiaManager.getInstance().GetCommon().CustomLevelType == 
					dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD && 
					syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED) == 0)
				{
					// With no downloaded zones, the custom sub-mode comes back with zone -1, which
					// updateScreen draws as the empty "no zones" state with only Create.
					m_iZoneDisplayed = -1;
					m_iLevelDisplayed = 1;
					syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
					syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
					syveTiaManager.getInstance().GetCommon().setCurrentZone(m_iZoneDisplayed);
					syveTiaManager.getInstance().GetCommon().setCurrentLevelId(m_iLevelDisplayed);
				}
			}
			
			if (m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
			{
				// A null zone for the stored custom or downloaded index resets that index to the
				// first zone and first level.
				dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(
					syveTiaManager.getInstance().GetCommon().CurrentCustomZone-1, dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
				if (pZone == null)
				{
					syveTiaManager.getInstance().GetCommon().CurrentCustomZone = 1;
					syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId = 1;
				}
				
				pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(
					syveTiaManager.getInstance().GetCommon().CurrentDownloadZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
				if (pZone == null)
				{
					syveTiaManager.getInstance().GetCommon().CurrentDownloadZone = 0;
					syveTiaManager.getInstance().GetCommon().CurrentDownloadLevelId = 1;
				}
			}
			
			if (m_iCurrentLevelList != dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
			{
				// The download list keeps the browse position set from outside through
				// setCurrentZone or setZoneSelected.
				m_iZoneDisplayed = syveTiaManager.getInstance().GetCommon().getCurrentZone();
				m_iLevelDisplayed = syveTiaManager.getInstance().GetCommon().getCurrentLevelId();
			}
			
			m_pTxtBestDemolition.setText(null);
				
			// Play starts at Delete's position; the custom branch of updateScreen moves it back to
			// its own saved position.
			m_pBtnPlay.setPosition(new Vector2(m_pBtnDelete.getPosition().X, m_pBtnDelete.getPosition().Y));
			m_eUploadState = eUploadState.UPLOAD_STATE_NONE;
			m_eCurrentState = eSelectState.SELECT_STATE_NORMAL;
			m_bFadeDeleteBtns = false;
			m_fFadeAlpha = 0.0f;
			m_bLoggedIn = false;
			
			itrUIObjectImage pGradeImg = null;
			for (int i = 0; i < 10; ++i)
			{
				pGradeImg = m_pProjectGradeImages[i];
				pGradeImg.setAlpha(1.0f);
			}
			m_pBtnPlay.setAlpha(1.0f);
			m_pBtnDelete.setAlpha(1.0f);
			m_pBtnEditor.setAlpha(1.0f);
			m_pBtnCreate.setAlpha(1.0f);
			m_pBtnReportConcern.setAlpha(1.0f);
			m_pBtnFind.setAlpha(1.0f);
			
			m_pBtnCreate.setEnable(true);
			m_pBtnFind.setEnable(true);
			m_pBtnPlay.setEnable(true);
			m_pBtnEditor.setEnable(true);
			
			m_pBtnEdit.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EDIT));
			
			// The name popup's images are set up along with this view's.
			m_pZoneNamePopup.initImages();
			
			updateScreen();
		}
		
		/// <summary>
		/// Clean-up when the view's images are released. Delete buttons are disabled. In the
		/// download list, preview downloads are cancelled and the img_cache directory is removed.
		/// In the other lists the displayed zone and level are written back to dcCommon so the
		/// selection survives.
		/// </summary>
		public override void releaseImages()
		{
			base.releaseImages();
			
			itrUIObjectButton pDeleteBtn = null;
			for (int i = 0; i < 10; ++i)
			{
				pDeleteBtn = m_pProjectDeleteButtons[i];
				pDeleteBtn.setEnable(false);
			}
			
			if (m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
			{
				dcBrowseZoneView pDownloadView = syveTiaManager.getInstance().DownloadListView;
				pDownloadView.ImageDownloadManager.cancelAllDownloads();
				pDownloadView.ImageDownloadInfoArray.Clear();
				
				if (pDownloadView.ImageActivity != null)
				{
					pDownloadView.ImageActivity.stopAnimating();
				}
				
				FileIO.remove("img_cache", true);
			}
			else
			{
				syveTiaManager.getInstance().GetCommon().setCurrentZone(m_iZoneDisplayed);
				syveTiaManager.getInstance().GetCommon().setCurrentLevelId(m_iLevelDisplayed);
			}
			
			m_pZoneNamePopup.releaseImages();
			
			m_pImageActivity.stopAnimating();
			m_pDownloadActivity.stopAnimating();
			
			// The next visit resolves download zones through the browse list again.
			m_bReturnedFromGame = false;
		}
		
		/// <summary>
		/// Pairs with initImages, which turns physics input off, and hands it back before the base
		/// close runs.
		/// </summary>
		public override void close()
		{
			PhysicsView.getInstance().PhysInput = true;
			base.close();
		}
		
		/// <summary>
		/// The hardware back key reuses backPressed; passing the Back button gives that callback
		/// the sender it needs to find this view.
		/// </summary>
		public override void onDeviceButtonBack()
		{
			backPressed(m_pBtnBack);
		}
		
		/// <summary>
		/// Full redraw for the current list. It sets visibility and enabled state for every button,
		/// the zone and creator labels, best score, preview, per-slot labels, grade images, slot
		/// button images and delete buttons, and the Previous and Next buttons. Slot buttons take
		/// one of four sprites: selected, incomplete, S-grade, or complete from the second texture
		/// set.
		/// </summary>
		public void updateScreen()
		{
			byte sel_set = SpriteConstants.SP_SETID(7424);
			byte sel_set2 = SpriteConstants.SP_SETID(7680);
			// get ui zone select shared sprite info
			itlTexture sel_tex = EngineManager.Instance.getImage(sel_set);
			itlTexture sel_tex2 = EngineManager.Instance.getImage(sel_set2);
			
			dcCommon pCommon = syveTiaManager.getInstance().GetCommon();
			
			m_pImgPreviewBorder.setHidden(false);
			m_pImgLevelPreview.setHidden(false);
			// Official list: the save game is keyed by the hash of "project_<zone>_<level>.phys",
			// with the level zero-padded to two digits.
			if (m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL)
			{
				m_pBtnFind.setHidden(false);
				m_pBtnFind.setPosition(m_vFindPosition);
				m_pBtnRecords.setHidden(false);
				m_pBtnReportConcern.setHidden(true);
				m_pTxtZonePayout.setHidden(false);
				m_pBtnDelete.setHidden(true);
				m_pTxtNoDownloads.setHidden(true);
				m_pBtnEdit.setHidden(true);
				m_pBtnEditor.setHidden(true);
				m_pBtnCreate.setHidden(true);
				m_pBtnPlay.setHidden(false);
				m_pBtnDownload.setHidden(true);
				m_pImgCustomHelp.setHidden(true);
				
				m_pTxtCreatorName.setText(null);

				string sLevelName = null;

				// Example: zone 3, level 7 gives "project_3_07.phys"; level 10 gives
				// "project_3_10.phys".
				if (pCommon.CurrentOfficialLevelId < 10)
				{
					sLevelName = "project_" + m_iZoneDisplayed + "_0" + pCommon.CurrentOfficialLevelId + ".phys";
				}
				else
				{
					sLevelName = "project_" + m_iZoneDisplayed + "_" + pCommon.CurrentOfficialLevelId + ".phys";
				}
				dcSaveGame.dcSaveLevel pLevel = pCommon.m_pSaveGame.UnlockLevel(ELVEVIO.elvevioHash.hashValue(sLevelName));

				m_pTxtBestDemolition.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BEST_DEMOLITION)
					+ ": " + pCommon.convertToDollarString(pLevel.highestScoreAchieved));
				// Only zones 1 to 15 have a name string; any other value leaves the label as it
				// was.
				switch (m_iZoneDisplayed)
				{
				case 1:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_1_NAME));
					break;
				case 2:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_2_NAME));
					break;
				case 3:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_3_NAME));
					break;
				case 4:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_4_NAME));
					break;
				case 5:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_5_NAME));
					break;
				case 6:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_6_NAME));
					break;
				case 7:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_7_NAME));
					break;
				case 8:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_8_NAME));
					break;
				case 9:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_9_NAME));
					break;
				case 10:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_10_NAME));
					break;
				case 11:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_11_NAME));
					break;
				case 12:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_12_NAME));
					break;
				case 13:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_13_NAME));
					break;
				case 14:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_14_NAME));
					break;
				case 15:
					m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_15_NAME));
					break;
				default:
					break;
				}
				loadTeltevelPreviewImg();
				m_pImgLevelPreview.setHidden(false);
				
				itrUIObjectText pText = null;
				itrUIObjectButton pBtn = null;
				itrUIObjectImage pImg = null;
				dcSaveGame.dcSaveLevel pSaveLevel = null;
				
				for (int i = 0; i < 10; i++)
				{
					pText = m_pProjectTitleLabels[i];
					pText.setText(m_iZoneDisplayed + "-" + (i+1));

					if ((i+1) < 10)
					{
						sLevelName = "project_" + m_iZoneDisplayed + "_0" + (i + 1) + ".phys";
					}
					else
					{
						sLevelName = "project_" + m_iZoneDisplayed + "_" + (i + 1) + ".phys";
					}
					pSaveLevel = pCommon.m_pSaveGame.UnlockLevel(ELVEVIO.elvevioHash.hashValue(sLevelName));
					
					pImg = m_pProjectGradeImages[i];
					pImg.setHidden(false);
					// Grade S uses the A-plus sprite; grades without a case keep the previous
					// image.
					switch ((dcCommon.eDemolitionGrade)pSaveLevel.levelGrade)
					{
					case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_S:
						pImg.setImage(sel_tex, sel_set, m_iScoreAPlusSpriteId);
						break;
					case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_A:
						pImg.setImage(sel_tex, sel_set, m_iScoreASpriteId);
						break;
					case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_B:
						pImg.setImage(sel_tex, sel_set, m_iScoreBSpriteId);
						break;
					case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_C:
						pImg.setImage(sel_tex, sel_set, m_iScoreCSpriteId);
						break;
					case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_D:
						pImg.setImage(sel_tex, sel_set, m_iScoreDSpriteId);
						break;
					case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_NONE:
						pImg.setImage(sel_tex, sel_set, m_iScoreNoneSpriteId);
						break;
					}
					
					pBtn = m_pProjectButtons[i];
					// level has highest score recorded flag set, use the complete image
					if (pSaveLevel.levelId == m_iLevelDisplayed)
					{
						pBtn.setImage(sel_tex, sel_set, m_iSelectedSpriteId);
					}
					else if (pSaveLevel.levelState == 0)
					{
						pBtn.setImage(sel_tex, sel_set, m_iIncompleteSpriteId);
					}
					else if (pSaveLevel.levelGrade == 0)
					{
						pBtn.setImage(sel_tex, sel_set, m_iSGradeSpriteId);
					}
					else
					{
						pBtn.setImage(sel_tex2, sel_set2, m_iCompleteSpriteId);
					}
					pBtn.setHidden(false);
					
					// Delete buttons never appear for official levels.
					pBtn = m_pProjectDeleteButtons[i];
					pBtn.setEnable(false);
					pBtn.setHidden(true);
				}
				
				if (m_iZoneDisplayed == 1)
				{
					m_pBtnPrevZone.setHidden(true);
					m_pBtnPrevZone.setEnable(false);
				}
				else
				{
					m_pBtnPrevZone.setHidden(false);
					m_pBtnPrevZone.setEnable(true);
				}
				
				// In the full game, Next is hidden on zone 15 or once the zone reaches the unlock
				// count. Example: with 3 zones unlocked, zone 2 shows Next and zone 3 hides it. In
				// trial mode it is also hidden from zone 2 on, so only zone 1 leads anywhere.
				if (!MainApp.getInstance.IsTrialMode())
				{
					if (m_iZoneDisplayed == 15 || pCommon.m_pSaveGame.getZoneUnlockCount() <= m_iZoneDisplayed)
					{
						m_pBtnNextZone.setHidden(true);
						m_pBtnNextZone.setEnable(false);
					}
					else
					{
						m_pBtnNextZone.setHidden(false);
						m_pBtnNextZone.setEnable(true);
					}
				}
				else if (m_iZoneDisplayed == 15 || m_iZoneDisplayed >= 2 || pCommon.m_pSaveGame.getZoneUnlockCount() <= m_iZoneDisplayed)
				{
					m_pBtnNextZone.setHidden(true);
					m_pBtnNextZone.setEnable(false);
				}
				else
				{
					m_pBtnNextZone.setHidden(false);
					m_pBtnNextZone.setEnable(true);
				}
				
				// On the newest unlocked zone (other than 15), fewer than 7 completed levels shows
				// how many remain; for example, 4 completed shows 3. Otherwise the zone's total
				// payout is shown.
				int iZoneLevelsCompleted = pCommon.m_pSaveGame.getZoneLevelsCompleted(m_iZoneDisplayed);
				if (m_iZoneDisplayed != 15 && 
					pCommon.m_pSaveGame.getZoneUnlockCount() == m_iZoneDisplayed && 
					iZoneLevelsCompleted < 7)
				{
					// zone not complete yet, display what they need to complete it
					m_pTxtZonePayout.setText(EngineManager.Instance.GetString(TextConstants.TEXT_PROJ_SELECT_COMPLETE_A)
						+ " " + (7 - iZoneLevelsCompleted)
						+ " " + EngineManager.Instance.GetString(TextConstants.TEXT_PROJ_SELECT_COMPLETE_B));
				}
				else
				{
					m_pTxtZonePayout.setText(EngineManager.Instance.GetString(TextConstants.TEXT_RECORDS_PAYOUT_PART1)
						+ " " + EngineManager.Instance.GetString(TextConstants.TEXT_RECORDS_PAYOUT_PART2)
						+ ":\n" + pCommon.convertToDollarString(pCommon.m_pSaveGame.getZoneScore(m_iZoneDisplayed)));
				}
			}
			else if (m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
			{
				itrUIObjectText pText = null;
				itrUIObjectButton pBtn = null;
				itrUIObjectImage pImg = null;
				switch (syveTiaManager.getInstance().GetCommon().CustomLevelType)
				{
				case dcCommon.eLevelType.LEVEL_TYPE_CUSTOM:
					{
					int iNumZones = syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
					// No own zones, or the -1 marker from initImages: everything is hidden except
					// Create and the no-zones message.
					if (iNumZones == 0 || m_iZoneDisplayed == -1)
					{
						m_pBtnFind.setHidden(true);
						m_pBtnRecords.setHidden(true);
						m_pBtnReportConcern.setHidden(true);
						m_pTxtZonePayout.setHidden(true);
						m_pBtnDelete.setHidden(true);
						m_pTxtNoDownloads.setHidden(false);
						m_pBtnEdit.setHidden(true);
						m_pBtnEditor.setHidden(true);
						m_pBtnCreate.setHidden(false);
						m_pImgPreviewBorder.setHidden(true);
						m_pImgLevelPreview.setHidden(true);
						m_pBtnPlay.setHidden(true);
						m_pBtnDownload.setHidden(true);
						
						m_pTxtZoneName.setText(null);
						m_pTxtCreatorName.setText(null);
						m_pTxtBestDemolition.setText(null);
						m_pImgCustomHelp.setHidden(true);
						
						for (int i = 0; i < 10; ++i)
						{
							pText = m_pProjectTitleLabels[i];
							pText.setText(null);
							pImg = m_pProjectGradeImages[i];
							pImg.setHidden(true);
							pBtn = m_pProjectButtons[i];
							pBtn.setHidden(true);
							pBtn = m_pProjectDeleteButtons[i];
							pBtn.setEnable(false);
							pBtn.setHidden(true);
						}
						m_pBtnPrevZone.setHidden(true);
						m_pBtnNextZone.setHidden(true);
						m_pBtnCreate.setEnable(true);
					}
					else
					{
						m_pBtnFind.setHidden(false);
						m_pBtnRecords.setHidden(true);
						m_pBtnReportConcern.setHidden(true);
						m_pTxtZonePayout.setHidden(true);
						m_pBtnEdit.setHidden(false);
						m_pBtnEditor.setHidden(false);
						m_pBtnCreate.setHidden(false);
						m_pTxtNoDownloads.setHidden(true);
						m_pBtnDownload.setHidden(true);
						
						dcCustomZone pCustomZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(m_iZoneDisplayed-1, dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
						bool bLevelExists = pCustomZone.getLevelExists(m_iLevelDisplayed-1);
						int iLevelScore = pCustomZone.getLevelScore(m_iLevelDisplayed-1);
						
						// In edit mode only Delete and the slot delete buttons act. Play is hidden
						// only once the fade has finished, so it can fade out first.
						if (m_eCurrentState == eSelectState.SELECT_STATE_EDIT)
						{
							m_pBtnDelete.setHidden(false);
							m_pBtnDelete.setEnable(true);
							m_pBtnCreate.setEnable(false);
							m_pBtnFind.setEnable(false);
							m_pBtnPlay.setEnable(false);
							if (!m_bFadeDeleteBtns)
							{
								m_pBtnPlay.setHidden(true);
							}
							m_pBtnReportConcern.setEnable(false);
						}
						else
						{
							if (!m_bFadeDeleteBtns)
							{
								m_pBtnDelete.setHidden(true);
							}
							m_pBtnDelete.setEnable(false);
							m_pBtnCreate.setEnable(true);
							m_pBtnFind.setEnable(true);
							m_pBtnPlay.setEnable(true);
							m_pBtnPlay.setHidden(false);
							m_pBtnReportConcern.setEnable(true);
						}
						
						// An empty slot shows the help image instead of a preview. Editor stays
						// available in normal mode and during a fade so the player can create a
						// level there.
						if (!bLevelExists)
						{
							m_pImgCustomHelp.setHidden(false);
							m_pImgLevelPreview.setHidden(true);
							m_pBtnPlay.setHidden(true);
							if (m_eCurrentState == eSelectState.SELECT_STATE_NORMAL || m_bFadeDeleteBtns)
							{
								m_pBtnEditor.setHidden(false);
							}
							else
							{
								m_pBtnEditor.setHidden(true);
							}
							m_pBtnPlay.setPosition(m_vPlayPosition);
							m_pTxtBestDemolition.setText(null);
						}
						else
						{
							m_pImgCustomHelp.setHidden(true);
							m_pImgLevelPreview.setHidden(false);
							loadCustomPreviewImg();
							if (m_eCurrentState == eSelectState.SELECT_STATE_NORMAL || m_bFadeDeleteBtns)
							{
								m_pBtnPlay.setHidden(false);
								m_pBtnEditor.setHidden(false);
							}
							else
							{
								m_pBtnPlay.setHidden(true);
								m_pBtnEditor.setHidden(true);
							}
							m_pBtnPlay.setPosition(new Vector2(m_vPlayPosition.X, m_vPlayPosition.Y));
							m_pTxtBestDemolition.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BEST_DEMOLITION)
								+ ": " + pCommon.convertToDollarString(iLevelScore));
						}
						
						m_pTxtZoneName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_PSELECT_LABEL_MY_CUSTOM));
						m_pTxtCreatorName.setText(pCustomZone.getDisplayName());
						m_sZoneName = pCustomZone.getDisplayName();
						m_sCreatorName = pCustomZone.getCreatorName();
						
						// Labels are shown only for slots below the zone's level count. Every slot
						// button stays visible, so an empty slot can still be chosen and filled in
						// the editor.
						int iNumLevels = pCustomZone.getLevelCount();
						
						for (int i = 0; i < 10; ++i)
						{
							iLevelScore = pCustomZone.getLevelScore(i);
							
							pText = m_pProjectTitleLabels[i];
							if (i >= iNumLevels)
							{
								pText.setText(null);
							}
							else
							{
								pText.setText((i+1) + "");
							}
							
							pImg = m_pProjectGradeImages[i];
							pImg.setAlpha(1.0f - m_fFadeAlpha);
							// Existing levels show an X when their score is 0 and a checkmark
							// otherwise.
							if (pCustomZone.getLevelExists(i))
							{
								pImg.setHidden(false);
								if (iLevelScore == 0)
								{
									pImg.setImage(sel_tex, sel_set, m_iScoreXSpriteId);
								}
								else
								{
									pImg.setImage(sel_tex, sel_set, m_iScoreCheckmarkSpriteId);
								}
							}
							else
							{
								pImg.setHidden(true);
							}
							
							pBtn = m_pProjectButtons[i];
							if (pCustomZone.getLevelExists(i))
							{
								pBtn.setHidden(false);
								if (i+1 == m_iLevelDisplayed)
								{
									pBtn.setImage(sel_tex, sel_set, m_iSelectedSpriteId);
								}
								else if (pCustomZone.getLevelGrade(i) == -1)
								{
									pBtn.setImage(sel_tex, sel_set, m_iIncompleteSpriteId);
								}
								else
								{
									pBtn.setImage(sel_tex2, sel_set2, m_iCompleteSpriteId);
								}
							}
							else
							{
								pBtn.setHidden(false);
								if (i+1 == m_iLevelDisplayed)
								{
									pBtn.setImage(sel_tex, sel_set, m_iSelectedSpriteId);
								}
								else
								{
									pBtn.setImage(sel_tex, sel_set, m_iIncompleteSpriteId);
								}
							}
							
							pBtn = m_pProjectDeleteButtons[i];
							// In edit mode only slots that hold a level get an enabled delete
							// button. While fading back to normal those buttons stay visible but
							// disabled until the fade ends.
							if (m_eCurrentState == eSelectState.SELECT_STATE_EDIT)
							{
								if (pCustomZone.getLevelExists(i))
								{
									pBtn.setHidden(false);
									pBtn.setEnable(true);
								}
								else
								{
									pBtn.setHidden(true);
									pBtn.setEnable(false);
								}
							}
							else
							{
								pBtn.setEnable(false);
								if (m_bFadeDeleteBtns && pCustomZone.getLevelExists(i))
								{
									pBtn.setHidden(false);
								}
								else
								{
									pBtn.setHidden(true);
								}
							}
						}
						
						if (m_iZoneDisplayed == 1)
						{
							m_pBtnPrevZone.setHidden(true);
							m_pBtnPrevZone.setEnable(false);
						}
						else
						{
							m_pBtnPrevZone.setHidden(false);
							m_pBtnPrevZone.setEnable(true);
						}
						
						// Next is hidden only on the last own zone when there are no downloaded
						// zones; otherwise Next continues into the downloaded zones, as
						// nextZonePressed does.
						if (m_iZoneDisplayed >= syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM) 
							&& syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED) == 0)
						{
							m_pBtnNextZone.setHidden(true);
							m_pBtnNextZone.setEnable(false);
						}
						else
						{
							m_pBtnNextZone.setHidden(false);
							m_pBtnNextZone.setEnable(true);
						}
					}
					}
					break;
				}
			}
			else if (m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
			{
				// Download list: Report Concern takes Records' position, and zone paging is hidden
				// because zones are chosen in the browse view.
				dcBrowseZoneView pDownloadView = syveTiaManager.getInstance().DownloadListView;
				m_pBtnRecords.setHidden(true);
				m_pBtnReportConcern.setHidden(false);
				m_pBtnReportConcern.setPosition(m_vRecordsPosition);
				m_pBtnFind.setHidden(true);
				m_pTxtZonePayout.setHidden(true);
				m_pBtnDelete.setHidden(true);
				m_pTxtNoDownloads.setHidden(true);
				m_pBtnCreate.setHidden(true);
				m_pBtnEdit.setHidden(true);
				m_pBtnEditor.setHidden(true);
				m_pImgLevelPreview.setHidden(false);
				m_pImgCustomHelp.setHidden(true);
				m_pBtnPlay.setHidden(true);
				m_pBtnDownload.setHidden(false);
				
				m_pBtnPrevZone.setHidden(true);
				m_pBtnNextZone.setHidden(true);
				
				itrUIObjectText pText = null;
				itrUIObjectButton pBtn = null;
				itrUIObjectImage pImg = null;
				int i;
				// All slot buttons start hidden; only the branches below show the slots that
				// exist.
				for (i = 0; i < 10; i++)
				{
					pText = m_pProjectTitleLabels[i];
					pText.setText((i + 1) + "");

					pImg = m_pProjectGradeImages[i];
					pImg.setImage(sel_tex, sel_set, m_iScoreNoneSpriteId);
					
					pBtn = m_pProjectButtons[i];
					pBtn.setHidden(true);
				}
				
				int iZoneCount = 0;
				if (pDownloadView.ZoneInfoArray != null)
				{
					iZoneCount = pDownloadView.ZoneInfoArray.Count;
				}
				// && binds tighter than ||, so this reads: returned from a game, or (the browse
				// list is not empty and a zone is selected).
				if (m_bReturnedFromGame || iZoneCount != 0 && m_iZoneDisplayed != -1)
				{
					int iZoneId = -1;
					ZoneInfo pZoneInfo = null;
					if (!m_bReturnedFromGame)
					{
						pZoneInfo = pDownloadView.ZoneInfoArray[m_iZoneDisplayed];
						iZoneId = syveTiaManager.getInstance().ZoneManager.getZoneIndex(pZoneInfo.m_sCreator, pZoneInfo.m_sName, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
					}
					else
					{
						iZoneId = m_iZoneDisplayed;
					}
					// The zone is already stored locally: Play replaces Download, and names,
					// score, grades and preview come from the local copy.
					if (iZoneId != -1)
					{
						m_pBtnPlay.setHidden(false);
						m_pBtnDownload.setHidden(true);
						dcCustomZone pCustomZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(iZoneId, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
						m_pTxtZoneName.setText(pCustomZone.getDisplayName());
						m_pTxtCreatorName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_CREATOR_BY)
							+ " " + pCustomZone.getCreatorName());
						m_sZoneName = pCustomZone.getDisplayName();
						m_sCreatorName = pCustomZone.getCreatorName();
						
						int iLevelScore = pCustomZone.getLevelScore(m_iLevelDisplayed-1);
						m_pTxtBestDemolition.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BEST_DEMOLITION)
							+ ": " + syveTiaManager.getInstance().GetCommon().convertToDollarString(iLevelScore));
						
						pDownloadView.loadCustomPreviewImg(ref m_pImgLevelPreview, false, iZoneId, m_iLevelDisplayed);
						
						int iLevelCount = pCustomZone.getLevelCount();
						int iLevelGrade = -1;
						for (int j = 0; j < 10; ++j)
						{
							pText = m_pProjectTitleLabels[j];
							if (j >= iLevelCount)
							{
								pText.setText(null);
							}
							else
							{
								pText.setText((j+1) + "");
							}
							
							pImg = m_pProjectGradeImages[j];
							if (j >= iLevelCount)
							{
								pImg.setHidden(true);
							}
							else
							{
								pImg.setHidden(false);
								iLevelGrade = pCustomZone.getLevelGrade(j);
								switch ((dcCommon.eDemolitionGrade)iLevelGrade)
								{
								case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_S:
									pImg.setImage(sel_tex, sel_set, m_iScoreAPlusSpriteId);
									break;
								case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_A:
									pImg.setImage(sel_tex, sel_set, m_iScoreASpriteId);
									break;
								case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_B:
									pImg.setImage(sel_tex, sel_set, m_iScoreBSpriteId);
									break;
								case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_C:
									pImg.setImage(sel_tex, sel_set, m_iScoreCSpriteId);
									break;
								case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_D:
									pImg.setImage(sel_tex, sel_set, m_iScoreDSpriteId);
									break;
								case dcCommon.eDemolitionGrade.DEMOLITION_GRADE_NONE:
									pImg.setImage(sel_tex, sel_set, m_iScoreNoneSpriteId);
									break;
								}
							}

							pBtn = m_pProjectButtons[j];
							pBtn.setHidden(false);
							// Slots past the zone's level count, or with no zone selected, stay
							// hidden; the rest use the same sprite order as the official list.
							if (m_iZoneDisplayed == -1 || j >= iLevelCount)
							{
								pBtn.setHidden(true);
							}
							else if (j+1 == m_iLevelDisplayed)
							{
								pBtn.setImage(sel_tex, sel_set, m_iSelectedSpriteId);
							}
							else if (iLevelGrade == -1)
							{
								pBtn.setImage(sel_tex, sel_set, m_iIncompleteSpriteId);
							}
							else if (iLevelGrade == 0)
							{
								pBtn.setImage(sel_tex, sel_set, m_iSGradeSpriteId);
							}
							else
							{
								pBtn.setImage(sel_tex2, sel_set2, m_iCompleteSpriteId);
							}

							pBtn = m_pProjectDeleteButtons[j];
							pBtn.setEnable(false);
							pBtn.setHidden(true);
						}
					}
					else
					{
						// The zone is not stored locally. If it is downloading, the spinner runs
						// and both Play and Download are hidden. The preview comes through the
						// browse view, which is handed this view's spinner.
						if (pDownloadView.isDownloadingZone(m_iZoneDisplayed))
						{
							m_pDownloadActivity.startAnimating();
							m_pBtnPlay.setHidden(true);
							m_pBtnDownload.setHidden(true);
						}
						pDownloadView.ImageActivity = m_pImageActivity;
						pDownloadView.loadCustomPreviewImg(ref m_pImgLevelPreview, true, m_iZoneDisplayed, m_iLevelDisplayed);
						
						m_pTxtZoneName.setText(pZoneInfo.m_sName);
						m_pTxtCreatorName.setText(EngineManager.Instance.GetString(TextConstants.TEXT_CREATOR_BY)
							+ " " + pZoneInfo.m_sCreator);
						m_sZoneName = pZoneInfo.m_sName;
						m_sCreatorName = pZoneInfo.m_sCreator;
						
						// Only the level count from the browse info is known, so slots carry no
						// grade images.
						int iLevelCount = pZoneInfo.m_iNumLevels;
						
						for (int j = 0; j < 10; ++j)
						{
							pText = m_pProjectTitleLabels[j];
							if (j >= iLevelCount)
							{
								pText.setText(null);
							}
							else
							{
								pText.setText((j+1) + "");
							}
							
							pBtn = m_pProjectButtons[j];
							pBtn.setHidden(false);
							if (m_iZoneDisplayed == -1 || j >= iLevelCount)
							{
								pBtn.setHidden(true);
							}
							else if (j+1 == m_iLevelDisplayed)
							{
								pBtn.setImage(sel_tex, sel_set, m_iSelectedSpriteId);
							}
							else
							{
								pBtn.setImage(sel_tex, sel_set, m_iIncompleteSpriteId);
							}
							
							pImg = m_pProjectGradeImages[j];
							pImg.setHidden(true);

							pBtn = m_pProjectDeleteButtons[j];
							pBtn.setEnable(false);
							pBtn.setHidden(true);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Lighter redraw after a slot change. It updates the best score, the preview and the slot
		/// button images, and the Play and Editor visibility for own zones, but leaves labels,
		/// grade images and zone paging alone. Custom slots here are judged complete by a non-zero
		/// score, not by their grade.
		/// </summary>
		private void onProjectChanged()
		{
			byte sel_set = SpriteConstants.SP_SETID(7424);
			byte sel_set2 = SpriteConstants.SP_SETID(7680);
			// get ui zone select shared sprite info
			itlTexture sel_tex = EngineManager.Instance.getImage(sel_set);
			itlTexture sel_tex2 = EngineManager.Instance.getImage(sel_set2);
			
			itrUIObjectButton pBtn = null;
			string sLevelName;
			
			switch (m_iCurrentLevelList)
			{
			case dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL:
				// Same zero-padded level name and save lookup as updateScreen.
				if (m_iLevelDisplayed < 10)
				{
					sLevelName = "project_" + m_iZoneDisplayed + "_0" + m_iLevelDisplayed + ".phys";
				}
				else
				{
					sLevelName = "project_" + m_iZoneDisplayed + "_" + m_iLevelDisplayed + ".phys";
				}
				dcSaveGame.dcSaveLevel pLevel = syveTiaManager.getInstance().GetCommon().m_pSaveGame.UnlockLevel(ELVEVIO.elvevioHash.hashValue(sLevelName));

				m_pTxtBestDemolition.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BEST_DEMOLITION)
					+ ": " + syveTiaManager.getInstance().GetCommon().convertToDollarString(pLevel.highestScoreAchieved));
				loadTeltevelPreviewImg();
				
				for (int i = 0; i < 10; ++i)
				{
					if ((i+1) < 10)
					{
						sLevelName = "project_" + m_iZoneDisplayed + "_0" + (i + 1) + ".phys";
					}
					else
					{
						sLevelName = "project_" + m_iZoneDisplayed + "_" + (i + 1) + ".phys";
					}
					dcSaveGame.dcSaveLevel pSaveLevel = syveTiaManager.getInstance().GetCommon().m_pSaveGame.UnlockLevel(ELVEVIO.elvevioHash.hashValue(sLevelName));
					
					pBtn = m_pProjectButtons[i];
					// level has highest score recorded flag set, use the complete image
					if (pSaveLevel.levelId == m_iLevelDisplayed)
					{
						pBtn.setImage(sel_tex, sel_set, m_iSelectedSpriteId);
					}
					else if (pSaveLevel.levelState == 0)		// 0 == not complete yet
					{
						pBtn.setImage(sel_tex, sel_set, m_iIncompleteSpriteId);
					}
					else if (pSaveLevel.levelGrade == 0)
					{
						pBtn.setImage(sel_tex, sel_set, m_iSGradeSpriteId);
					}
					else
					{
						pBtn.setImage(sel_tex2, sel_set2, m_iCompleteSpriteId);
					}
				}
				break;
			case dcCommon.eLevelType.LEVEL_TYPE_CUSTOM:
				{
				switch (syveTiaManager.getInstance().GetCommon().CustomLevelType)
				{
				case dcCommon.eLevelType.LEVEL_TYPE_CUSTOM:
					{
						dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(m_iZoneDisplayed-1, dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
						int iLevelScore = pZone.getLevelScore(m_iLevelDisplayed-1);
						bool bLevelExists = pZone.getLevelExists(m_iLevelDisplayed-1);
						
						if (!bLevelExists)
						{
							m_pImgCustomHelp.setHidden(false);
							m_pImgLevelPreview.setHidden(true);
							m_pBtnPlay.setHidden(true);
							// Without the fade check used in updateScreen, Editor simply follows
							// the current mode.
							if (m_eCurrentState == eSelectState.SELECT_STATE_NORMAL)
							{
								m_pBtnEditor.setHidden(false);
							}
							else
							{
								m_pBtnEditor.setHidden(true);
							}
							m_pBtnPlay.setPosition(m_vPlayPosition);
							m_pTxtBestDemolition.setText(null);
						}
						else
						{
							m_pImgCustomHelp.setHidden(true);
							m_pImgLevelPreview.setHidden(false);
							loadCustomPreviewImg();
							
							if (m_eCurrentState == eSelectState.SELECT_STATE_NORMAL)
							{
								m_pBtnPlay.setHidden(false);
							}
							else
							{
								m_pBtnPlay.setHidden(true);
							}
							m_pBtnPlay.setPosition(m_vPlayPosition);
							m_pTxtBestDemolition.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BEST_DEMOLITION)
								+ ": " + syveTiaManager.getInstance().GetCommon().convertToDollarString(iLevelScore));
						}

						for (int i = 0; i < 10; ++i)
						{
							iLevelScore = pZone.getLevelScore(i);
							
							pBtn = m_pProjectButtons[i];
							if (pZone.getLevelExists(i))
							{
								if (i+1 == m_iLevelDisplayed)
								{
									pBtn.setImage(sel_tex, sel_set, m_iSelectedSpriteId);
								}
								else if (iLevelScore == 0)
								{
									pBtn.setImage(sel_tex, sel_set, m_iIncompleteSpriteId);
								}
								else
								{
									pBtn.setImage(sel_tex2, sel_set2, m_iCompleteSpriteId);
								}
							}
							else		// don't exist yet
							{
								if (i+1 == m_iLevelDisplayed)
								{
									pBtn.setImage(sel_tex, sel_set, m_iSelectedSpriteId);
								}
								else
								{
									pBtn.setImage(sel_tex, sel_set, m_iIncompleteSpriteId);
								}
							}
						}
						break;
					}
				case dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD:
					{
						dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(m_iZoneDisplayed, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
						m_pImgLevelPreview.setHidden(false);
						loadCustomPreviewImg();
						
						int iLevelScore = pZone.getLevelScore(m_iLevelDisplayed-1);
						m_pTxtBestDemolition.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BEST_DEMOLITION)
							+ ": " + syveTiaManager.getInstance().GetCommon().convertToDollarString(iLevelScore));
						
						// Only slots up to the zone's level count are repainted.
						for (int i = 0; i < pZone.getLevelCount(); ++i)
						{
							pBtn = m_pProjectButtons[i];
							if (i+1 == m_iLevelDisplayed)
							{
								pBtn.setImage(sel_tex, sel_set, m_iSelectedSpriteId);
							}
							else if (pZone.getLevelGrade(i) == -1)
							{
								pBtn.setImage(sel_tex, sel_set, m_iIncompleteSpriteId);
							}
							else if (pZone.getLevelGrade(i) == 0)
							{
								pBtn.setImage(sel_tex, sel_set, m_iSGradeSpriteId);
							}
							else
							{
								pBtn.setImage(sel_tex2, sel_set2, m_iCompleteSpriteId);
							}
						}
						break;
					}
				}
				}
				break;
			case dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD:
				{
				dcBrowseZoneView pDownloadView = syveTiaManager.getInstance().DownloadListView;
				
				// Works out the zone index the same way as updateScreen, so the two stay in step
				// while the zone is still remote.
				int iZoneId = -1;
				ZoneInfo pZoneInfo = null;
				if (!m_bReturnedFromGame)
				{
					pZoneInfo = pDownloadView.ZoneInfoArray[m_iZoneDisplayed];
					iZoneId = syveTiaManager.getInstance().ZoneManager.getZoneIndex(pZoneInfo.m_sCreator, pZoneInfo.m_sName, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
				}
				else
				{
					iZoneId = m_iZoneDisplayed;
				}

				if (iZoneId != -1)
				{
					dcCustomZone pCustomZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(iZoneId, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
					
					int iLevelScore = pCustomZone.getLevelScore(m_iLevelDisplayed-1);
					m_pTxtBestDemolition.setText(EngineManager.Instance.GetString(TextConstants.TEXT_BEST_DEMOLITION)
						+ ": " + syveTiaManager.getInstance().GetCommon().convertToDollarString(iLevelScore));
					
					pDownloadView.loadCustomPreviewImg(ref m_pImgLevelPreview, false, iZoneId, m_iLevelDisplayed);
					
					int iLevelCount = pCustomZone.getLevelCount();
					
					for (int i = 0; i < 10; ++i)
					{
						pBtn = m_pProjectButtons[i];
						pBtn.setHidden(false);
						if (m_iZoneDisplayed == -1 || i >= iLevelCount)
						{
							pBtn.setHidden(true);
						}
						else if (i+1 == m_iLevelDisplayed)
						{
							pBtn.setImage(sel_tex, sel_set, m_iSelectedSpriteId);
						}
						else if (pCustomZone.getLevelGrade(i) == -1)
						{
							pBtn.setImage(sel_tex, sel_set, m_iIncompleteSpriteId);
						}
						else if (pCustomZone.getLevelGrade(i) == 0)
						{
							pBtn.setImage(sel_tex, sel_set, m_iSGradeSpriteId);
						}
						else
						{
							pBtn.setImage(sel_tex2, sel_set2, m_iCompleteSpriteId);
						}
					}
				}
				else
				{
					pDownloadView.ImageActivity = m_pImageActivity;
					pDownloadView.loadCustomPreviewImg(ref m_pImgLevelPreview, true, m_iZoneDisplayed, m_iLevelDisplayed);

					int iLevelCount = pZoneInfo.m_iNumLevels;
					
					// Only slots up to the browse info's level count are repainted.
					for (int i = 0; i < iLevelCount; ++i)
					{
						pBtn = m_pProjectButtons[i];
						if (i+1 == m_iLevelDisplayed)
						{
							pBtn.setImage(sel_tex, sel_set, m_iSelectedSpriteId);
						}
						else
						{
							pBtn.setImage(sel_tex, sel_set, m_iIncompleteSpriteId);
						}
					}
				}
				}
				break;
			}
		}
		
		/// <summary>
		/// Loads the bundled preview for an official level, with the same two-digit padding; for
		/// example, zone 2 level 4 gives previewImages\iphone_project_2_04.
		/// </summary>
		private void loadTeltevelPreviewImg()
		{
			string sFilename = null;
			if (m_iLevelDisplayed < 10)
			{
				sFilename = "previewImages\\iphone_project_" + m_iZoneDisplayed + "_0" + m_iLevelDisplayed;
			}
			else
			{
				sFilename = "previewImages\\iphone_project_" + m_iZoneDisplayed + "_" + m_iLevelDisplayed;
			}

			m_pImgLevelPreview.setImage(itlTexture.createInstance(
				MainApp.getInstance.LoadImage(sFilename) ), 0xFF, 0xFF);
		}
		
		/// <summary>
		/// Builds the preview path from the level file name by removing its last four characters
		/// and adding "png". A name such as a.phys becomes a.png. Own zones read from EditorLevels
		/// with an "iphone_" prefix; downloaded zones read from DownloadLevels without it.
		/// </summary>
		private void loadCustomPreviewImg()
		{
			if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
			{
				string sFilename = "EditorLevels";
				dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(m_iZoneDisplayed-1);
				string sLevelName = pZone.getLevelName(m_iLevelDisplayed-1);
				sFilename += "\\" + pZone.getDirectoryName();
				sFilename += "\\iphone_" + sLevelName.Substring(0, sLevelName.Length-4);
				sFilename += "png";
				FileIO pFile = FileIO.createInstance(sFilename);
				m_pImgLevelPreview.setImage(itlTexture.createInstance(sFilename), 0xFF, 0xFF);
			}
			else
			{
				string sFilename = "DownloadLevels";
				dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(m_iZoneDisplayed, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
				string sLevelName = pZone.getLevelName(m_iLevelDisplayed-1);
				sFilename += "\\" + pZone.getDirectoryName();
				sFilename += "\\" + sLevelName.Substring(0, sLevelName.Length-4);
				sFilename += "png";
				m_pImgLevelPreview.setImage(itlTexture.createInstance((sFilename)), 0xFF, 0xFF);
			}
		}
		
		/// <summary>
		/// Loads the chosen level and leaves for gameplay. Each route loads the level, closes this
		/// view, unwinds to PhysicsView, resets the manager, starts loading and turns off manual
		/// sound fading. Level ids are read from dcCommon, so callers must set them first, as
		/// playPressed does.
		/// </summary>
		public void loadSelectedLevel()
		{
			if (m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
			{
				int iSelectedZone = -1;
				if (!m_bReturnedFromGame)
				{
					dcBrowseZoneView pDownloadView = syveTiaManager.getInstance().DownloadListView;
					ZoneInfo pZoneInfo = pDownloadView.ZoneInfoArray[m_iZoneDisplayed];
					iSelectedZone = syveTiaManager.getInstance().ZoneManager.getZoneIndex(pZoneInfo.m_sCreator, pZoneInfo.m_sName, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
				}
				else
				{
					iSelectedZone = m_iZoneDisplayed;
				}
				
				dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(iSelectedZone, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
				
				syveTiaManager.getInstance().LevelEditor.LoadDownload(pZone.getLevelName(syveTiaManager.getInstance().GetCommon().CurrentDownloadLevelId-1),
					pZone.getDirectoryName());
				
				close();
				ViewManager.getInstance().popTillView(PhysicsView.getInstance());
				
				syveTiaManager.getInstance().Reset();
				// Only the download route records a return view, so play from a downloaded zone
				// returns to this list.
				syveTiaManager.getInstance().ReturnView = syveTiaManager.eReturnView.RETURN_VIEW_DOWNLOAD_PROJ_SELECT;
				syveTiaManager.getInstance().SkipFadeOut = true;
				syveTiaManager.getInstance().LoadStart();
				syveTiaManager.getInstance().SkipFadeOut = true;

				// Disable game sound fading when going from select level view to gameplay.
				EngineManager.Instance.GetAudioManager().setFadeManual(false);
			}
			else if (m_iCurrentLevelList == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
			{
				if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
				{
					dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(m_iZoneDisplayed-1);
					syveTiaManager.getInstance().LevelEditor.Load(
					pZone.getLevelName(syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId-1),
					pZone.getDirectoryName());
					
					close();
					ViewManager.getInstance().popTillView(PhysicsView.getInstance());
					
					syveTiaManager.getInstance().Reset();
					syveTiaManager.getInstance().SkipFadeOut = true;
					syveTiaManager.getInstance().LoadStart();
					syveTiaManager.getInstance().SkipFadeOut = true;
				
					// Disable game sound fading when going from select level view to gameplay.
					EngineManager.Instance.GetAudioManager().setFadeManual(false);
				}
				else
				{
					dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(m_iZoneDisplayed, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
					syveTiaManager.getInstance().LevelEditor.LoadDownload(
						pZone.getLevelName(syveTiaManager.getInstance().GetCommon().CurrentDownloadLevelId-1),
						pZone.getDirectoryName());
					
					close();
					ViewManager.getInstance().popTillView(PhysicsView.getInstance());
					
					syveTiaManager.getInstance().Reset();
					syveTiaManager.getInstance().SkipFadeOut = true;
					syveTiaManager.getInstance().LoadStart();
					syveTiaManager.getInstance().SkipFadeOut = true;
				
					// Disable game sound fading when going from select level view to gameplay.
					EngineManager.Instance.GetAudioManager().setFadeManual(false);
				}
			}
			else
			{
				close();
				ViewManager.getInstance().popTillView(PhysicsView.getInstance());
			
				int iLevel = syveTiaManager.getInstance().GetCommon().CurrentOfficialLevelId;
				string sLevelName;

				if (iLevel < 10)
				{
					sLevelName = "project_" + m_iZoneDisplayed + "_0" + iLevel + ".phys";
				}
				else
				{
					sLevelName = "project_" + m_iZoneDisplayed + "_" + iLevel + ".phys";
				}

				syveTiaManager.getInstance().Reset();
				syveTiaManager.getInstance().SkipFadeOut = true;
				syveTiaManager.getInstance().LoadStart();
				syveTiaManager.getInstance().SkipFadeOut = true;
				// Official levels are chosen after LoadStart by the hash of their padded file
				// name, rather than through the editor loader.
				PhysicsView.getInstance().setLoadLevelHash(ELVEVIO.elvevioHash.hashValue(sLevelName), true);

				// Disable game sound fading when going from select level view to gameplay.
				EngineManager.Instance.GetAudioManager().setFadeManual(false);
			}
		}
		
		/// <summary>
		/// Called with a zone tag and a type: -1 official, 0 own custom, 1 downloaded. It ignores
		/// locked official zones, empty lists and re-selecting the zone already shown, changes the
		/// list type in dcCommon and starts on slot 1. In the download list it only redraws.
		/// </summary>
		public void zonePressed(int iTag, int iType)
		{
			// downloaded zones aren't really associated w/ the zone selector view
			if (m_iCurrentLevelList != dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
			{
				switch (iType)
				{
				case -1:
					{
						// Tags beyond the save game's unlock count are locked official zones and
						// are ignored.
						if (syveTiaManager.getInstance().GetCommon().m_pSaveGame.getZoneUnlockCount() < iTag)
						{
							return;
						}
						
						if (syveTiaManager.getInstance().GetCommon().LevelType == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL
							&& m_iZoneDisplayed == iTag)
						{
							return;
						}
						m_iZoneDisplayed = iTag;
						syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL;
						break;
					}
				case 0:
					{
						if (syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM) == 0)
						{
							return;
						}
						if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM
							&& m_iZoneDisplayed == iTag)
						{
							return;
						}
						m_iZoneDisplayed = iTag;
						syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
						syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
						break;
					}
				case 1:
					{
						if (syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED) == 0)
						{
							return;
						}
						if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD
							&& m_iZoneDisplayed == iTag)
						{
							return;
						}
						m_iZoneDisplayed = iTag;
						syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
						syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
						break;
					}
				// An unknown type keeps the current zone but still stores it and resets the slot
				// to 1.
				default:
					
					break;
				}
				
				syveTiaManager.getInstance().GetCommon().setCurrentZone(m_iZoneDisplayed);
				
				m_iLevelDisplayed = 1;
			}
			updateScreen();
		}
		
		/// <summary>
		/// Outside the download list it also writes the zone to dcCommon and starts on slot 1; in
		/// the download list only the browse position changes.
		/// </summary>
		public void setCurrentZone(int iTag)
		{
			m_iZoneDisplayed = iTag;
			if (m_iCurrentLevelList != dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
			{
				syveTiaManager.getInstance().GetCommon().setCurrentZone(m_iZoneDisplayed);
				m_iLevelDisplayed = 1;
			}
		}
		
		/// <summary>
		/// Changes only the view's slot; dcCommon is updated later, for example by playPressed or
		/// releaseImages.
		/// </summary>
		public void setCurrentLevel(int iTag)
		{
			m_iLevelDisplayed = iTag;
		}
		
		/// <summary>
		/// Sets both the list type and the custom sub-mode to download, so later custom-list code
		/// sees the downloaded sub-mode.
		/// </summary>
		public void switchToDownloadList()
		{
			m_iCurrentLevelList = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
			syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
			syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
		}
		
		/// <summary>
		/// The list type is taken from the remembered custom sub-mode, so going back to the custom
		/// list reopens whichever sub-list was last shown.
		/// </summary>
		public void switchToCustomList()
		{
			m_iCurrentLevelList = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
			syveTiaManager.getInstance().GetCommon().LevelType = syveTiaManager.getInstance().GetCommon().CustomLevelType;
		}
		
		public void switchToOfficialList()
		{
			m_iCurrentLevelList = dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL;
			syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL;
		}
		
		public int getZoneDisplayed()
		{
			return m_iZoneDisplayed;
		}
		
		/// <summary>
		/// Unlike setCurrentZone, this sets only the field, without dcCommon or a slot reset.
		/// </summary>
		public void setZoneSelected(int zoneId)
		{
			m_iZoneDisplayed = zoneId;
		}
		
		public void setZoneUnlockPopup(int zonePopup)
		{
			m_iZoneUnlockPopup = zonePopup;
		}
		
		/// <summary>
		/// Only acts when this view is on top and the finished zone is the one shown. iIndex is
		/// compared with the browse position, so the redraw then finds the zone locally and shows
		/// Play.
		/// </summary>
		public void onDownloadComplete(int iIndex)
		{
			// Only update the page if we are currently on this view page.
            if (false == ViewManager.getInstance().isCurrentView(this))
            {
                return;
            }
            
			if (iIndex == m_iZoneDisplayed)
			{
				m_pDownloadActivity.stopAnimating();
				m_pBtnPlay.setHidden(false);
				m_pBtnDownload.setHidden(true);
				updateScreen();
			}
		}
		
		/// <summary>
		/// While the shown zone downloads, the spinner runs and both Play and Download stay hidden.
		/// </summary>
		public void onDownloadStarted(int iIndex)
		{
			if (false == ViewManager.getInstance().isCurrentView(this))
            {
                return;
            }
			
			if (iIndex == m_iZoneDisplayed)
			{
				m_pDownloadActivity.startAnimating();
				m_pBtnPlay.setHidden(true);
				m_pBtnDownload.setHidden(true);
				updateScreen();
			}
		}
		
		/// <summary>
		/// Shows the last zone by setting the index to the zone count, which with 1-based custom
		/// indexing is the last zone, and puts dcCommon in the own-custom sub-mode.
		/// </summary>
		public void onCustomZoneAdded()
		{
			m_iZoneDisplayed = syveTiaManager.getInstance().ZoneManager.getNumZones();
			syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
			syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
			syveTiaManager.getInstance().GetCommon().CurrentCustomZone = m_iZoneDisplayed;
			updateScreen();
		}
		
		public void returningFromGame()
		{
			m_bReturnedFromGame = true;
		}
		
		/// <summary>
		/// Deletes the displayed zone after confirmation and picks a neighbour. Own zones: showing
		/// zone 2 of 3 deletes index 1 and shows zone 1; from zone 1 it clamps back to 1; deleting
		/// the last own zone moves to downloaded zone 0. Downloaded zones: the index drops by one
		/// but not below 0; deleting the last one moves to own zone 1.
		/// </summary>
		public void deleteZone()
		{
			if (syveTiaManager.getInstance().GetCommon().canUseSavedBombPos())
			{
				FileIO.remove("ImplodeBombPosData.dat");
			}
			
			if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_CUSTOM)
			{
				syveTiaManager.getInstance().ZoneManager.deleteZone(m_iZoneDisplayed-1, dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
				m_iZoneDisplayed--;
				if (m_iZoneDisplayed < 1)
				{
					m_iZoneDisplayed = 1;
				}
				m_iLevelDisplayed = 1;
				if (syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM) == 0)
				{
					m_iZoneDisplayed = 0;
					syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
					syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
				}
				syveTiaManager.getInstance().GetCommon().setCurrentZone(m_iZoneDisplayed);
				syveTiaManager.getInstance().GetCommon().setCurrentLevelId(m_iLevelDisplayed);
			}
			else if (syveTiaManager.getInstance().GetCommon().CustomLevelType == dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD)
			{
				syveTiaManager.getInstance().ZoneManager.deleteZone(m_iZoneDisplayed, dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED);
				m_iZoneDisplayed--;
				if (m_iZoneDisplayed < 0)
				{
					m_iZoneDisplayed = 0;
				}
				m_iLevelDisplayed = 1;
				if (syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED) == 0)
				{
					m_iZoneDisplayed = 1;
					syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
					syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_CUSTOM;
				}
				syveTiaManager.getInstance().GetCommon().setCurrentZone(m_iZoneDisplayed);
				syveTiaManager.getInstance().GetCommon().setCurrentLevelId(m_iLevelDisplayed);
			}
			
			// return to project select state normal if no game projects left
			if (syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM) == 0 &&
				syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED) == 0)
			{
				m_eCurrentState = eSelectState.SELECT_STATE_NORMAL;
				m_fFadeAlpha = 1.0f;
				m_bFadeDeleteBtns = true;
				m_pBtnEdit.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EDIT));
				itrUIObjectButton pDeleteBtn = null;
				for (int i = 0; i < 10; ++i)
				{
					pDeleteBtn = m_pProjectDeleteButtons[i];
					pDeleteBtn.setAlpha(m_fFadeAlpha);
				}
				
				itrUIObjectImage pGradeImg = null;
				for (int i = 0; i < 10; ++i)
				{
					pGradeImg = m_pProjectGradeImages[i];
					pGradeImg.setAlpha(1.0f - m_fFadeAlpha);
				}
				m_pBtnPlay.setAlpha(1.0f - m_fFadeAlpha);
				m_pBtnEditor.setAlpha(1.0f - m_fFadeAlpha);
				m_pBtnDelete.setAlpha(m_fFadeAlpha);
				m_pBtnCreate.setEnable(true);
			}
			
			updateScreen();
		}
		
		/// <summary>
		/// Removes the level at the 0-based id saved by deleteProjectPressed. The stored current
		/// custom level moves back by one unless it is already 1.
		/// </summary>
		public void deleteProject()
		{
			if (syveTiaManager.getInstance().GetCommon().canUseSavedBombPos())
			{
				FileIO.remove("ImplodeBombPosData.dat");
			}

			dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(m_iZoneDisplayed-1);
			pZone.removeLevel(m_iDeleteId);
			
			if (syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId != 1)
			{
				syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId--;
			}
			
			updateScreen();
		}
		
		private void uploadZone()
		{
		}
		
		/// <summary>
		/// Both zone popup uses go through here: set the type, then push the popup over this view.
		/// </summary>
		private void showNameZonePopup(dcZoneNamePopup.eZonePopupType iType)
		{
			m_pZoneNamePopup.setPopupType(iType);
			ViewManager.getInstance().pushView(m_pZoneNamePopup);
		}
		
		/// <summary>
		/// Stores the name that checkZoneUploadName and the upload completion use.
		/// </summary>
		public void setUploadZoneName(string sName)
		{
			m_sZoneUploadName = sName;
		}
		
		/// <summary>
		/// Asks the server whether the stored zone name is free. It first gets the user name from
		/// login, shows a connecting popup, moves to the CHECKNAME state and sends the request with
		/// a new LevelShare; the reply arrives in requestComplete.
		/// </summary>
		public void checkZoneUploadName()
		{
			dcGenericPopupView pPopupView = syveTiaManager.getInstance().GenericPopupView;
			string sUserName = login();
			if (pPopupView != null)
			{
				pPopupView.setPopupType(ePopupType.POPUP_CONNECTING);
				pPopupView.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CONNECTING_ZONE_NAME));
				ViewManager.getInstance().pushView(pPopupView);
			}
			m_bUploadZoneNameValid = false;
			m_eUploadState = eUploadState.UPLOAD_STATE_CHECKNAME;
			if (m_pLevelShare != null)
			{
				m_pLevelShare = null;
			}
			m_pLevelShare = LevelShare.createInstance();
			
			Request pRequest = Request.createInstance();
			pRequest.eRequest = eLS_RequestType.LS_REQ_CHECK_ZONE_NAME;
			pRequest.strZoneName = m_sZoneUploadName;
			// The password sent is derived from the user name by Authentication.
			pRequest.strPassword = Authentication.generateXBLPassword(sUserName).ToString();
			pRequest.strUsername = sUserName;
			
			m_pLevelShare.sendRequest(pRequest, this);
			pRequest = null;
		}
		
		/// <summary>
		/// Returns the first player's gamertag only after a successful login. With no signed-in
		/// player, a guest, or a profile not signed in to Live, it shows the not-logged-in popup
		/// and returns null. If not yet logged in, it starts authentication, returns null, and the
		/// reply arrives in requestComplete.
		/// </summary>
		public string login()
		{
			dcGenericPopupView pErrorView = syveTiaManager.getInstance().GenericPopupView;
			
			bool bSuccess = true;
			SignedInGamer pGamer = null;
			if (Gamer.SignedInGamers.Count == 0)
			{
				bSuccess = false;
			}
			else
			{
				pGamer = Gamer.SignedInGamers[PlayerIndex.One];
				if (pGamer.IsGuest || !pGamer.IsSignedInToLive)
				{
					bSuccess = false;
				}
			}
			if (!bSuccess)
			{
				if (pErrorView != null)
				{
					pErrorView.setPopupType(ePopupType.POPUP_NOT_LOGGED_IN);
					ViewManager.getInstance().pushView(pErrorView);
				}
				
				return null;
			}
			
			if (!m_bLoggedIn)
			{
				m_eUploadState = eUploadState.UPLOAD_STATE_LOGIN;
				if (pErrorView != null)
				{
					pErrorView.setPopupType(ePopupType.POPUP_CONNECTING);
					pErrorView.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_CONNECTING_1));
					ViewManager.getInstance().pushView(pErrorView);
				}
				if (m_pAuthentication != null)
				{
					m_pAuthentication = null;
				}
				
				AuthenticationRequest pRequest = AuthenticationRequest.createInstance(eAuth_RequestType.A_REQ_AUTHENTICATE,
					pGamer.Gamertag, Authentication.generateXBLPassword(pGamer.Gamertag).ToString());

				m_pAuthentication = Authentication.createInstance();
				m_pAuthentication.sendRequest(pRequest, this);
				pRequest = null;
				
				return null;
			}
			
			return pGamer.Gamertag;
		}
		
		/// <summary>
		/// Ends the upload sequence; popupCancelPressed calls it.
		/// </summary>
		public void cancelUpload()
		{
			m_eUploadState = eUploadState.UPLOAD_STATE_NONE;
		}
		
		/// General response handler for any request made
		public void requestComplete(int returnCode, byte[] data, uint additionalInfo)
		{
			// The generic popup is closed when it is on top, except after a success while SENDING;
			// that case closes it itself below before showing the success popup.
			if (ViewManager.getInstance().getCurrentView() == syveTiaManager.getInstance().GenericPopupView)
			{
				if (returnCode != 0 || m_eUploadState != eUploadState.UPLOAD_STATE_SENDING)
				{
					ViewManager.getInstance().popView();
				}
			}
			
			switch (returnCode)
			{
			case (int)eServerResponseCode.RESPONSE_CODE_SUCCESS:
				switch (m_eUploadState)
				{
				// An accepted name moves the sequence to SENDING.
				case eUploadState.UPLOAD_STATE_CHECKNAME:
					m_bUploadZoneNameValid = true;
					m_eUploadState = eUploadState.UPLOAD_STATE_SENDING;
					uploadZone();
					break;
				// After a successful upload the zone takes the uploaded name and is moved from own
				// zones to downloaded zones under m_sZoneUploadUsername. It becomes the last
				// downloaded zone (count minus 1, since downloaded zones are 0-based) and the
				// custom list switches to the downloaded sub-mode.
				case eUploadState.UPLOAD_STATE_SENDING:
					// upload completed, zone renamed and moved
					// update the zone screens to unlock the downloaded zone
					m_eUploadState = eUploadState.UPLOAD_STATE_NONE;
					
					// move the zone to the downloads directory
					dcCustomZone pCustomZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(m_iZoneDisplayed-1); 
					string sOldZoneName = pCustomZone.getDirectoryName();
					// change name to display
					pCustomZone.changeZoneName(m_sZoneUploadName);
					// move to downloads
					syveTiaManager.getInstance().ZoneManager.moveCustomZone(m_iZoneDisplayed-1, sOldZoneName, m_sZoneUploadUsername);
					m_iZoneDisplayed = syveTiaManager.getInstance().ZoneManager.getNumZones(dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED) - 1;
					syveTiaManager.getInstance().GetCommon().LevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
					syveTiaManager.getInstance().GetCommon().CustomLevelType = dcCommon.eLevelType.LEVEL_TYPE_DOWNLOAD;
					syveTiaManager.getInstance().GetCommon().setCurrentZone(m_iZoneDisplayed);
					
					ViewManager.getInstance().popView();
					
					// display zone upload finished
					syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_UPLOAD_SUBMIT_SUCCESS);
					ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
					
					updateScreen();
					break;
				case eUploadState.UPLOAD_STATE_LOGIN:
					loginSuccessful();
					break;
				case eUploadState.UPLOAD_STATE_LOGIN_AFTER_REGISTER:
					loginSuccessful();
					break;
				// Registration succeeded: the signed-in player is checked again and then logged in
				// with the same derived password, under the LOGIN_AFTER_REGISTER state.
				case eUploadState.UPLOAD_STATE_CREATE_ACCT:
					// gamercard registration complete
					SignedInGamer pGamer = null;
					bool bSuccess = true;
					if (Gamer.SignedInGamers.Count == 0)
					{
						bSuccess = false;
					}
					else
					{
						pGamer = Gamer.SignedInGamers[PlayerIndex.One];
						if (pGamer.IsGuest || !pGamer.IsSignedInToLive)
						{
							bSuccess = false;
						}
					}
					
					dcGenericPopupView pErrorView = syveTiaManager.getInstance().GenericPopupView;
					
					if (!bSuccess)
					{
						if (pErrorView != null)
						{
							pErrorView.setPopupType(ePopupType.POPUP_NOT_LOGGED_IN);
							ViewManager.getInstance().pushView(pErrorView);
						}
						
						return;
					}
					
					m_eUploadState = eUploadState.UPLOAD_STATE_LOGIN_AFTER_REGISTER;
					if (pErrorView != null)
					{
						pErrorView.setPopupType(ePopupType.POPUP_CONNECTING);
						pErrorView.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_CONNECTING_1));
						ViewManager.getInstance().pushView(pErrorView);
					}
					if (m_pAuthentication != null)
					{
						m_pAuthentication = null;
					}
					
					AuthenticationRequest pRequest = AuthenticationRequest.createInstance(eAuth_RequestType.A_REQ_AUTHENTICATE,
						pGamer.Gamertag, Authentication.generateXBLPassword(pGamer.Gamertag).ToString());

					m_pAuthentication = Authentication.createInstance();
					m_pAuthentication.sendRequest(pRequest, this);
					pRequest = null;
					break;
				default:
					break;
				}
				break;
			// Request errors, timeouts and unauthorized replies all end the sequence with the
			// cannot-connect popup.
			case (int)eServerResponseCode.RESPONSE_CODE_REQUEST_ERROR:
			case (int)eServerResponseCode.RESPONSE_CODE_TIMEOUT:
			case (int)eServerResponseCode.RESPONSE_CODE_UNAUTHORIZED:
				m_eUploadState = eUploadState.UPLOAD_STATE_NONE;
				syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_CANT_CONNECT);
				syveTiaManager.getInstance().GenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
				ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
				break;
				// A rejected zone name is replaced by a timestamp name from getNewZoneName and
				// checked again, so the check repeats until another response code arrives.
				case (int)eServerResponseCode.RESPONSE_CODE_INVALID_ZONE_NAME:
				string sName = getNewZoneName();
				setUploadZoneName(sName);
				checkZoneUploadName();
				break;
				case (int)eServerResponseCode.RESPONSE_CODE_INVALID_USERNAME:
					m_eUploadState = eUploadState.UPLOAD_STATE_RENAMEZONE;
					string sNewName = getNewZoneName();
					setUploadZoneName(sNewName);
					checkZoneUploadName();
				break;
				case (int)eServerResponseCode.RESPONSE_CODE_UNKNOWN_ERROR:
				m_eUploadState = eUploadState.UPLOAD_STATE_NONE;
				syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_UNKNOWN_ERROR);
				syveTiaManager.getInstance().GenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_UNKNOWN_ERROR) + ": " + 24);
				ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
				break;
				
			// During login this code leads to account registration: the state becomes CREATE_ACCT,
			// this view becomes the popup's callback, and a register request is sent with no
			// email. In any other state it is reported as a connection failure.
			case (int)eServerResponseCode.RESPONSE_CODE_INCOMPLETE_REPORT:		// ==-9
				dcGenericPopupView pPopupView = syveTiaManager.getInstance().GenericPopupView;
				if (m_eUploadState == eUploadState.UPLOAD_STATE_LOGIN)
				{
					SignedInGamer pGamer = null;
					
					bool bSuccess = true;
					if (Gamer.SignedInGamers.Count == 0)
					{
						bSuccess = false;
					}
					else
					{
						pGamer = Gamer.SignedInGamers[PlayerIndex.One];
						if (pGamer.IsGuest || !pGamer.IsSignedInToLive)
						{
							bSuccess = false;
						}
					}

					if (!bSuccess)
					{
						if (pPopupView != null)
						{
							pPopupView.setPopupType(ePopupType.POPUP_NOT_LOGGED_IN);
							ViewManager.getInstance().pushView(pPopupView, true);
						}
						return;
					}
					
					m_eUploadState = eUploadState.UPLOAD_STATE_CREATE_ACCT;
					if (pPopupView != null)
					{
						pPopupView.m_pCallback = this;
						pPopupView.setPopupType(ePopupType.POPUP_CONNECTING);
						pPopupView.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ACCOUNT_REGISTRATION));
						ViewManager.getInstance().pushView(pPopupView, true);
					}
					if (m_pAuthentication != null)
					{
						m_pAuthentication = null;
					}
					AuthenticationRequest pRequest = AuthenticationRequest.createInstance(eAuth_RequestType.A_REQ_REGISTER);
					pRequest.strUsername = pGamer.Gamertag;
					pRequest.strPassword = Authentication.generateXBLPassword(pGamer.Gamertag).ToString();
					pRequest.strEmail = null;

					m_pAuthentication = Authentication.createInstance();
					m_pAuthentication.sendRequest(pRequest, this);
					pRequest = null;
				}
				else
				{
					m_eUploadState = eUploadState.UPLOAD_STATE_NONE;
					syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_CANT_CONNECT);
					syveTiaManager.getInstance().GenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_CONNECT_1));
					ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
				}
				break;
			default:
				break;
			}
			
			// Each reply releases one request object, chosen by whether the network satisfied the
			// request.
			if (additionalInfo == (uint)eRequestSatisfaction.SATISFACTION_REQUEST_BY_NETWORK)
			{
				m_pLevelUpload = null;
			}
			else
			{
				m_pLevelShare = null;
			}
		}
		
		/// <summary>
		/// Marks the player as logged in so later login calls return the gamertag without another
		/// request, then continues the upload.
		/// </summary>
		public void loginSuccessful()
		{
			m_bLoggedIn = true;
			uploadZone();
		}
		
		/// <summary>
		/// Called when the player cancels login; it ends the upload sequence.
		/// </summary>
		public void loginCancelled()
		{
			m_eUploadState = eUploadState.UPLOAD_STATE_NONE;
		}
		
		/// <summary>
		/// Acts only in the CONFIRM state: the upload name becomes the displayed own zone's name
		/// before uploading.
		/// </summary>
		public void popupOkPressed()
		{
			switch (m_eUploadState)
			{
			case eUploadState.UPLOAD_STATE_CONFIRM:
				dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(
					m_iZoneDisplayed-1, dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM);
				m_sZoneUploadName = pZone.getDisplayName();
				// upload zone
				uploadZone();
				break;
			default:
				break;
			}
		}
		
		/// <summary>
		/// Cancelling the confirm popup ends the upload; in other states it does nothing.
		/// </summary>
		public void popupCancelPressed()
		{
			if (m_eUploadState == eUploadState.UPLOAD_STATE_CONFIRM)
			{
				cancelUpload();
			}
		}

		/// create a zone name
		private string getNewZoneName()
		{
			// Builds a name from the current time: a two-digit year, then month and day, an
			// underscore, then hour, minute and second, each padded to two digits. For example, a
			// time of 9:05:03 ends the name with "_090503".
			int iMonth = DateTime.Now.Month;
			int iDay = DateTime.Now.Day;
			int iHour = DateTime.Now.Hour;
			int iMinute = DateTime.Now.Minute;
			int iSeconds = DateTime.Now.Second;
			
			string sName = DateTime.Now.Year.ToString().Substring(2, 2);		// last 2 digits of year
			if (iMonth < 10)
				sName += "0";
			sName = sName + iMonth;
			if (iDay < 10)
				sName += "0";
			sName = sName + iDay;
			sName += "_";
			if (iHour < 10)
				sName += "0";
			sName = sName + iHour;
			if (iMinute < 10)
				sName += "0";
			sName = sName + iMinute;
			if (iSeconds < 10)
				sName += "0";
			sName = sName + iSeconds;
			
			return sName;
		}
	}
}
