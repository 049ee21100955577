/*
 * Implements one reusable modal popup whose buttons, texts and layout are chosen by a popup type,
 * and whose button handlers carry out the action that type confirms. Callers set the type with
 * setPopupType, and optionally setDescriptionText and m_pCallback, then push the view; initImages
 * then calls updateScreen, which shows the buttons and strings for that type. The static handlers
 * registered in createInstance find the popup through the pressed button's parent, close it,
 * notify and clear any callback, and then act on game, editor, save-file or store state according
 * to the type. LoadData caches the widgets and their starting positions and sizes once, and
 * releaseImages restores that baseline so layout changes made for one type do not carry into the
 * next.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using ELVEVIO;
namespace Implode
{
	/// <summary>
	/// A single view instance serves every popup type, and all per-type differences live in switch
	/// statements over m_ePopupType. Adding a type means adding a case to updateScreen and, if it
	/// triggers an action, to okPressed or cancelPressed.
	/// </summary>
	public class dcGenericPopupView : itrBaseView
	{
		/// <summary>
		/// Set at the end of LoadData and cleared by ClearObjects. While it is true, LoadData
		/// returns at once, so the widget lookups, the baseline capture and the one-time 5-unit
		/// shift of the second 7A text happen once per load.
		/// </summary>
		bool m_bLoaded;
		/// <summary>
		/// Current popup type; it selects the layout in updateScreen, the sound and action in
		/// okPressed and cancelPressed, and the behaviour of the device back button.
		/// </summary>
		private ePopupType m_ePopupType;
		/// <summary>
		/// Holds the type that was current before the latest setPopupType call; after
		/// createInstance, setPopupType is the only place it changes.
		/// </summary>
		private ePopupType m_eLastPopupType;
		/// <summary>
		/// Optional listener notified by okPressed or cancelPressed. Each handler sets it back to
		/// null after calling it, so a callback fires at most once and must be assigned again for
		/// the next popup that needs one.
		/// </summary>
		public dcGenericPopupDelegate m_pCallback;
		/// <summary>
		/// Full-screen fade image; releaseImages makes it visible again, and hideBackgroundFade is
		/// the only other place that toggles it.
		/// </summary>
		itrUIObjectImage m_pImgBlackBg;
		itrUIObjectText m_pTxtTitle;
		itrUIObjectText m_pTxtDescription;
		/// <summary>
		/// The two 7A texts stay hidden except in the POPUP_IPHONE_TUTORIAL_7A layout, and
		/// releaseImages hides them again.
		/// </summary>
		itrUIObjectText m_pTxtDesc7A;
		itrUIObjectText m_pTxtDesc7A_2;
		/// <summary>
		/// Every button starts hidden after LoadData and after releaseImages; updateScreen reveals
		/// only the ones a given type needs.
		/// </summary>
		itrUIObjectButton m_pBtnOk;
		itrUIObjectButton m_pBtnCancel;
		itrUIObjectButton m_pBtnRetry;
		itrUIObjectButton m_pBtnCasual;
		itrUIObjectButton m_pBtnVeteran;
		itrUIObjectButton m_pBtnExpert;
		itrUIObjectButton m_pBtnKeepChanges;
		itrUIObjectButton m_pBtnDiscardChanges;
		/// <summary>
		/// Spinner created in createInstance rather than looked up from the layout, so ClearObjects
		/// leaves it in place; updateScreen starts it for POPUP_CONNECTING and releaseImages stops
		/// it.
		/// </summary>
		itrUIObjectActivityIndicator m_pActivity;

		/// <summary>
		/// Button positions as laid out, captured once in LoadData. Single-button layouts move OK
		/// to m_vVeteranPosition, and releaseImages moves OK and Cancel back to their own captured
		/// positions.
		/// </summary>
		Vector2	m_vOkPosition;
		Vector2	m_vCancelPosition;
		Vector2	m_vCasualPosition;
		Vector2	m_vVeteranPosition;
		Vector2	m_vExpertPosition;
		/// <summary>
		/// Title and description centers captured in LoadData, so releaseImages can undo the
		/// 25-unit title shift applied by the wide tutorial layouts.
		/// </summary>
		Vector2 m_vTitleTextPos;
		Vector2 m_vDescTextPos;
		/// <summary>
		/// Original size of the m_imgBg image; the tutorial layouts widen it by 50 and
		/// releaseImages sets it back to this size.
		/// </summary>
		Vector2 m_vBgSize;

		/// <summary>
		/// True between a completed LoadData and the next ClearObjects.
		/// </summary>
		public bool IsLoaded
		{
			get { return m_bLoaded; }
		}

		/// <summary>
		/// Handler for the OK button, registered in createInstance. It plays a sound, closes the
		/// popup, fires and clears the callback, then runs the action that matches the current
		/// popup type. The type is read after close and after the callback, so a callback that
		/// changes the popup's type also changes which case runs.
		/// </summary>
		public static void okPressed(object sender) 
		{
			// The sender must be a button whose parent is this popup view; any other sender makes
			// one of these casts throw InvalidCastException.
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			dcGenericPopupView pPopupView = (dcGenericPopupView)(pButton.getParent());
			
			// Confirming destructive or editor actions plays the forward sound; every other type,
			// including plain acknowledgements, plays the back sound.
			if(pPopupView.m_ePopupType == ePopupType.POPUP_DELETE_ZONE ||
				pPopupView.m_ePopupType == ePopupType.POPUP_DELETE_PROJECT ||
				pPopupView.m_ePopupType == ePopupType.POPUP_EDITOR_EXIT_NO_SAVE ||
				pPopupView.m_ePopupType == ePopupType.POPUP_EDITOR_SAVE_LEVEL ||
				pPopupView.m_ePopupType == ePopupType.POPUP_EDITOR_NEW_TEMPLATE ||
				pPopupView.m_ePopupType == ePopupType.POPUP_IPHONE_TUTORIAL_BASIC ||
				pPopupView.m_ePopupType == ePopupType.POPUP_IPHONE_TUTORIAL_LARGE ||
				pPopupView.m_ePopupType == ePopupType.POPUP_IPHONE_TUTORIAL_7A)
			{
				EngineManager.Instance.GetGameManager().soundMenuForward();
			}
			else
			{
				EngineManager.Instance.GetGameManager().soundMenuBack();
			}

			// Closing runs before any action, so physics input is back on and editor and HUD input
			// are reset before the cases below, some of which push another view.
			pPopupView.close();

			// Records whether a callback handled the press. Only the POPUP_FAILED and
			// POPUP_SUCCESS cases read it, and they call close again only when no callback was
			// set.
			Boolean bFromGame = false;
			if( pPopupView.m_pCallback != null )
			{
				pPopupView.m_pCallback.popupOkPressed();
				pPopupView.m_pCallback = null;
				bFromGame = true;
			}

			// Cases ending in return behave like break here, since nothing follows the switch.
			// Types not listed, such as the zone-unlocked notices, get nothing beyond the sound,
			// close and callback above.
			switch(pPopupView.m_ePopupType)
			{
				// The handicap notice has only an OK button in updateScreen, so acknowledging it
				// always restarts the current level.
				case ePopupType.POPUP_DIFFICULTY_CHANGED:
					syveTiaManager.getInstance().retryLevel();
					break;

				// Wipes saved progress, then refreshes both record views and the project select
				// screen so none of them keeps showing the old data; the selected zone is set to 1
				// before that screen redraws.
				case ePopupType.POPUP_CLEAR_DATA:
					{
						syveTiaManager.getInstance().ResetSaveData();
						
						syveTiaManager.getInstance().MyRecordsView.updateScreen();
						syveTiaManager.getInstance().RecordsView.updateScreen();
						
						syveTiaManager.getInstance().ProjectSelect.setZoneSelected(1);
						syveTiaManager.getInstance().ProjectSelect.updateScreen();
					}
					break;
                // Switches the audio option to in-game music, persists it immediately, then
                // redraws the options view to match.
                case ePopupType.POPUP_CONFIRM_CHANGE_AUDIO:
                    EngineManager.Instance.GetAudioManager().setSoundOption(itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME);
                    EngineManager.Instance.GetAudioManager().saveSoundOptions();
                    syveTiaManager.getInstance().OptionsView.updateScreen();
                    break;
                // Only the game mode changes here; no view is pushed or unloaded in this handler.
                case ePopupType.POPUP_CONFIRM_EXIT_GAMEPLAY:
                    syveTiaManager.getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_RETURNING_TO_PROJSELECT);
                    break;
				// The pause popup resumes physics only when the view underneath it was the physics
				// view or the rubble-check view; m_pLastView is inherited from the base view.
				// Pressing the device back button while this popup shows exits the app instead
				// (see onDeviceButtonBack).
				case ePopupType.POPUP_DEVICE_BACK_BUTTON_PRESSED:
					if( pPopupView.m_pLastView == PhysicsView.getInstance() ||
						pPopupView.m_pLastView == syveTiaManager.getInstance().CheckRubbleView )
					{
						syveTiaManager.getInstance().GetCommon().Paused = false;
						syveTiaManager.getInstance().ResumePhysics();
					}
					break;
				// Both tutorial prompts save the editor level and advance the tutorial state. The
				// welcome path advances the state a second time, while the start path advances
				// once and then loads the first template level.
				case ePopupType.POPUP_EDITOR_TUTORIAL_START:
				case ePopupType.POPUP_EDITOR_TUTORIAL_WELCOME:
					{
						syveTiaManager.getInstance().LevelEditor.Save(true);
						syveTiaManager.getInstance().LevelEditor.changeTutorialState();
						
						if( pPopupView.m_ePopupType == ePopupType.POPUP_EDITOR_TUTORIAL_WELCOME )
						{
							syveTiaManager.getInstance().LevelEditor.changeTutorialState();
						}
						else
						{
							syveTiaManager.getInstance().LevelEditor.LoadNewTemplateLevel(elvevioHash.hashValue("template_a_1.phys"));
						}
					}
					break;
					
				// Advances the tutorial only from its WELCOME or END state, turning painting on at
				// that point; from any other state only the tutorial timer is reset. A null editor
				// skips both steps.
				case ePopupType.POPUP_IPHONE_TUTORIAL_BASIC:
					{
						dcLevelEditor pEditor = syveTiaManager.getInstance().LevelEditor;

						if( pEditor != null )
						{
							if( pEditor.getTutorialState() == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_WELCOME ||
								pEditor.getTutorialState() == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_END )
							{
								pEditor.changeTutorialState();
								syveTiaManager.getInstance().PaintActive = true;
							}
						}
					
						if( pEditor != null )
						{
							pEditor.resetTutorialTime();
						}
					}
					break;
					
				// Same pattern as the basic tutorial, but only the END state advances; the timer
				// is reset whenever an editor exists.
				case ePopupType.POPUP_IPHONE_TUTORIAL_LARGE:
					if( syveTiaManager.getInstance().LevelEditor != null )
					{
						if(syveTiaManager.getInstance().LevelEditor.getTutorialState() == dcLevelEditor.eEditorTutorialState.TUTORIAL_STATE_END)
						{
							syveTiaManager.getInstance().LevelEditor.changeTutorialState();
							syveTiaManager.getInstance().PaintActive = true;
						}
						
						syveTiaManager.getInstance().LevelEditor.resetTutorialTime();
					}
					break;
				// Only restarts the tutorial timer, and only when an editor exists.
				case ePopupType.POPUP_IPHONE_TUTORIAL_7A:
					if( syveTiaManager.getInstance().LevelEditor != null )
					{
						syveTiaManager.getInstance().LevelEditor.resetTutorialTime();
					}
					break;
				// Starts a test run of the edited level. The game mode switches to TEST and the
				// level is reset before the selection and camera are cleared, and the temporary
				// save and SetupLoadedLevel come last, after all of that state has been reset.
				case ePopupType.POPUP_EDITOR_TEST:
					{
						syveTiaManager kGameMgr = syveTiaManager.getInstance();
						dcCommon kCommon = kGameMgr.GetCommon();

						//change state to testing level and reset physics objects in level
						kGameMgr.setGameMode( syveTiaManager.eGameMode.GAME_MODE_TEST );
						kGameMgr.Reset();
						// Turns LoadBombPos off before the level is set up again below.
						kCommon.LoadBombPos = false;

						//unselect all frames
						if( kGameMgr.SelectedFrame != null )
						{
							kGameMgr.SelectedFrame.ChangeUnSelected();
							kGameMgr.HideEdges();
						}
						// SelectedFrame and LeSelectedBody are cleared whether or not a frame was
						// selected; the frame is only unselected and the edges hidden when one
						// exists.
						kGameMgr.SelectedFrame = null;
						kGameMgr.LeSelectedBody = null;

						//revert to default camera zoom and position
						PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_fCameraZoom = kCommon.LevelDefaultZoom;
						PhysicsView.getInstance().m_pCurrentLevel.GetCamera().m_vCameraOffset = kCommon.CameraDefaultOffset;

						//save temporary level and load it
						kGameMgr.LevelEditor.Save( true );
						kGameMgr.SetupLoadedLevel();
					}
					return;
				
				// Replaces the level with the template chosen in the template view. ResetTemplate
				// is raised and the current frames are backed up before the new template loads.
				case ePopupType.POPUP_EDITOR_NEW_TEMPLATE:
					{
						uint templateID = syveTiaManager.getInstance().ChooseTemplateView.getSelectedTemplate();
						syveTiaManager.getInstance().ResetTemplate = true;
						syveTiaManager.getInstance().LevelEditor.BackupFrameInfo();
						syveTiaManager.getInstance().LevelEditor.LoadNewTemplateLevel( templateID );						
					}
					break;

				// The deletion itself is done by the project select screen; this popup only
				// supplies the confirmation.
				case ePopupType.POPUP_DELETE_ZONE:
					syveTiaManager.getInstance().ProjectSelect.deleteZone();
					return;

				case ePopupType.POPUP_DELETE_PROJECT:
					syveTiaManager.getInstance().ProjectSelect.deleteProject();
					return;
					
				// Confirms leaving the editor with changes kept. Trial mode diverts to the upgrade
				// popup without saving. In test mode the test score is stored and the level
				// restarted in TEST_SAVE mode. Otherwise the temporary file is removed, the score
				// is set to 0, the level is saved and prepared for a screenshot, and the
				// create-a-level achievement is awarded.
				case ePopupType.POPUP_EDITOR_SAVE_LEVEL:
					{
						//clean up any existing bomb pos data...not needed when user saves (rounding to 2 digits)
						if( syveTiaManager.getInstance().GetCommon().canUseSavedBombPos() == true )
						{
							Implode.FileIO.remove( "ImplodeBombPosData.dat" );
						}
						
						//save user data
						if( MainApp.getInstance.IsTrialMode()  )
						{
							// Reuses the shared popup instance from the game manager and pushes it
							// with the trial save prompt; the return below skips every save step.
							Implode.dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
							if( pGenericPopupView != null )
							{
								pGenericPopupView.setPopupType( Implode.ePopupType.POPUP_TRIAL_EDITOR_SAVE_SUBMIT );
								Implode.ViewManager.getInstance().pushView( pGenericPopupView, false );
							}
							return;
						}
						else if( syveTiaManager.getInstance().GameMode == syveTiaManager.eGameMode.GAME_MODE_TEST )
						{
							// CurrentCustomZone and CurrentCustomLevelId are 1-based, hence the
							// -1: zone 2, level 3 stores the score at zone index 1, level index 2.
							// The returned zone is used directly, so it must exist.
							dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone( syveTiaManager.getInstance().GetCommon().CurrentCustomZone-1 );
							pZone.setLevelScore( syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId-1, syveTiaManager.getInstance().GetCommon().LevelScore );
							// retryLevel runs before the mode becomes TEST_SAVE, so the restart is
							// issued while the mode is still TEST.
							syveTiaManager.getInstance().retryLevel();
							syveTiaManager.getInstance().setGameMode( syveTiaManager.eGameMode.GAME_MODE_TEST_SAVE );
						}
						else
						{
							//remove temporary level
							FileIO.remove( "editorTemp.phys" );

							dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone( syveTiaManager.getInstance().GetCommon().CurrentCustomZone-1 );
							// A fresh save stores 0 as the level's score before the level is
							// saved, so no test score from earlier remains attached to it.
							pZone.setLevelScore( syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId-1, 0 );
							syveTiaManager.getInstance().LevelEditor.Save();
							syveTiaManager.getInstance().LevelEditor.setupForScreenshot();
							
							syveTiaManager.getInstance().getAchievementMgr().awardAchievement(dcAchievementManager.eAchievement.ACHV_CREATE_A_LEVEL);							
						}
					}
					break;
					
				case ePopupType.POPUP_EDITOR_EXIT_NO_SAVE:
					{
						// Discards the editor session. The path is EditorLevels, the zone
						// directory and the level name joined with backslashes; if no file exists
						// there, the level's entry is removed from the zone, and a level whose
						// file exists keeps its entry and file.
						dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone( syveTiaManager.getInstance().GetCommon().CurrentCustomZone-1 );
		                
						//delete the level if it wasn't saved
						string fullPath = "EditorLevels";
						fullPath += "\\" + pZone.getDirectoryName();
						fullPath += "\\" + pZone.getLevelName( syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId-1 );
						if( !FileIO.fileExists( fullPath ) )
						{
							pZone.removeLevel( syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId-1 );
						}

						// Leaves the editor: normal mode, not in game, and level unloaded. The
						// project select screen is switched to the custom list before it is
						// pushed, so it opens on that list.
						syveTiaManager.getInstance().setGameMode( syveTiaManager.eGameMode.GAME_MODE_NORMAL );
						syveTiaManager.getInstance().InGame = false;
						syveTiaManager.getInstance().unloadLevel();
						
						syveTiaManager.getInstance().ProjectSelect.switchToCustomList();
						ViewManager.getInstance().pushView( syveTiaManager.getInstance().ProjectSelect, true );
                        
						// The saved bomb positions and the temporary editor level are removed only
						// after the project select view has been pushed.
						if( syveTiaManager.getInstance().GetCommon().canUseSavedBombPos() == true )
						{
							Implode.FileIO.remove( "ImplodeBombPosData.dat" );
						}
						
						//remove temporary level
						FileIO.remove( "editorTemp.phys" );
					}
					break;
				
				// Removes every placed bomb through the shared common state; pressing Cancel on
				// this popup leaves them in place.
				case ePopupType.POPUP_REMOVE_BOMBS:
					//do remove all bombs
					syveTiaManager.getInstance().GetCommon().removePlacedBombs();
					break;
					
				// When a callback exists it has already handled the press, so these cases add
				// nothing; without a callback, close is called again.
				case ePopupType.POPUP_FAILED:
                    if (!bFromGame)
                    {
                        pPopupView.close();
                    }
                    break;
                case ePopupType.POPUP_SUCCESS:
                    if (!bFromGame)
                    {
                        pPopupView.close();
                    }
                    break;
				// All three trial prompts open the marketplace when OK, titled as the upgrade
				// button in updateScreen, is pressed.
				case ePopupType.POPUP_TRIAL_FEATURE_NOT_AVAILABLE:		// fall through the cases
				case ePopupType.POPUP_TRIAL_UPSELL:
				case ePopupType.POPUP_TRIAL_EDITOR_SAVE_SUBMIT:
					{
						MainApp.getInstance.ShowMarketplace();
					}
					break;
				
				// Opens the platform sign-in UI.
				case ePopupType.POPUP_NOT_LOGGED_IN:
					MainApp.getInstance.ShowSignIn();
					break;
					
				// Restores the options view to its defaults.
				case ePopupType.POPUP_RESET_OPTIONS:
					{
						syveTiaManager.getInstance().OptionsView.resetToDefault();
					}
					break;
				// These acknowledgement-only types need nothing beyond the sound, close and
				// callback at the top of the handler.
				case ePopupType.POPUP_EDITOR_TEST_INVALID_PASSLINE:				// fall through
				case ePopupType.POPUP_EDITOR_TEST_NOT_ENOUGH_FRAMES:			// fall through
				case ePopupType.POPUP_EDITOR_TEST_NOT_ENOUGH_CONCRETE:			// fall through
				case ePopupType.POPUP_EDITOR_TEST_INVALID_BOMBS:				// fall through
				case ePopupType.POPUP_EDITOR_SAVE_INVALID_PASSLINE:				// fall through
				case ePopupType.POPUP_EDITOR_SAVE_NOT_ENOUGH_FRAMES:			// fall through
				case ePopupType.POPUP_EDITOR_SAVE_NOT_ENOUGH_CONCRETE:			// fall through
				case ePopupType.POPUP_EDITOR_SAVE_INVALID_BOMBS:				// fall through
				case ePopupType.POPUP_CONNECTING:								// fall through
				case ePopupType.POPUP_UPLOAD_RENAME_ZONE:						// fall through
				case ePopupType.POPUP_UPLOAD_SUBMIT_SUCCESS:					// fall through
				case ePopupType.POPUP_UPLOAD_SUBMIT_CONFIRM:					// fall through
				case ePopupType.POPUP_CANT_CONNECT:								// fall through
				case ePopupType.POPUP_CANT_SUBMIT:								// fall through
				case ePopupType.POPUP_LOGIN_FAILED:								// fall through
				case ePopupType.POPUP_REMINDER_TRASHCAN:						// fall through
				case ePopupType.POPUP_EDITOR_MENU:								// fall through
				case ePopupType.POPUP_EDITOR_MAX_FRAMES:						// fall through
				case ePopupType.POPUP_UNKNOWN_ERROR:							// fall through
				default:
					break;
			}

		}	

		/// <summary>
		/// Handler for the Cancel button, following the same order as okPressed: sound, close, then
		/// the cancel callback, which is cleared after use. Only two types do more than that.
		/// </summary>
		public static void cancelPressed(object sender) 
		{
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			dcGenericPopupView pPopupView = (dcGenericPopupView)(pButton.getParent());

			// The test and editor-menu popups play a different back sound from every other type.
			if( pPopupView.m_ePopupType == ePopupType.POPUP_EDITOR_TEST ||
				pPopupView.m_ePopupType == ePopupType.POPUP_EDITOR_MENU )
			{
				EngineManager.Instance.GetGameManager().soundMenuBack2();
			}
			else
			{
				EngineManager.Instance.GetGameManager().soundMenuBack();
			}

			pPopupView.close();
			if( pPopupView.m_pCallback != null )
			{
				pPopupView.m_pCallback.popupCancelPressed();
				pPopupView.m_pCallback = null;
			}
			
			// Backing out of the keep-changes prompt during a test run shows the cleared view
			// again; outside test mode nothing is pushed.
			if( pPopupView.m_ePopupType == ePopupType.POPUP_EDITOR_SAVE_LEVEL )
			{
				if( syveTiaManager.getInstance().GameMode == syveTiaManager.eGameMode.GAME_MODE_TEST )
				{
					ViewManager.getInstance().pushView( syveTiaManager.getInstance().ClearedView, true );
				}
			}
			else if( pPopupView.m_ePopupType == ePopupType.POPUP_TRIAL_EDITOR_SAVE_SUBMIT )
			{
				// Declining the trial upgrade while editing: if the editor tutorial is pending,
				// the flag is cleared so this happens once, and this same popup is reused as the
				// tutorial welcome prompt. Otherwise an active tutorial just advances one step.
				if( syveTiaManager.getInstance().ShowEditorTutorial == true && syveTiaManager.getInstance().LevelEditor.ShowTutorial == true )
				{
					syveTiaManager.getInstance().ShowEditorTutorial = false;
					pPopupView.setPopupType( ePopupType.POPUP_EDITOR_TUTORIAL_WELCOME );
					// setPopupType also records POPUP_TRIAL_EDITOR_SAVE_SUBMIT as the last type
					// before the popup is pushed again.
					ViewManager.getInstance().pushView( pPopupView, true );
				}
				else if( syveTiaManager.getInstance().LevelEditor.isTutorialActive() )
				{
					syveTiaManager.getInstance().LevelEditor.changeTutorialState();
				}
			}

		}	

		/// <summary>
		/// The difficulty handlers share one sequence: store the difficulty, play the back sound,
		/// close the popup, save game data, then load the level selected in project select. The
		/// difficulty is set before SaveGameData and before the level loads, so both see the new
		/// choice.
		/// </summary>
		public static void casualPressed(object sender) 
		{
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			// The popup is cast only to the base view; close is virtual, so the popup's own close
			// override still runs.
			itrBaseView pPopupView = (itrBaseView)(pButton.getParent());
			
			syveTiaManager.getInstance().GetCommon().Difficulty = dcCommon.eDifficulty.DIFFICULTY_CASUAL;
			EngineManager.Instance.GetGameManager().soundMenuBack();
			pPopupView.close();
			
			//setup difficulty stuff
			syveTiaManager.getInstance().SaveGameData();

			syveTiaManager.getInstance().ProjectSelect.loadSelectedLevel();

		}	
		
		/// <summary>
		/// Same sequence as casualPressed, with the veteran difficulty.
		/// </summary>
		public static void veteranPressed(object sender) 
		{
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			itrBaseView pPopupView = (itrBaseView)(pButton.getParent());
			
			syveTiaManager.getInstance().GetCommon().Difficulty = dcCommon.eDifficulty.DIFFICULTY_VETERAN;
			EngineManager.Instance.GetGameManager().soundMenuBack();
			pPopupView.close();

			//setup difficulty stuff
			syveTiaManager.getInstance().SaveGameData();
	
			syveTiaManager.getInstance().ProjectSelect.loadSelectedLevel();

		}	

		/// <summary>
		/// Same sequence as casualPressed, with the expert difficulty.
		/// </summary>
		public static void expertPressed(object sender) 
		{
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			itrBaseView pPopupView = (itrBaseView)(pButton.getParent());
			
			syveTiaManager.getInstance().GetCommon().Difficulty = dcCommon.eDifficulty.DIFFICULTY_EXPERT;
			EngineManager.Instance.GetGameManager().soundMenuBack();
			pPopupView.close();
			
			//setup difficulty stuff
			syveTiaManager.getInstance().SaveGameData();

			syveTiaManager.getInstance().ProjectSelect.loadSelectedLevel();
		}	

		/// <summary>
		/// Plays the back sound and closes; no game state changes here.
		/// </summary>
		public static void retryPressed(object sender) 
		{
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			itrBaseView pPopupView = (itrBaseView)(pButton.getParent());
			syveTiaManager.getInstance().soundMenuBack();
			pPopupView.close();
		}

		/// <summary>
		/// Handler for Keep Changes in the editor exit menu. After closing the menu, it either
		/// sends trial users to the upgrade prompt or validates the level and shows the error popup
		/// for the first failing check, or the save confirmation if all checks pass. The checks
		/// stop at the first failure, so a level with no frames reports only that, even if its pass
		/// line is also out of range.
		/// </summary>
		public static void keepChangesPressed(object sender) 
		{
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			itrBaseView pPopupView = (itrBaseView)(pButton.getParent());
			syveTiaManager.getInstance().soundMenuForward();
			pPopupView.close();
			
			// Trial users are sent to the upgrade prompt before any validation, and the level is
			// not saved.
			if( MainApp.getInstance.IsTrialMode()  )
			{
				Implode.dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
				if( pGenericPopupView != null )
				{
					pGenericPopupView.setPopupType( Implode.ePopupType.POPUP_TRIAL_EDITOR_SAVE_SUBMIT );
					Implode.ViewManager.getInstance().pushView( pGenericPopupView, false );
				}
				return;
			}

			// The level editor is used directly, so it must exist when the exit menu is shown.
			dcLevelEditor pLE = syveTiaManager.getInstance().LevelEditor;
			if( pLE.GetFrameCount() < 1 )
			{
				syveTiaManager.getInstance().GenericPopupView.setPopupType( ePopupType.POPUP_EDITOR_SAVE_NOT_ENOUGH_FRAMES );
				ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
				return;
			}
			else if( pLE.getBombType1() == pLE.getBombType2() &&
					 pLE.getBombCount2() > 0 )
			{
				// Fails when both bomb slots hold the same bomb type while the second slot has
				// bombs; equal types with a second count of 0 pass.
				syveTiaManager.getInstance().GenericPopupView.setPopupType( ePopupType.POPUP_EDITOR_SAVE_INVALID_BOMBS );
				ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
				return;			
			}
			else if( pLE.getConcreteFrameCount() < 1 )
			{
				// At least one concrete frame is required.
				syveTiaManager.getInstance().GenericPopupView.setPopupType( ePopupType.POPUP_EDITOR_SAVE_NOT_ENOUGH_CONCRETE );
				ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
				return;
			}
			else if( pLE.getPassHeight() < 8.0f || pLE.getPassHeight() > (pLE.getBuildingHeight()-7.0f) )
			{
				// The pass height must lie in [8, building height - 7], with both bounds
				// inclusive. For a building height of 30 the valid range is 8 to 23, so 8 and 23
				// pass while 7.5 and 23.5 fail.
				syveTiaManager.getInstance().GenericPopupView.setPopupType( ePopupType.POPUP_EDITOR_SAVE_INVALID_PASSLINE );
				ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
				return;
			}
			else if( !syveTiaManager.getInstance().GetCommon().overlapTest() )
			{
				// A failed overlap test reuses the generic POPUP_FAILED layout. updateScreen's
				// FAILED case sets only the title and the OK button, so the overlap description
				// set here is what shows.
				syveTiaManager.getInstance().GenericPopupView.setPopupType( Implode.ePopupType.POPUP_FAILED );
				syveTiaManager.getInstance().GenericPopupView.setDescriptionText( EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_TOO_MANY_OVERLAPS) );
				ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
				return;
			}
			else
			{
				// All checks passed. The save confirmation is pushed first, and its description is
				// filled in afterwards with either the replace text or the new-project text; the
				// POPUP_EDITOR_SAVE_LEVEL case of updateScreen sets no description that would
				// compete with it.
				syveTiaManager.getInstance().GenericPopupView.setPopupType( ePopupType.POPUP_EDITOR_SAVE_LEVEL );
				ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
				// Zone and level ids are 1-based, hence the -1. The path built below is the same
				// one okPressed checks for POPUP_EDITOR_EXIT_NO_SAVE.
				dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone( syveTiaManager.getInstance().GetCommon().CurrentCustomZone-1 );

				//
				// check if level filename already exists
				//

				string filename = "EditorLevels";
				filename += "\\" + pZone.getDirectoryName();
				filename += "\\" + pZone.getLevelName( syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId-1 );

				bool bFileExists = FileIO.fileExists( filename );

				if( bFileExists )
					syveTiaManager.getInstance().GenericPopupView.setDescriptionText( EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_SAVE_REPLACE_OLD) );
				else
					syveTiaManager.getInstance().GenericPopupView.setDescriptionText( EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_SAVE_NEW_PROJECT) );
			}

		}	

		/// <summary>
		/// Closes the editor menu and asks for confirmation; the level is only discarded if OK is
		/// then pressed on POPUP_EDITOR_EXIT_NO_SAVE.
		/// </summary>
		public static void discardChangesPressed(object sender) 
		{
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			itrBaseView pPopupView = (itrBaseView)(pButton.getParent());
			syveTiaManager.getInstance().soundMenuForward();
			pPopupView.close();
			syveTiaManager.getInstance().GenericPopupView.setPopupType( ePopupType.POPUP_EDITOR_EXIT_NO_SAVE );
			ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
		}	
		
		/// <summary>
		/// Builds the popup instance. It registers the eight static handlers, creates the activity
		/// indicator, loads the UI layout, and starts with POPUP_NONE, which updateScreen's default
		/// case leaves unchanged.
		/// </summary>
		public static dcGenericPopupView createInstance()
		{
			dcGenericPopupView pScreen = new dcGenericPopupView();

			if(pScreen == null)
			{
				return null;
			}

			// Each handler is stored under the hash of its name string, so changing a string here
			// changes the key the handler is found under.
			pScreen.setFunction( new FUNC_PTR(dcGenericPopupView.okPressed), elvevioHash.hashValue("okPressed") );
			pScreen.setFunction( new FUNC_PTR(dcGenericPopupView.cancelPressed), elvevioHash.hashValue("cancelPressed") );
			pScreen.setFunction( new FUNC_PTR(dcGenericPopupView.casualPressed), elvevioHash.hashValue("casualPressed") );
			pScreen.setFunction( new FUNC_PTR(dcGenericPopupView.veteranPressed), elvevioHash.hashValue("veteranPressed") );
			pScreen.setFunction( new FUNC_PTR(dcGenericPopupView.expertPressed), elvevioHash.hashValue("expertPressed") );
			pScreen.setFunction( new FUNC_PTR(dcGenericPopupView.retryPressed), elvevioHash.hashValue("retryPressed") );
			pScreen.setFunction( new FUNC_PTR(dcGenericPopupView.keepChangesPressed), elvevioHash.hashValue("keepChangesPressed") );
			pScreen.setFunction( new FUNC_PTR(dcGenericPopupView.discardChangesPressed), elvevioHash.hashValue("discardChangesPressed") );
			
			// The 50 by 50 indicator is placed using half the screen width minus 40 and half the
			// screen height, with this view as its parent; PushCommonElementsFront draws it above
			// the popup's other elements.
			pScreen.m_pActivity = itrUIObjectActivityIndicator.createInstance( 
				new Vector2(50, 50),
				new Vector2(MainApp.getInstance.getActualScreenWidthHalf()-40, MainApp.getInstance.getActualScreenHeightHalf()),
				pScreen );
			pScreen.m_pActivity.setImage( EngineManager.Instance.getImage( SpriteConstants.SP_SETID( 5120 ) ), AnimationConstants.ANI_SETID( AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY ), AnimationConstants.ANI_ANIMID( AnimationConstants.ANIM_ACTIVITY_INDICATOR_ACTIVITY ), true );
		
			syveTiaManager.getInstance().LoadHudView(pScreen, EngineManager.Instance.getUiConfigFilename( 9 ) );
						
			pScreen.m_ePopupType = ePopupType.POPUP_NONE;
			pScreen.m_eLastPopupType = ePopupType.POPUP_NONE;

			return pScreen;
		}

		/// <summary>
		/// Adds nothing to the base rendering.
		/// </summary>
		public override void Render()
		{
			base.Render();
		}
			
		/// <summary>
		/// Drops the cached widget references and clears m_bLoaded so the next LoadData looks them
		/// up again; the activity indicator and the cached positions and sizes are kept.
		/// </summary>
		public override void ClearObjects()
		{
			base.ClearObjects();
			
			m_pTxtTitle = null;
			m_pTxtDescription = null;
			m_pTxtDesc7A = null;
			m_pTxtDesc7A_2 = null;
			m_pBtnOk = null;
			m_pBtnCancel = null;
			m_pBtnRetry = null;
			m_pBtnCasual = null;
			m_pBtnVeteran = null;
			m_pBtnExpert = null;
			m_pImgBlackBg = null;
			m_pBtnKeepChanges = null;
			m_pBtnDiscardChanges = null;

			m_bLoaded = false;
		}
		/// <summary>
		/// Loads the layout once, caches every widget this view uses by hashed name, records the
		/// baseline positions and sizes, sets default titles and hides everything type-specific.
		/// The OK, Cancel, Retry, difficulty, keep and discard buttons, the title and description
		/// texts and m_imgBg are dereferenced directly, so the layout must contain them; the 7A
		/// texts, the tutorial image and the end-cap labels are null-checked here.
		/// </summary>
		public override void LoadData(FileIO pFile)
		{
			if( m_bLoaded == true )
			{
				return;
			}					

			base.LoadData(pFile);
			
			m_pTxtTitle = getTextByName(elvevioHash.hashValue("m_txtTitle"));
			m_pTxtDescription = getTextByName( elvevioHash.hashValue("m_txtDescription") );
			m_pTxtDesc7A = getTextByName( elvevioHash.hashValue("m_txtDesc7A") );
			m_pTxtDesc7A_2 = getTextByName( elvevioHash.hashValue("m_txtDesc7A_2") );
			m_pBtnOk = getButtonByName( elvevioHash.hashValue("m_btOk") );
			m_pBtnCancel = getButtonByName( elvevioHash.hashValue("m_btCancel") );
			m_pBtnRetry = getButtonByName( elvevioHash.hashValue("m_btRetry") );
            m_pBtnCasual = getButtonByName( elvevioHash.hashValue("m_btCasual") );
			m_pBtnVeteran = getButtonByName( elvevioHash.hashValue("m_btVeteran") );
			m_pBtnExpert = getButtonByName( elvevioHash.hashValue("m_btExpert") );
			m_pBtnKeepChanges = getButtonByName( elvevioHash.hashValue("m_btKeepChanges") );
			m_pBtnDiscardChanges = getButtonByName( elvevioHash.hashValue("m_btDiscardChanges") );
			m_pImgBlackBg = getImageByName( elvevioHash.hashValue("m_imgBlackBg") );
			
			// These baselines are written only here, so releaseImages can always return the layout
			// to its as-loaded state, whatever updateScreen changed.
			m_vOkPosition		= m_pBtnOk.getPosition();
			m_vCancelPosition	= m_pBtnCancel.getPosition();
            m_vCasualPosition   = m_pBtnCasual.getPosition();
            m_vVeteranPosition  = m_pBtnVeteran.getPosition();
            m_vExpertPosition   = m_pBtnExpert.getPosition();
			m_vTitleTextPos		= m_pTxtTitle.getPosition();
			m_vDescTextPos		= m_pTxtDescription.getPosition();
			m_vBgSize			= getImageByName( elvevioHash.hashValue("m_imgBg") ).getDimensions();
			
			// Default button titles. Several types overwrite them in updateScreen, and
			// releaseImages puts back only the OK and Cancel titles.
			m_pBtnOk.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_CONFIRM ) );
			m_pBtnCancel.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_CANCEL ) );
            m_pBtnCasual.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_CASUAL ) );
            m_pBtnVeteran.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_VETERAN ) );
            m_pBtnExpert.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_EXPERT ) );
			m_pBtnRetry.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_RETRY ) );
			m_pBtnKeepChanges.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_EDITOR_EXIT_KEEP_CHANGES ) );
			m_pBtnDiscardChanges.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_EDITOR_EXIT_DISCARD_CHANGES ) );

			// The title and description start empty so no layout text shows before a type fills
			// them.
			m_pTxtDescription.setText( null );
			m_pTxtTitle.setText(null);
			
			if( m_pTxtDesc7A != null )
			{
				m_pTxtDesc7A.setHidden( true );
			}	
			if( m_pTxtDesc7A_2 != null )
			{
				m_pTxtDesc7A_2.setHidden( true );
				// Shifts the second 7A text 5 units right; the m_bLoaded guard keeps this shift
				// from accumulating across repeated LoadData calls.
				m_pTxtDesc7A_2.setCenter( m_pTxtDesc7A_2.getCenter().X+5, m_pTxtDesc7A_2.getCenter().Y );
			}			
			itrUIObjectImage pImageTutorialScreen7A = getImageByName( elvevioHash.hashValue("m_imgTutorial7A") );
			if( pImageTutorialScreen7A != null )
			{
				pImageTutorialScreen7A.setHidden( true );
				pImageTutorialScreen7A.setImage( null, 255, 255 );
			}
			// The three tutorial labels get their strings only here and are shown only by the 7A
			// layout; the same variable is reused for each lookup.
			itrUIObjectText pTextEndCaps = getTextByName( elvevioHash.hashValue("m_txtEndCaps") );
			if( pTextEndCaps != null )
			{
				pTextEndCaps.setHidden( true );
				pTextEndCaps.setText( EngineManager.Instance.GetString( TextConstants.TEXT_TUTORIAL_ENDCAP_BTNS ) );
			}			
			pTextEndCaps = getTextByName( elvevioHash.hashValue("m_txtMaterial") );
			if( pTextEndCaps != null )
			{
				pTextEndCaps.setHidden( true );
				pTextEndCaps.setText( EngineManager.Instance.GetString( TextConstants.TEXT_TUTORIAL_MATERIAL_BTNS ) );
			}			
			pTextEndCaps = getTextByName( elvevioHash.hashValue("m_txtDuplicate") );
			if( pTextEndCaps != null )
			{
				pTextEndCaps.setHidden( true );
				pTextEndCaps.setText( EngineManager.Instance.GetString( TextConstants.TEXT_TUTORIAL_DUPLICATE_BLOCK ) );
			}
			
			// Every button starts hidden so updateScreen only has to reveal what a type needs.
			m_pBtnOk.setHidden( true );
			m_pBtnCancel.setHidden( true );
            m_pBtnCasual.setHidden(true);
            m_pBtnVeteran.setHidden(true);
            m_pBtnExpert.setHidden(true);
			m_pBtnRetry.setHidden( true );
			m_pBtnKeepChanges.setHidden( true );
			m_pBtnDiscardChanges.setHidden( true );

			m_bLoaded = true;
		}
		/// <summary>
		/// Keeps the activity indicator drawn above the popup's other elements.
		/// </summary>
		public override void PushCommonElementsFront()
		{
			PushViewRender( m_pActivity );
		}
		
		/// <summary>
		/// Runs updateScreen after clearing HUD input and turning physics input off. Physics input
		/// stays off while the popup is up, until close turns it back on.
		/// </summary>
		public override void initImages()
		{
			base.initImages();
			syveTiaManager.getInstance().GetHudView().ResetInput();
			PhysicsView.getInstance().PhysInput = false;
			updateScreen();
		}
		
		/// <summary>
		/// Undoes everything updateScreen may have changed and returns the view to the baseline
		/// recorded in LoadData: buttons hidden, default OK and Cancel titles, captured positions
		/// and sizes, empty texts, tutorial extras hidden and the spinner stopped.
		/// </summary>
		public override void releaseImages()
		{
			base.releaseImages();

			// The fade is made visible again in case hideBackgroundFade hid it.
			m_pImgBlackBg.setHidden( false );
			m_pBtnOk.setHidden( true );
			m_pBtnCancel.setHidden( true );
            m_pBtnCasual.setHidden(true);
            m_pBtnVeteran.setHidden(true);
            m_pBtnExpert.setHidden(true);
			m_pBtnRetry.setHidden( true );
			m_pBtnKeepChanges.setHidden( true );
			m_pBtnDiscardChanges.setHidden( true );
			
			m_pBtnOk.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_CONFIRM ) );
			m_pBtnCancel.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_CANCEL ) );
			
			// Gives Cancel the OK button's size again, undoing the POPUP_EDITOR_MENU layout that
			// sizes it like the discard button.
			m_pBtnCancel.setFrame( m_pBtnOk.getDimensions().X, m_pBtnOk.getDimensions().Y );
			m_pBtnOk.setPosition( m_vOkPosition );
			m_pBtnCancel.setPosition( m_vCancelPosition );
			// Moves both texts back to their loaded centers, undoing the 25-unit title shift of
			// the wide tutorial layouts.
			m_pTxtTitle.setCenter( m_vTitleTextPos.X, m_vTitleTextPos.Y );
			m_pTxtDescription.setCenter( m_vDescTextPos.X, m_vDescTextPos.Y );

			m_pTxtTitle.setText(null);
			m_pTxtDescription.setText(null);
			
			// Restores the background to its loaded size after the 50-unit widening used by the
			// tutorial layouts.
			itrUIObjectImage pBackgroundImage = getImageByName( elvevioHash.hashValue("m_imgBg") );
			if( pBackgroundImage != null )
			{
				pBackgroundImage.setFrame( m_vBgSize.X, m_vBgSize.Y );
			}		

			m_pTxtTitle.setText(null);

			itrUIObjectImage pImageTutorialScreen7A = getImageByName( elvevioHash.hashValue("m_imgTutorial7A") );
			if( pImageTutorialScreen7A != null )
			{
				pImageTutorialScreen7A.setHidden( true );
				pImageTutorialScreen7A.setImage( null, 255, 255 );
			}		
			itrUIObjectText pTextEndCaps = getTextByName( elvevioHash.hashValue("m_txtEndCaps") );
			if( pTextEndCaps != null )
			{
				pTextEndCaps.setHidden( true );
			}
			pTextEndCaps = getTextByName( elvevioHash.hashValue("m_txtMaterial") );
			if( pTextEndCaps != null )
			{
				pTextEndCaps.setHidden( true );
			}	
			pTextEndCaps = getTextByName( elvevioHash.hashValue("m_txtDuplicate") );
			if( pTextEndCaps != null )
			{
				pTextEndCaps.setHidden( true );
			}	
			m_pTxtDesc7A.setHidden( true );
			m_pTxtDesc7A_2.setHidden( true );
			
			// Stops the spinner started by the POPUP_CONNECTING layout.
			m_pActivity.stopAnimating();
		}	
	
		
		/// <summary>
		/// Every handler closes the popup through here. Physics input, turned off in initImages, is
		/// turned back on, editor variables and HUD input are reset, and then the base view closes.
		/// </summary>
		public override void close()
		{
			PhysicsView.getInstance().PhysInput = true;

			syveTiaManager.getInstance().ResetEditorVars();
			syveTiaManager.getInstance().GetHudView().ResetInput();
			base.close();
		}
		
		/// <summary>
		/// Device back button. The choose-difficulty popup closes without a choice and sets
		/// ShowChooseDifficulty, the editor menu acts as Back, and the pause popup exits the app.
		/// Other types press Cancel when it is visible next to OK, or OK when it is alone; when OK
		/// is hidden the press is ignored, and the POPUP_CONNECTING layout never reveals OK.
		/// </summary>
		public override void onDeviceButtonBack()
		{
			switch( m_ePopupType )
			{
				case ePopupType.POPUP_CHOOSE_DIFFICULTY:
					syveTiaManager.getInstance().ShowChooseDifficulty = true;
					close();
					break;
				case ePopupType.POPUP_EDITOR_MENU:
					// Passing the popup's own cancel button keeps the sender-to-parent casts in
					// cancelPressed valid.
					cancelPressed( m_pBtnCancel );
					break;
				case ePopupType.POPUP_DEVICE_BACK_BUTTON_PRESSED:
					{
						MainApp.getInstance.Exit();
					}
					break;
				default:
					{
						// Cancel is only considered when OK is visible; a popup with only Cancel
						// visible, such as the editor menu, is handled by its own case above.
						if( !m_pBtnOk.getHidden() )
						{
							if( !m_pBtnCancel.getHidden() )
							{
								cancelPressed( m_pBtnCancel );
							}
							else
							{
								okPressed( m_pBtnOk );
							}
						}
					}
					break;
			}
		}
		
	/// <summary>
	/// Configures the view for m_ePopupType by showing buttons, placing OK and Cancel and setting
	/// titles and strings. It changes only what a type needs and relies on LoadData or
	/// releaseImages having reset the rest, and types that leave the title or description alone
	/// expect the caller to set them through setTitle or setDescriptionText. Two-button types keep
	/// OK and Cancel at their own positions; single-button types move OK to the Veteran button's
	/// slot.
	/// </summary>
	private void updateScreen()
	{	
        switch( m_ePopupType )
        {
			case ePopupType.POPUP_CONFIRM_CHANGE_AUDIO:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_SWITCH_AUDIO_GAME_TTL));
                m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_CONFIRM_SWITCH_AUDIO_GAME));
                break;
            // Single-button layout: Cancel hidden and OK moved to the Veteran slot. Most
            // acknowledgement types below repeat this pattern with their own strings.
            case ePopupType.POPUP_CONNECTION_FAILED:
                m_pBtnOk.setHidden(false);
                m_pBtnRetry.setHidden(true);
                m_pBtnCancel.setHidden( true );
                m_pBtnOk.setPosition( m_vVeteranPosition );
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_FAILED_TO_CONNECT));
                m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_FAILED_TO_CONNECT_DESC));
                break;
            // Plays the success sound while the popup is laid out and leaves the description to
            // the caller.
            case ePopupType.POPUP_SUBMISSION_SUCCESSFUL:
                m_pBtnOk.setHidden(false);
                m_pBtnRetry.setHidden(true);
                m_pBtnCancel.setHidden( true );
                m_pBtnOk.setPosition( m_vVeteranPosition );
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_SCORE_SUBMITTED));
				EngineManager.Instance.GetAudioManager().PlaySound( AudioConstants.AUDIO_EFFECTS_SUCCEED_NORMAL );
                break;
            case ePopupType.POPUP_SUBMISSION_FAILED:
                m_pBtnOk.setHidden(false);
                m_pBtnRetry.setHidden(true);
                m_pBtnCancel.setHidden( true );
                m_pBtnOk.setPosition( m_vVeteranPosition );
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_SUBMISSION_FAILED));
                m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_SUBMISSION_FAILED_DESC));
                break;
            case ePopupType.POPUP_DIFFICULTY_CHANGED:
                m_pBtnOk.setHidden(false);
                m_pBtnRetry.setHidden(true);
                m_pBtnCancel.setHidden( true );
                m_pBtnOk.setPosition( m_vVeteranPosition );
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HANDICAP_ADJUSTED));
                m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HANDICAP_ADJUSTED_DESC));
                break;
            case ePopupType.POPUP_SUBMIT_NO_NAME:
                m_pBtnOk.setHidden(false);
                m_pBtnRetry.setHidden(true);
                m_pBtnCancel.setHidden( true );
                m_pBtnOk.setPosition( m_vVeteranPosition );
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_SUBMISSION_FAILED));
                m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_SIGN_IN_XBL));
                break;
            case ePopupType.POPUP_SUBMIT_NO_SCORE:
                m_pBtnOk.setHidden(false);
                m_pBtnRetry.setHidden(true);
                m_pBtnCancel.setHidden( true );
                m_pBtnOk.setPosition( m_vVeteranPosition );
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_SUBMISSION_FAILED));
                m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_SUBMIT_NO_SCORES_YET));
                break;
            case ePopupType.POPUP_PLACE_BOMBS_HELP:
                m_pBtnOk.setHidden(false);
                m_pBtnRetry.setHidden(true);
                m_pBtnCancel.setHidden( true );
                m_pBtnOk.setPosition( m_vVeteranPosition );
                m_pTxtTitle.setText(null);
                m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_PLACE_BOMBS));
                break;
            case ePopupType.POPUP_PLACE_DELAY_BOMBS_HELP:
                m_pBtnOk.setHidden(false);
                m_pBtnRetry.setHidden(true);
                m_pBtnCancel.setHidden( true );
                m_pBtnOk.setPosition( m_vVeteranPosition );
                m_pTxtTitle.setText(null);
					m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CANT_DETONATE));
                break;
            // The only layout with the three difficulty buttons. OK and Cancel stay hidden from
            // the reset, and the back button uses this type's own case in onDeviceButtonBack.
            case ePopupType.POPUP_CHOOSE_DIFFICULTY:
                m_pBtnCasual.setHidden(false);
                m_pBtnVeteran.setHidden(false);
                m_pBtnExpert.setHidden(false);
                m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_CHOOSE_DIFFICULTY));
                m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_SELECT_DIFFICULTY));
                break;
			case ePopupType.POPUP_CLEAR_DATA:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CLEAR_DATA));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_CLEAR_DATA));
				break;
			case ePopupType.POPUP_ENGINEER_UNLOCKED:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_UNLOCKED));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_ENGINEER_UNLOCKED));
				break;
			case ePopupType.POPUP_WAYFARER_UNLOCKED:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_UNLOCKED));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_WAYFARER_UNLOCKED));
				break;
			case ePopupType.POPUP_OUTDOORS_UNLOCKED:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_UNLOCKED));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_OUTDOORS_UNLOCKED));
				break;
			case ePopupType.POPUP_PRODIGY_UNLOCKED:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_UNLOCKED));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_PRODIGY_UNLOCKED));
				break;
			case ePopupType.POPUP_ZONE14_UNLOCKED:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_UNLOCKED));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_DIRECTOR_UNLOCKED));
				break;
			case ePopupType.POPUP_ZONE15_UNLOCKED:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_UNLOCKED));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_GALAXY_UNLOCKED));
				break;
			case ePopupType.POPUP_CANT_ADD_ZONE_BAD_NAME:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CANT_ADD_ZONE));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_NAME_EXISTS));
				break;
			case ePopupType.POPUP_CANT_ADD_ZONE_MAX_ZONES:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CANT_ADD_ZONE));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_MAX_REACHED));
				break;
			case ePopupType.POPUP_CANT_ADD_ZONE_NO_NAME:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CANT_ADD_ZONE));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_NAME_INVALID));
				break;
			case ePopupType.POPUP_EDITOR_NEW_TEMPLATE:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CHANGE_TEMPLATE));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_RESET_PROJECT));
				break;
			// Sets the OK title to Delete; the description naming what is deleted is left to the
			// caller.
			case ePopupType.POPUP_DELETE_ZONE:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( false );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_DELETE));
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_DELETE) );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				break;
			case ePopupType.POPUP_DELETE_PROJECT:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( false );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_DELETE));
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				break;
			// The description is filled in by keepChangesPressed after this popup is pushed.
			case ePopupType.POPUP_EDITOR_SAVE_LEVEL:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EXIT) );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK) );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_KEEP_CHANGES));
				break;
			case ePopupType.POPUP_EDITOR_EXIT_NO_SAVE:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EXIT) );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK) );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_DISCARD_CHANGES));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_ALL_CHANGES_LOST));
				break;
			case ePopupType.POPUP_EDITOR_TEST_INVALID_PASSLINE:		
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CANT_TEST_YET));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_INVALID_PASSLINE));
				break;
			case ePopupType.POPUP_EDITOR_TEST_NOT_ENOUGH_FRAMES:		
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CANT_TEST_YET));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_NOT_ENOUGH_FRAMES));
				break;
			case ePopupType.POPUP_EDITOR_TEST_NOT_ENOUGH_CONCRETE:		
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CANT_TEST_YET));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_NOT_ENOUGH_CONCRETE));
				break;
			case ePopupType.POPUP_EDITOR_TEST_INVALID_BOMBS:		
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ERROR));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_CANT_CHANGE_BOMBS));
				break;
			case ePopupType.POPUP_EDITOR_SAVE_INVALID_PASSLINE:		
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CANT_EXIT));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_INVALID_PASSLINE));
				break;
			case ePopupType.POPUP_EDITOR_SAVE_NOT_ENOUGH_FRAMES:		
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CANT_EXIT));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_NOT_ENOUGH_FRAMES));
				break;
			case ePopupType.POPUP_EDITOR_SAVE_NOT_ENOUGH_CONCRETE:		
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CANT_EXIT));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_NOT_ENOUGH_CONCRETE));
				break;
			case ePopupType.POPUP_EDITOR_SAVE_INVALID_BOMBS:		
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ERROR));
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_CANT_CHANGE_BOMBS));
				break;
			// Both tutorial prompts share the yes and no buttons and the description, and differ
			// only in the title.
			case ePopupType.POPUP_EDITOR_TUTORIAL_WELCOME:						// fall through the cases
			case ePopupType.POPUP_EDITOR_TUTORIAL_START:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_YES_PLEASE) );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_NO_THANKS) );
				
				if( m_ePopupType == ePopupType.POPUP_EDITOR_TUTORIAL_WELCOME )
				{
					m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_WELCOME));
				}
				else
				{
					m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_TUTORIAL));
				}
				m_pTxtDescription.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_POPUP_PERFORM_TUTORIAL));
				break;
			
			//
			// IPHONE TUTORIAL POPUPS
			//
			
			case ePopupType.POPUP_IPHONE_TUTORIAL_LARGE:
				{
					m_pBtnOk.setHidden(false);
					m_pBtnRetry.setHidden(true);
					m_pBtnCancel.setHidden( true );
					m_pBtnOk.setPosition( m_vVeteranPosition );
					m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
					
					itrUIObjectImage pBackgroundImage = getImageByName( elvevioHash.hashValue("m_imgBg") );
					if( pBackgroundImage != null )
					{
						// Widens the background by 50 and shifts the title 25 to the right, half
						// the extra width; releaseImages reverts both.
						pBackgroundImage.setFrame( m_vBgSize.X + 50, m_vBgSize.Y );
						m_pTxtTitle.setCenter( m_vTitleTextPos.X+25, m_vTitleTextPos.Y );
					}		
				}
				break;
			
			// The most detailed layout: the same widened panel as the large tutorial, OK nudged 5
			// units left of the Veteran slot, the tutorial image and three labels shown, and the
			// normal title and description replaced by the two 7A texts.
			case ePopupType.POPUP_IPHONE_TUTORIAL_7A:
				{
					m_pBtnOk.setHidden(false);
					m_pBtnRetry.setHidden(true);
					m_pBtnCancel.setHidden( true );
					m_pBtnOk.setPosition( new Vector2( m_vVeteranPosition.X - 5, m_vVeteranPosition.Y) );
					m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
					
					itrUIObjectImage pBackgroundImage = getImageByName( elvevioHash.hashValue("m_imgBg") );
					if( pBackgroundImage != null )
					{
						pBackgroundImage.setFrame( m_vBgSize.X + 50, m_vBgSize.Y );
						m_pTxtTitle.setCenter( m_vTitleTextPos.X+25, m_vTitleTextPos.Y );
					}		

					itrUIObjectImage pImageTutorialScreen7A = getImageByName( elvevioHash.hashValue("m_imgTutorial7A") );
					if( pImageTutorialScreen7A != null )
					{
						pImageTutorialScreen7A.setHidden( false );
						// The image comes from the editor bar sprite texture; releaseImages clears
						// it again with a null image.
						pImageTutorialScreen7A.setImage( EngineManager.Instance.GetSpriteLibrary().getTexture( SpriteConstants.SP_SETID( SpriteConstants.SP_MISC_EDITORBAR ) )
										, SpriteConstants.SP_SETID( 5908 ), SpriteConstants.SP_SPRITEID( 5908 ) );
					}
					itrUIObjectText pTextEndCaps = getTextByName( elvevioHash.hashValue("m_txtEndCaps") );
					if( pTextEndCaps != null )
					{
						pTextEndCaps.setHidden( false );
					}
					pTextEndCaps = getTextByName( elvevioHash.hashValue("m_txtMaterial") );
					if( pTextEndCaps != null )
					{
						pTextEndCaps.setHidden( false );
					}	
					pTextEndCaps = getTextByName( elvevioHash.hashValue("m_txtDuplicate") );
					if( pTextEndCaps != null )
					{
						pTextEndCaps.setHidden( false );
					}	
					m_pTxtDesc7A.setHidden( false );
					m_pTxtDesc7A_2.setHidden( false );
					
					m_pTxtTitle.setText( null );
					m_pTxtDescription.setText( null );
					
					m_pTxtDesc7A.setText( EngineManager.Instance.GetString( TextConstants.TEXT_ETUTORIAL_STEP_7A ) );
					m_pTxtDesc7A_2.setText( EngineManager.Instance.GetString( TextConstants.TEXT_ETUTORIAL_STEP_7B ) );
				}
				break;
				
			case ePopupType.POPUP_REMOVE_BOMBS:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden(false);
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				
				m_pBtnOk.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_CONFIRM ) );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_CANCEL ) );
				
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_REMOVE_BOMBS) );
				m_pTxtDescription.setText( EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_REMOVE_BOMBS) );
				break;
			// Only starts the spinner and reveals no button.
			case ePopupType.POPUP_CONNECTING:
				{
					m_pActivity.startAnimating();
				}
				break;
			case ePopupType.POPUP_UPLOAD_SUBMIT_SUCCESS:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_SUCCESS) );
				break;			
			case ePopupType.POPUP_UPLOAD_SUBMIT_CONFIRM:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CANCEL) );
				m_pBtnOk.setPosition( m_vOkPosition  );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CONFIRM_SUBMISSION) );
				break;
			case ePopupType.POPUP_CANT_SUBMIT:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CANT_SUBMIT) );
				break;	
			case ePopupType.POPUP_FAILED:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ERROR) );
				break;		
			case ePopupType.POPUP_CANT_CONNECT:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_FAILED_TO_CONNECT) );
				break;		
			case ePopupType.POPUP_SUCCESS:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_SUCCESS) );
				break;				
			case ePopupType.POPUP_REMINDER_TRASHCAN:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pTxtDescription.setText( EngineManager.Instance.GetString( TextConstants.TEXT_EDITOR_REMINDER_DELETE_FRAME ) );
				break;	
			// Exit menu: OK is hidden, Keep and Discard are shown, and Cancel is reused as Back in
			// the Veteran slot at the discard button's size; releaseImages gives it the OK size
			// again.
			case ePopupType.POPUP_EDITOR_MENU:
				m_pBtnOk.setHidden(true);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( false );
				m_pBtnKeepChanges.setHidden( false );
				m_pBtnDiscardChanges.setHidden( false );
				m_pBtnCancel.setPosition( m_vVeteranPosition );
				m_pBtnCancel.setFrame( m_pBtnDiscardChanges.getDimensions().X, m_pBtnDiscardChanges.getDimensions().Y );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK) );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_EXIT) );
				m_pTxtDescription.setText( null );
				break;	
			// OK becomes the Test button, and the title is left to the caller.
			case ePopupType.POPUP_EDITOR_TEST:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_TEST) );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CANCEL) );
				m_pTxtDescription.setText( null );
				break;	
			case ePopupType.POPUP_EDITOR_MAX_FRAMES:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CANT_ADD_BLOCK) );
				m_pTxtDescription.setText( EngineManager.Instance.GetString( TextConstants.TEXT_EDITOR_MAX_FRAMES_REACHED ) );
				break;
			
			case ePopupType.POPUP_IPHONE_TUTORIAL_BASIC:
				{
					m_pBtnOk.setHidden(false);
					m_pBtnRetry.setHidden(true);
					m_pBtnCancel.setHidden( true );
					m_pBtnOk.setPosition( m_vVeteranPosition );
					m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				}
				break;
			
			// The pause popup shows one Resume button, and its OK action resumes physics; pressing
			// the device back button on it exits the app.
			case ePopupType.POPUP_DEVICE_BACK_BUTTON_PRESSED:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_PAUSED) );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_RESUME) );
				m_pTxtDescription.setText( null );
				break;							
			
			// The trial prompts show Upgrade and Later buttons, and okPressed opens the
			// marketplace for them. The title is upper-cased here.
			case ePopupType.POPUP_TRIAL_FEATURE_NOT_AVAILABLE:
				m_pBtnOk.setHidden( false );
				m_pBtnRetry.setHidden( true );
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_TRIAL_VERSION).ToUpper() );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_UPGRADE) );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER) );
				m_pTxtDescription.setText( EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_FEATURE_NOT_AVAIL) );
				break;
			case ePopupType.POPUP_TRIAL_UPSELL:
				m_pBtnOk.setHidden( false );
				m_pBtnRetry.setHidden( true );
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_UPSELL).ToUpper() );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_UPGRADE) );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER) );
				m_pTxtDescription.setText( EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_UPSELL) );
				break;
			
			case ePopupType.POPUP_TRIAL_EDITOR_SAVE_SUBMIT:
				m_pBtnOk.setHidden( false );
				m_pBtnRetry.setHidden( true );
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_TRIAL_VERSION).ToUpper() );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_UPGRADE) );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_LATER) );
				break;
			
			case ePopupType.POPUP_NOT_LOGGED_IN:
				m_pBtnOk.setHidden( false );
				m_pBtnRetry.setHidden( true );
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ERROR) );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pTxtDescription.setText( EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_SIGN_IN_XBL) );
				break;
				
			case ePopupType.POPUP_PURCHASES_DISABLED:
				m_pBtnOk.setHidden( false );
				m_pBtnRetry.setHidden( true );
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ERROR) );
				m_pTxtDescription.setText( EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_PURCHASES_DISABLED) );
				break;
				
			case ePopupType.POPUP_NETWORKING_DISABLED:
				m_pBtnOk.setHidden( false );
				m_pBtnRetry.setHidden( true );
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ERROR) );
				m_pTxtDescription.setText( EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_NETWORK_DISABLED) );
				break;
			
			case ePopupType.POPUP_RESET_OPTIONS:
				m_pBtnOk.setHidden( false );
				m_pBtnRetry.setHidden( true );
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_OPTIONS_RESET).ToUpper() );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CANCEL) );
				m_pTxtDescription.setText( EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_RESET_OPTIONS) );
				break;
			
			case ePopupType.POPUP_CONFIRM_EXIT_GAMEPLAY:
				m_pBtnOk.setHidden( false );
				m_pBtnRetry.setHidden( true );
				m_pBtnCancel.setHidden( false );
				m_pBtnOk.setPosition( m_vOkPosition );
				m_pBtnCancel.setPosition( m_vCancelPosition );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_EXIT).ToUpper() );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pBtnCancel.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CANCEL) );
				m_pTxtDescription.setText( EngineManager.Instance.GetString(TextConstants.TEXT_CONFIRM_EXIT_GAME) );
				break;
				
			case ePopupType.POPUP_UNKNOWN_ERROR:
				m_pBtnOk.setHidden(false);
				m_pBtnRetry.setHidden(true);
				m_pBtnCancel.setHidden( true );
				m_pBtnOk.setPosition( m_vVeteranPosition );
				m_pBtnOk.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM) );
				m_pTxtTitle.setText( EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ERROR) );
				break;

			// POPUP_NONE and any type without a case keep the baseline, which after LoadData or
			// releaseImages has all buttons hidden.
			default:
				break;
		}
	}
	
	/// <summary>
	/// Only records the type; nothing is redrawn until updateScreen runs from initImages, so the
	/// type must be set before the view is pushed.
	/// </summary>
	public void 			setPopupType( ePopupType eType )			{ m_eLastPopupType = m_ePopupType; m_ePopupType = eType; }
	public ePopupType		getPopupType()								{ return m_ePopupType; }
	/// <summary>
	/// Writes the description text straight away; before LoadData has cached the text widget, the
	/// field is null and this call throws.
	/// </summary>
	public void 			setDescriptionText( string pString) 		{ m_pTxtDescription.setText(pString); }
	public void 			setTitle( string pString) 					{ m_pTxtTitle.setText(pString); }
	/// <summary>
	/// Passing true hides the full-screen fade; releaseImages shows it again.
	/// </summary>
	public void				hideBackgroundFade( bool bHidden )			{ m_pImgBlackBg.setHidden( bHidden ); }
	}
}
