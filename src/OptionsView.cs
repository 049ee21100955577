/*
 * Runs the options screen: it shows and changes audio mode, volume, difficulty, magnifier side,
 * bomb placement, fail popup style and cheat mode, all stored on shared managers rather than on
 * the view. createInstance registers static button callbacks under hashed names and loads the
 * layout; LoadData then caches the named buttons, texts and images and records the slider track
 * ends. Each callback finds the view through the button's parent, changes a setting and calls
 * updateScreen to redraw from the managers. initImages snapshots difficulty and cheat mode when
 * the screen opens, and close compares against that snapshot to pause, alert or retry the level.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
	public class OptionsView : itrBaseView
	{
        #region Properties

        /// <summary>
        /// True once LoadData has cached every control; ClearObjects sets it back to false so the
        /// next LoadData runs again.
        /// </summary>
        public bool IsLoaded
        {
            get { return m_bLoaded; }
        }

        #endregion

        #region Callback Functions

        /// <summary>
        /// Asks for confirmation with the shared generic popup instead of resetting here; the
        /// sender is not used.
        /// </summary>
        public static void resetPressed(object sender)
        {            
            syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_RESET_OPTIONS);
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, true);            
        }

        /// <summary>
        /// Plays the back sound, saves game and sound options, then closes the view, so every exit
        /// through this callback persists what was changed. The sender must be a button whose
        /// parent is an OptionsView, or the casts throw.
        /// </summary>
        public static void backPressed(object sender)
        {       
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();          

            syveTiaManager.getInstance().soundMenuBack();

            syveTiaManager.getInstance().saveGameOptions();
            EngineManager.Instance.GetAudioManager().saveSoundOptions();

            view.close();
        }

        /// <summary>
        /// Only stores the difficulty; the level reacts later, when close compares it with the
        /// value snapshotted in initImages.
        /// </summary>
        public static void casualPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();           

            syveTiaManager.getInstance().GetCommon().Difficulty = dcCommon.eDifficulty.DIFFICULTY_CASUAL;
            view.updateScreen();
        }

        public static void veteranPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();
            
            syveTiaManager.getInstance().GetCommon().Difficulty = dcCommon.eDifficulty.DIFFICULTY_VETERAN;
            view.updateScreen();
        }

        /// <summary>
        /// Same as casualPressed and veteranPressed; updateScreen gives the chosen difficulty
        /// button alpha 1.0 and dims the other two to 0.5.
        /// </summary>
        public static void expertPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();
            
            syveTiaManager.getInstance().GetCommon().Difficulty = dcCommon.eDifficulty.DIFFICULTY_EXPERT;
            view.updateScreen();
        }

        /// <summary>
        /// Only arms the effects slider; HandleInputMove does the dragging while the flag is set,
        /// and HandleInputEnd disarms it.
        /// </summary>
        public static void effectsSliderBegan(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();
      
            view.m_bMoveEffectsSlider = true;
        }

        /// <summary>
        /// Arms the music slider the same way; HandleInputMove checks the effects flag first, so
        /// the music slider moves only while the effects flag is clear.
        /// </summary>
        public static void musicSliderBegan(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();

            view.m_bMoveMusicSlider = true;
        }

        public static void aboutPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();

            syveTiaManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().AboutView, true);
        }

        /// <summary>
        /// Toggles which side the magnifier uses; updateScreen turns the flag into the right or
        /// left title.
        /// </summary>
        public static void magnifierPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();

            syveTiaManager.getInstance().FlipButtons = !syveTiaManager.getInstance().FlipButtons;
            view.updateScreen();
        }

        /// <summary>
        /// Flips between touch and drag; any value other than touch becomes touch. The HUD buttons
        /// are refreshed too, because the HUD also shows this setting.
        /// </summary>
        public static void bombPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();

            if (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH)
            {
                syveTiaManager.getInstance().BombPlacement = syveTiaManager.eBombPlacement.BOMB_PLACEMENT_DRAG;
            }
            else
            {
                syveTiaManager.getInstance().BombPlacement = syveTiaManager.eBombPlacement.BOMB_PLACEMENT_TOUCH;
            }

            syveTiaManager.getInstance().GetHudView().updateHudButtons();
            view.updateScreen();
        }

        /// <summary>
        /// Flips between wait and quick; any value other than wait becomes wait.
        /// </summary>
        public static void failPopupPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();

            if (syveTiaManager.getInstance().FailPopupType == syveTiaManager.eFailPopupType.FAIL_POPUP_TYPE_WAIT)
            {
                syveTiaManager.getInstance().FailPopupType = syveTiaManager.eFailPopupType.FAIL_POPUP_TYPE_QUICK;
            }
            else
            {
                syveTiaManager.getInstance().FailPopupType = syveTiaManager.eFailPopupType.FAIL_POPUP_TYPE_WAIT;
            }

            view.updateScreen();
        }

        /// <summary>
        /// Cheat mode is compared at close with its snapshot from initImages; a change there pauses
        /// physics and retries the level.
        /// </summary>
        public static void cheatPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();

            syveTiaManager.getInstance().GetCommon().CheatModeOn = !syveTiaManager.getInstance().GetCommon().CheatModeOn;
            view.updateScreen();
        }

        /// <summary>
        /// Pushes the tips view over this one; the sender is not used.
        /// </summary>
        public static void tipsPressed(object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().TipsView, true);      
        }

        /// <summary>
        /// When the device's own music is playing, the option is left unchanged: a confirmation
        /// popup is pushed and the method returns early. Otherwise game music is selected and saved
        /// at once.
        /// </summary>
        public static void audioGamePressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();

            syveTiaManager.getInstance().soundMenuForward();

            if (itlAudioManager.IsIpodMusicPlaying())
            {                
                syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_CONFIRM_CHANGE_AUDIO);
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, true);
                return;
            }

            EngineManager.Instance.GetAudioManager().setSoundOption(itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME);
            EngineManager.Instance.GetAudioManager().saveSoundOptions();
          
            view.updateScreen();            
        }

        /// <summary>
        /// The option is saved before the forward sound plays, and updateScreen then hides both
        /// sliders for this mode.
        /// </summary>
        public static void audioOffPressed(object sender)
        {
            itrUIObjectButton button = (itrUIObjectButton)sender;
            OptionsView view = (OptionsView)button.getParent();
            
            EngineManager.Instance.GetAudioManager().setSoundOption(itlAudioManager.eSoundOption.AUDIO_NONE);
            EngineManager.Instance.GetAudioManager().saveSoundOptions();

            syveTiaManager.getInstance().soundMenuForward();

            view.updateScreen();  
        }

        #endregion

        /// <summary>
        /// Builds the view, binds each static callback to the hash of a name string, marks the view
        /// opaque and loads its layout. The strings are the keys buttons resolve callbacks by:
        /// aboutPressed is bound twice, under its own name and under creditsPressed, and some keys
        /// such as failPressed, audioGame and audioOff differ from the method names, so renaming a
        /// string breaks that binding.
        /// </summary>
        public static OptionsView createInstance()
        {
            OptionsView view = new OptionsView();
            if (view == null)
            {
                return null;
            }

            // Set the callback functions
            view.setFunction(new FUNC_PTR(OptionsView.backPressed), ELVEVIO.elvevioHash.hashValue("backPressed"));
            view.setFunction(new FUNC_PTR(OptionsView.casualPressed), ELVEVIO.elvevioHash.hashValue("casualPressed"));
            view.setFunction(new FUNC_PTR(OptionsView.veteranPressed), ELVEVIO.elvevioHash.hashValue("veteranPressed"));
            view.setFunction(new FUNC_PTR(OptionsView.expertPressed), ELVEVIO.elvevioHash.hashValue("expertPressed"));
            view.setFunction(new FUNC_PTR(OptionsView.aboutPressed), ELVEVIO.elvevioHash.hashValue("aboutPressed"));
            view.setFunction(new FUNC_PTR(OptionsView.tipsPressed), ELVEVIO.elvevioHash.hashValue("tipsPressed"));
            view.setFunction(new FUNC_PTR(OptionsView.cheatPressed), ELVEVIO.elvevioHash.hashValue("cheatPressed"));
            view.setFunction(new FUNC_PTR(OptionsView.magnifierPressed), ELVEVIO.elvevioHash.hashValue("magnifierPressed"));
            view.setFunction(new FUNC_PTR(OptionsView.bombPressed), ELVEVIO.elvevioHash.hashValue("bombPressed"));
            view.setFunction(new FUNC_PTR(OptionsView.failPopupPressed), ELVEVIO.elvevioHash.hashValue("failPressed"));
            view.setFunction(new FUNC_PTR(OptionsView.audioGamePressed), ELVEVIO.elvevioHash.hashValue("audioGame"));
            view.setFunction(new FUNC_PTR(OptionsView.audioOffPressed), ELVEVIO.elvevioHash.hashValue("audioOff"));
            view.setFunction(new FUNC_PTR(OptionsView.aboutPressed), ELVEVIO.elvevioHash.hashValue("creditsPressed"));
            view.setFunction(new FUNC_PTR(OptionsView.musicSliderBegan), ELVEVIO.elvevioHash.hashValue("musicSliderBegan"));
            view.setFunction(new FUNC_PTR(OptionsView.effectsSliderBegan), ELVEVIO.elvevioHash.hashValue("effectsSliderBegan"));
			view.setFunction( new FUNC_PTR(OptionsView.resetPressed),  ELVEVIO.elvevioHash.hashValue("resetPressed") );

			// Initialize any variables
			view.m_bOpaque = true;
					
			// Loads this view's layout through the game manager; the controls that LoadData looks
			// up by name must exist in it.
			syveTiaManager.getInstance().LoadHudView(view, EngineManager.Instance.getUiConfigFilename(5));
			
			return view;
		}

		public override void Render()
		{
			base.Render();
		}

		public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
		{
			// Pass the input off
			base.HandleInputBegan(touches, ref bValid);
		}
		
		/// <summary>
		/// While one slider is armed, each touch moves its knob along the track and sets the
		/// volume. The touch X is turned into the track's Y axis by subtracting it from the actual
		/// screen height, then clamped between the two track ends. Example with Max.Y 300 and Min.Y
		/// 100: a mapped position of 150 gives length 200, head 50 and level 1 - 50/200 = 0.75. The
		/// Min end gives 1.0 and the Max end 0.0. The clamps expect Max.Y above Min.Y.
		/// </summary>
		public override void HandleInputMove(TouchCollection touches) 
		{
			base.HandleInputMove(touches);

			int iCount = touches.Count;
			
			for(int i = 0; i < iCount; i++)
			{
				TouchLocation touch = touches[i];  
				Vector2 vTouchLocation = touch.Position;

				if (m_bMoveEffectsSlider)
				{
                    float fXpos = MainApp.getInstance.getActualScreenHeight() - vTouchLocation.X;
					if (fXpos > m_vEffectsSliderMax.Y)
					{
						fXpos = m_vEffectsSliderMax.Y;
					}
					else if (fXpos < m_vEffectsSliderMin.Y)
					{
						fXpos = m_vEffectsSliderMin.Y;
					}

					// Only the knob's Y changes; X stays where the layout put it.
					m_pBtnEffectsSlider.setPosition( new Vector2(m_pBtnEffectsSlider.getPosition().X, fXpos) );

					float fLength = m_vEffectsSliderMax.Y - m_vEffectsSliderMin.Y;
					float fHeadPos = fXpos - m_vEffectsSliderMin.Y;
					float fCurrLevel = 1.0f - (fHeadPos/fLength);

					// The setter is called only when the level really changes, so a touch that
					// stays on the same spot does not reset the volume.
					if (EngineManager.Instance.GetAudioManager().GetEffectsVolumeLevel() != fCurrLevel)
					{
						EngineManager.Instance.GetAudioManager().SetEffectsVolumeLevel(fCurrLevel);
					}
				}
				else if (m_bMoveMusicSlider)
				{
                    // Same mapping and clamp as the effects branch, against the music track's
                    // ends.
                    float fXpos = MainApp.getInstance.getActualScreenHeight() - vTouchLocation.X;
					if (fXpos > m_vMusicSliderMax.Y)
					{
						fXpos = m_vMusicSliderMax.Y;
					}
					else if (fXpos < m_vMusicSliderMin.Y)
					{
						fXpos = m_vMusicSliderMin.Y;
					}

					m_pBtnMusicSlider.setPosition( new Vector2(m_pBtnMusicSlider.getPosition().X, fXpos) );

					float fLength = m_vMusicSliderMax.Y - m_vMusicSliderMin.Y;
					float fHeadPos = fXpos - m_vMusicSliderMin.Y;
					float fCurrLevel = 1.0f - (fHeadPos/fLength);

					if (EngineManager.Instance.GetAudioManager().GetMusicVolumeLevel() != fCurrLevel)
					{
						EngineManager.Instance.GetAudioManager().SetMusicVolumeLevel(fCurrLevel);
					}
				}
			}
		}

		/// <summary>
		/// Both flags are cleared whenever any touch ends, so lifting any finger stops a drag.
		/// </summary>
		public override void HandleInputEnd(TouchCollection touches)
		{
			base.HandleInputEnd(touches);

			m_bMoveEffectsSlider = false;
			m_bMoveMusicSlider = false;
		}

		public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
		{
			base.HandleInputPersist(touches, ref bValid);
		}

		/// <summary>
		/// Drops every cached control and clears m_bLoaded so that LoadData will look the controls
		/// up again; any call that uses a control, such as updateScreen, must wait for that reload.
		/// </summary>
		public override void ClearObjects()
		{
			base.ClearObjects();

			m_pBtnCasual = null;
			m_pBtnVeteran = null;
			m_pBtnExpert = null;
			m_pBtnMagnifier = null;
			m_pBtnBombs = null;
			m_pBtnFailPopup = null;
			m_pBtnCheat = null;

			m_pTxtEffectsLabel = null;
			m_pTxtMusicLabel = null;
			m_pTxtCheatLabel = null;

			m_pBtnAudioGame = null;
			m_pBtnAudioOff = null;
			m_pBtnEffectsSlider = null;
			m_pBtnMusicSlider = null;

			m_pImgEffectsFull = null;
			m_pImgEffectsEmpty = null;
			m_pImgMusicFull = null;
			m_pImgMusicEmpty = null;
		
			m_bLoaded = false;
		}

		/// <summary>
		/// base.LoadData must run first, because every lookup below searches the objects it
		/// creates. The early return keeps a second call from rereading the layout.
		/// </summary>
		public override void LoadData( FileIO pFile ) 
		{
			if (m_bLoaded)
			{
				// Don't load if already loaded
				return;
			}

			base.LoadData( pFile );

			itrUIObjectButton buttonObject = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btBack") );
			buttonObject.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_BACK ) );

			buttonObject = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btTips") );
			buttonObject.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_TIPS ) );

			buttonObject = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btCredits") );
			buttonObject.setTitle( EngineManager.Instance.GetString( TextConstants.TEXT_BUTTON_CREDITS ) );

			m_pBtnAudioGame = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btAudioGame") );
            m_pBtnAudioGame.setTitle( EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_AUDIO_GAME));

			m_pBtnAudioOff = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btAudioOff") );
            m_pBtnAudioOff.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_AUDIO_OFF));

			m_pBtnCasual = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btCasual") );
			m_pBtnVeteran = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btVeteran") );
			m_pBtnExpert = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btExpert") );
			
			m_pBtnMagnifier = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btMagnifier") );
			m_pBtnBombs = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btBomb") );
			m_pBtnFailPopup = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btFailPopup") );
			m_pBtnCheat = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btCheat") );

            m_pBtnCasual.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CASUAL));
            m_pBtnVeteran.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_VETERAN));
            m_pBtnExpert.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_EXPERT));

			m_pBtnEffectsSlider = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btEffectsSlider") );
			m_pBtnMusicSlider = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btMusicSlider") );
			
			m_pImgEffectsFull = getImageByName( ELVEVIO.elvevioHash.hashValue("m_imgEffectsFull") );
			m_pImgEffectsEmpty = getImageByName( ELVEVIO.elvevioHash.hashValue("m_imgEffectsEmpty") );
			m_pImgMusicFull = getImageByName( ELVEVIO.elvevioHash.hashValue("m_imgMusicFull") );
			m_pImgMusicEmpty = getImageByName( ELVEVIO.elvevioHash.hashValue("m_imgMusicEmpty") );
	
			// Set up the slider track
			m_vEffectsSliderMax = m_pBtnEffectsSlider.getPosition();
			m_vMusicSliderMax = m_pBtnMusicSlider.getPosition();

			// The hidden Right buttons only mark the other end of each track; their positions
			// become the Min ends, where volume is 1.0.
			buttonObject = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btEffectsSliderRight") );
			buttonObject.setHidden(true);
			m_vEffectsSliderMin = buttonObject.getPosition();

			buttonObject = getButtonByName( ELVEVIO.elvevioHash.hashValue("m_btMusicSliderRight") );
			buttonObject.setHidden(true);
			m_vMusicSliderMin = buttonObject.getPosition();

			itrUIObjectText textObject = getTextByName( ELVEVIO.elvevioHash.hashValue("m_txtTitle") );
			textObject.setText( EngineManager.Instance.GetString(TextConstants.TEXT_OPTIONS).ToUpper() );

			textObject = getTextByName( ELVEVIO.elvevioHash.hashValue("m_txtAudioHdr") );
			textObject.setText( EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_AUDIO) );

			m_pTxtMusicLabel = getTextByName( ELVEVIO.elvevioHash.hashValue("m_txtMusic") );
            m_pTxtMusicLabel.setText( EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_MUSIC));

			m_pTxtEffectsLabel = getTextByName( ELVEVIO.elvevioHash.hashValue("m_txtEffects") );
            m_pTxtEffectsLabel.setText(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_EFFECTS));
			
			textObject = getTextByName( ELVEVIO.elvevioHash.hashValue("m_txtMagnifierHdr") );
            textObject.setText(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_MAGNIFIER));

			textObject = getTextByName( ELVEVIO.elvevioHash.hashValue("m_txtBombHdr") );
            textObject.setText(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_BOMB_PLACEMENT));

			textObject = getTextByName( ELVEVIO.elvevioHash.hashValue("m_txtFailHdr") );
            textObject.setText(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_FAILPOPUP));

			textObject = getTextByName( ELVEVIO.elvevioHash.hashValue("m_txtDifficultyHdr") );
            textObject.setText(EngineManager.Instance.GetString(TextConstants.TEXT_CHOOSE_DIFFICULTY));

			textObject = getTextByName( ELVEVIO.elvevioHash.hashValue("m_txtCheatHdr") );
            textObject.setText(EngineManager.Instance.GetString(TextConstants.TEXT_OPTIONS_CHEAT_NAME));

			m_pTxtCheatLabel = getTextByName( ELVEVIO.elvevioHash.hashValue("m_txtCheatLabel") );
								
			// set the button images to use what is in the atlas
			m_iButtonSelectedSpriteId = m_pBtnAudioGame.getSpriteId();
			m_iButtonNormalSpriteId = m_pBtnAudioOff.getSpriteId();

			m_bLoaded = true;
		}

		/// <summary>
		/// Snapshots cheat mode and difficulty each time the images are set up and clears both
		/// changed flags, so close compares only against the values from this opening. Then the
		/// screen is drawn from the current settings.
		/// </summary>
		public override void initImages()
		{
			base.initImages();

			m_bCheatChanged = false;
            m_bOldCheat = syveTiaManager.getInstance().GetCommon().CheatModeOn;

			m_bDifficultyChanged = false;
			m_iOldDifficulty = (int)syveTiaManager.getInstance().GetCommon().Difficulty;

			updateScreen();
		}

		public override void releaseImages()
		{
			base.releaseImages();
		}

		/// <summary>
		/// Physics input is turned back on, and the base close runs before any check, so the later
		/// current-view tests see the view underneath. Nothing is checked when the main menu is
		/// underneath. A difficulty change takes priority: the cheat check runs only if no
		/// difficulty change was found, and a difficulty change pauses and shows an alert instead
		/// of retrying.
		/// </summary>
		public override void close()
		{
			PhysicsView.getInstance().PhysInput = true;
			base.close();

			if (ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().MainMenu)
			{
				checkDifficultyChanged();
			}

            if (!m_bDifficultyChanged && (ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().MainMenu))
			{
				checkCheatChanged();
			}

            // Help text conditions are rechecked only for that one level type, and not over the
            // main menu.
            if ((ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().MainMenu) && (syveTiaManager.getInstance().GetCommon().LevelType == dcCommon.eLevelType.LEVEL_TYPE_TELTEVEL))
            {
                syveTiaManager.getInstance().GetCommon().checkHelpTextConditions(dcHudView.NUMBER_HELP_TEXT_STRINGS);
            }
		}

		/// <summary>
		/// Sends the device back button through backPressed with the layout's back button, so it
		/// saves options the same way as tapping back.
		/// </summary>
		public override void onDeviceButtonBack()
		{
            backPressed(getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btBack")));
		}

		/// <summary>
		/// Redraws every control from the managers, so callers change a setting first and call this
		/// afterwards. It uses the controls and sprite ids cached by LoadData, so it must not run
		/// before LoadData.
		/// </summary>
		public void updateScreen()
		{
			byte uiAtlasId = SpriteConstants.SP_SETID((int)TextureConstants.SP_Menu);
            itlTexture pAtlas = EngineManager.Instance.getImage(uiAtlasId);

			float fLevel = EngineManager.Instance.GetAudioManager().GetMusicVolumeLevel();
			float fLength = m_vMusicSliderMax.Y - m_vMusicSliderMin.Y;
			
			// Reverses the slider mapping in HandleInputMove: with Max.Y 300, Min.Y 100 and level
			// 0.75 the knob goes to 300 - 0.75 * 200 = 150.
			m_pBtnMusicSlider.setPosition( new Vector2(m_pBtnMusicSlider.getPosition().X, m_vMusicSliderMax.Y - (fLevel*fLength)) );

			fLevel = EngineManager.Instance.GetAudioManager().GetEffectsVolumeLevel();
			fLength = m_vEffectsSliderMax.Y - m_vEffectsSliderMin.Y;

			m_pBtnEffectsSlider.setPosition( new Vector2(m_pBtnEffectsSlider.getPosition().X, m_vEffectsSliderMax.Y - (fLevel*fLength)) );

			int iOption = (int)EngineManager.Instance.GetAudioManager().getSoundOption();

			// set the correct audio button display
			if (iOption == (int)itlAudioManager.eSoundOption.AUDIO_MUSIC_IPOD)
			{			
				m_pTxtEffectsLabel.setHidden(false);
				m_pBtnEffectsSlider.setHidden(false);
				m_pImgEffectsFull.setHidden(false);
				m_pImgEffectsEmpty.setHidden(false);

				m_pTxtMusicLabel.setHidden(true);
				m_pBtnMusicSlider.setHidden(true);
				m_pImgMusicFull.setHidden(true);
				m_pImgMusicEmpty.setHidden(true);

				m_pBtnAudioGame.setImage( pAtlas, itrUIObjectButton.EventType.NORMAL, uiAtlasId, m_iButtonNormalSpriteId );
				m_pBtnAudioOff.setImage( pAtlas, itrUIObjectButton.EventType.NORMAL, uiAtlasId, m_iButtonNormalSpriteId );
			}
			else if (iOption == (int)itlAudioManager.eSoundOption.AUDIO_MUSIC_GAME)
			{
				m_pTxtEffectsLabel.setHidden(false);
				m_pBtnEffectsSlider.setHidden(false);
				m_pImgEffectsFull.setHidden(false);
				m_pImgEffectsEmpty.setHidden(false);

				m_pTxtMusicLabel.setHidden(false);
				m_pBtnMusicSlider.setHidden(false);
				m_pImgMusicFull.setHidden(false);
				m_pImgMusicEmpty.setHidden(false);

                // The music label is set again here because LoadData gave it different text.
                m_pTxtMusicLabel.setText(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_BGSOUND));
				m_pBtnAudioGame.setImage( pAtlas, itrUIObjectButton.EventType.NORMAL, uiAtlasId, m_iButtonSelectedSpriteId );
				m_pBtnAudioOff.setImage( pAtlas, itrUIObjectButton.EventType.NORMAL, uiAtlasId, m_iButtonNormalSpriteId );
			}
			else if (iOption == (int)itlAudioManager.eSoundOption.AUDIO_NONE)
			{
				m_pTxtEffectsLabel.setHidden(true);
				m_pBtnEffectsSlider.setHidden(true);
				m_pImgEffectsFull.setHidden(true);
				m_pImgEffectsEmpty.setHidden(true);

				m_pTxtMusicLabel.setHidden(true);
				m_pBtnMusicSlider.setHidden(true);
				m_pImgMusicFull.setHidden(true);
				m_pImgMusicEmpty.setHidden(true);

                m_pTxtMusicLabel.setText(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_BGSOUND));
				m_pBtnAudioGame.setImage( pAtlas, itrUIObjectButton.EventType.NORMAL, uiAtlasId, m_iButtonNormalSpriteId );
				m_pBtnAudioOff.setImage( pAtlas, itrUIObjectButton.EventType.NORMAL, uiAtlasId, m_iButtonSelectedSpriteId );
			}

			// set the correct difficulty button display
			switch(syveTiaManager.getInstance().GetCommon().Difficulty)			
			{
				case dcCommon.eDifficulty.DIFFICULTY_CASUAL:
					m_pBtnCasual.setAlpha(1.0f);
					m_pBtnVeteran.setAlpha(0.5f);
					m_pBtnExpert.setAlpha(0.5f);
					break;
				case dcCommon.eDifficulty.DIFFICULTY_VETERAN:
					m_pBtnCasual.setAlpha(0.5f);
					m_pBtnVeteran.setAlpha(1.0f);
					m_pBtnExpert.setAlpha(0.5f);
					break;
				case dcCommon.eDifficulty.DIFFICULTY_EXPERT:
					m_pBtnCasual.setAlpha(0.5f);
					m_pBtnVeteran.setAlpha(0.5f);
					m_pBtnExpert.setAlpha(1.0f);
					break;
			}

			// set the correct focus button display
			if (syveTiaManager.getInstance().FlipButtons)
			{
                m_pBtnMagnifier.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_MAGNIFIER_RIGHT));
			}
			else
			{
                m_pBtnMagnifier.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_MAGNIFIER_LEFT));
			}

			// set the correct bomb placement display
		    if (syveTiaManager.getInstance().BombPlacement == syveTiaManager.eBombPlacement.BOMB_PLACEMENT_DRAG)
			{
                m_pBtnBombs.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_CONTROL_DRAG));
			}
			else
			{
			    m_pBtnBombs.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_CONTROL_TOUCH));
			}

			// set the correct death type display
			if (syveTiaManager.getInstance().FailPopupType == syveTiaManager.eFailPopupType.FAIL_POPUP_TYPE_QUICK)
			{
                m_pBtnFailPopup.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_CONTROL_QUICK));
			}
			else
			{
                m_pBtnFailPopup.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_OPTION_CONTROL_WAIT));
			}

			// set the cheat mode button
			if (syveTiaManager.getInstance().GetCommon().CheatModeOn)
			{
                m_pBtnCheat.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_OPTIONS_CHEAT_ON));
                m_pTxtCheatLabel.setText(EngineManager.Instance.GetString(TextConstants.TEXT_OPTIONS_CHEAT_NO_SAVE));
			}
			else
			{
                m_pBtnCheat.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_OPTIONS_CHEAT_OFF));
                m_pTxtCheatLabel.setText(EngineManager.Instance.GetString(TextConstants.TEXT_OPTIONS_CHEAT_YES_SAVE));
			}
		}

		/// <summary>
		/// Returns true and sets m_bDifficultyChanged when the difficulty differs from the snapshot
		/// taken in initImages. It then pauses physics and shows the difficulty alert.
		/// </summary>
		private bool checkDifficultyChanged()
		{
			if (m_iOldDifficulty != (int)syveTiaManager.getInstance().GetCommon().Difficulty)
			{
				m_bDifficultyChanged = true;
				
				PhysicsView.getInstance().togglePause(true, false);
				showDifficultyAlert();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Stays true until the next initImages clears it.
		/// </summary>
		public bool getDifficultyChanged()
		{
			return m_bDifficultyChanged;
		}

		/// <summary>
		/// A change from the snapshot pauses physics, closes the pause view if it is m_pLastView,
		/// and retries the level, which puts the new cheat mode into effect.
		/// </summary>
		public bool checkCheatChanged()
		{
            if (m_bOldCheat != syveTiaManager.getInstance().GetCommon().CheatModeOn)
			{
				m_bCheatChanged = true;
				PhysicsView.getInstance().togglePause(true, false);

				if (m_pLastView == syveTiaManager.getInstance().PauseView)
				{
					syveTiaManager.getInstance().PauseView.close();
				}

				syveTiaManager.getInstance().retryLevel();
				return true;
			}

			return false;
		}

		public bool getCheatChanged()
		{
			return m_bCheatChanged;
		}

		/// <summary>
		/// Closes the pause view or the exit view if either is current, then pushes the generic
		/// popup set to the difficulty-changed type.
		/// </summary>
		private void showDifficultyAlert()
		{
            if (ViewManager.getInstance().isCurrentView(syveTiaManager.getInstance().PauseView) == true)
			{
				syveTiaManager.getInstance().PauseView.close();
			}
            else if (ViewManager.getInstance().isCurrentView(syveTiaManager.getInstance().ExitGameView) == true)
			{
				syveTiaManager.getInstance().ExitGameView.close();
			}
			
			syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_DIFFICULTY_CHANGED);
			ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, true);
		}

        /// <summary>
        /// Resets and saves the sound defaults, then passes each volume level back through its
        /// setter so the default levels get applied. The game-side defaults are set after that, and
        /// a difficulty reset to casual is still handled by close like any other change.
        /// </summary>
        public void resetToDefault()
        {
            EngineManager.Instance.GetAudioManager().initSoundDefaults();
            EngineManager.Instance.GetAudioManager().saveSoundOptions();

            EngineManager.Instance.GetAudioManager().SetEffectsVolumeLevel(EngineManager.Instance.GetAudioManager().GetEffectsVolumeLevel());
            EngineManager.Instance.GetAudioManager().SetMusicVolumeLevel(EngineManager.Instance.GetAudioManager().GetMusicVolumeLevel());

            syveTiaManager.getInstance().FailPopupType = syveTiaManager.eFailPopupType.FAIL_POPUP_TYPE_QUICK;
            syveTiaManager.getInstance().BombPlacement = syveTiaManager.eBombPlacement.BOMB_PLACEMENT_DRAG;
            syveTiaManager.getInstance().FlipButtons = false;
            syveTiaManager.getInstance().GetCommon().Difficulty = dcCommon.eDifficulty.DIFFICULTY_CASUAL;
            syveTiaManager.getInstance().GetCommon().CheatModeOn = false;

            syveTiaManager.getInstance().soundMenuForward();

            updateScreen();
        }

		/// <summary>
		/// Guard for LoadData, set at its end and cleared by ClearObjects.
		/// </summary>
		private bool m_bLoaded;
		private bool m_bGameOptionGone;
		/// <summary>
		/// Set by checkDifficultyChanged and cleared by initImages; close reads it so a difficulty
		/// change and a cheat change are not both handled.
		/// </summary>
		private bool m_bDifficultyChanged;
		private bool m_bCheatChanged;
		/// <summary>
		/// The values from the last initImages that close compares against.
		/// </summary>
		private bool m_bOldCheat;
		private int m_iOldDifficulty;

		private itrUIObjectButton m_pBtnCasual;
		private itrUIObjectButton m_pBtnVeteran;
		private itrUIObjectButton m_pBtnExpert;
		private itrUIObjectButton m_pBtnMagnifier;
		private itrUIObjectButton m_pBtnBombs;
		private itrUIObjectButton m_pBtnFailPopup;
		private itrUIObjectButton m_pBtnCheat;
		private itrUIObjectButton m_pBtnAudioGame;
		private itrUIObjectButton m_pBtnAudioOff;
		private itrUIObjectButton m_pBtnEffectsSlider;
		private itrUIObjectButton m_pBtnMusicSlider;

		private itrUIObjectText m_pTxtEffectsLabel;
		private itrUIObjectText m_pTxtMusicLabel;
		private itrUIObjectText m_pTxtCheatLabel;

		private itrUIObjectImage m_pImgEffectsFull;
		private itrUIObjectImage m_pImgEffectsEmpty;
		private itrUIObjectImage m_pImgMusicFull;
		private itrUIObjectImage m_pImgMusicEmpty;

		/// <summary>
		/// Drag flags: set by the slider callbacks, read by HandleInputMove, cleared by
		/// HandleInputEnd.
		/// </summary>
		private bool m_bMoveEffectsSlider;
		private bool m_bMoveMusicSlider;
		private int m_iActiveTouchId;

		/// <summary>
		/// Sprite ids read from the two audio buttons in LoadData and swapped between those buttons
		/// by updateScreen.
		/// </summary>
		private byte m_iButtonSelectedSpriteId = 255;
		private byte m_iButtonNormalSpriteId = 255;

		/// <summary>
		/// Track ends read in LoadData: Max is the knob's layout position, which gives volume 0,
		/// and Min is the hidden Right button, which gives volume 1.
		/// </summary>
		private Vector2 m_vMusicSliderMin = Vector2.Zero;
		private Vector2 m_vMusicSliderMax = Vector2.Zero;
		private Vector2 m_vEffectsSliderMin = Vector2.Zero;
		private Vector2 m_vEffectsSliderMax = Vector2.Zero;
    }
}
