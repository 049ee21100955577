/*
 * Lets the level editor set two bomb slots through four pickers: slot 1's bomb type and count, and
 * slot 2's type and count. LoadData builds a page view over each of four layout placeholders,
 * filling type pickers with bomb images and count pickers with "xN" labels. The OK handler maps
 * page indices back to types and counts, shows a popup if slot 2 holds bombs of slot 1's type, and
 * otherwise writes both slots to the level editor and closes. updateEditorBombCount and
 * updateEditorBombImage map the other way, so the page order in LoadData, the OK switches and
 * these methods must stay in step.
 */
using System.Text;
using Microsoft.Xna.Framework;


namespace Implode
{
	public class dcChooseBombsView : itrBaseView
	{
		/// <summary>
		/// Set at the end of LoadData and cleared by ClearObjects; while true, LoadData returns at
		/// once, so the pickers are built only once per load.
		/// </summary>
		private bool m_bLoaded = false;
		
		public bool IsLoaded
		{
			get { return m_bLoaded; }
		}
		
		// le images
		private uint m_iLeImgBomb1;
		private uint m_iLeImgBomb2;
		private uint m_iLeTxtBomb1;
		private uint m_iLeTxtBomb2;
		
		// loaded page views
		private itrUIPageView m_pPageView1;
		private itrUIPageView m_pPageView2;
		private itrUIPageView m_pPageView3;
		private itrUIPageView m_pPageView4;
		
		// ui
		private itrUIObjectImage m_pLeImgBomb1;
		private itrUIObjectImage m_pLeImgBomb2;
		private itrUIObjectImage m_pLeTxtBomb1;
		private itrUIObjectImage m_pLeTxtBomb2;
		
		
		/// <summary>
		/// Each page view stays null when its placeholder is missing from the layout, or after
		/// ClearObjects; the OK handler checks all four before reading them.
		/// </summary>
		public itrUIPageView PageView1
		{
			get { return m_pPageView1; }
		}
		
		public itrUIPageView PageView2
		{
			get { return m_pPageView2; }
		}		
		
		public itrUIPageView PageView3
		{
			get { return m_pPageView3; }
		}		

		public itrUIPageView PageView4
		{
			get { return m_pPageView4; }
		}	
		
		/// <summary>
		/// Reads the current page of each of the four pickers and turns it into the two (type,
		/// count) pairs held by the level editor.
		/// </summary>
		public static void Button_LeChooseBombsOk(object sender)
		{
			itrUIObjectButton itrUIButton = (itrUIObjectButton)sender;
			// The handler is static so it can be registered with setFunction, so the view is
			// recovered from the button's parent.
			dcChooseBombsView pParent = (dcChooseBombsView)itrUIButton.getParent();
			
			syveTiaManager.getInstance().soundMenuForward();
			
			dcLevelEditor le = syveTiaManager.getInstance().LevelEditor;
			
			// If any picker is missing, OK only plays the sound and the view stays open.
			if(pParent.PageView1 != null && pParent.PageView2 != null && pParent.PageView3 != null && pParent.PageView4 != null)
			{
				
				// Page indices follow the order of the SetupBombImage calls for m_pPageView1 in
				// LoadData, 0 for normal through 6 for black hole; any other index keeps the
				// NORMAL default.
				int iPageIndex = pParent.PageView1.IndexAt;
				dcAiBomb.eBombType bombDelayType = dcAiBomb.eBombType.BOMB_TYPE_NORMAL;
				int iBombDelayCount = 0;
				switch (iPageIndex)
				{
					case 0: bombDelayType = dcAiBomb.eBombType.BOMB_TYPE_NORMAL; break;
					case 1: bombDelayType = dcAiBomb.eBombType.BOMB_TYPE_BLAST; break;
					case 2: bombDelayType = dcAiBomb.eBombType.BOMB_TYPE_DIR_UP; break;
					case 3: bombDelayType = dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN; break;
					case 4: bombDelayType = dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT; break;
					case 5: bombDelayType = dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT; break;
					case 6: bombDelayType = dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE; break;
				}
				
				iPageIndex = pParent.PageView3.IndexAt;
				// Count pages read x1 to x6, so page 2 gives a count of 3.
				iBombDelayCount = iPageIndex + 1;
				
				iPageIndex = pParent.PageView2.IndexAt;
				// The slot 2 list starts with NONE and adds three delay types, giving ten pages in
				// the order of the m_pPageView2 calls in LoadData; an index outside 0..9 keeps the
				// NORMAL default.
				dcAiBomb.eBombType bombDirType = dcAiBomb.eBombType.BOMB_TYPE_NORMAL;
				int iBombDirCount = 0;
				switch (iPageIndex)
				{
					case 0: bombDirType = dcAiBomb.eBombType.BOMB_TYPE_NONE; break;
					case 1: bombDirType = dcAiBomb.eBombType.BOMB_TYPE_BLAST; break;
					case 2: bombDirType = dcAiBomb.eBombType.BOMB_TYPE_DIR_UP; break;
					case 3: bombDirType = dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN; break;
					case 4: bombDirType = dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT; break;
					case 5: bombDirType = dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT; break;
					case 6: bombDirType = dcAiBomb.eBombType.BOMB_TYPE_DELAY_1; break;
					case 7: bombDirType = dcAiBomb.eBombType.BOMB_TYPE_DELAY_3; break;
					case 8: bombDirType = dcAiBomb.eBombType.BOMB_TYPE_DELAY_5; break;
					case 9: bombDirType = dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE; break;
				}
				
				iPageIndex = pParent.PageView4.IndexAt;
				// Count pages read x0 to x4, so the page index is the count itself.
				iBombDirCount = iPageIndex;
				
				// A zero count forces the type to NONE whatever image is showing, so an empty slot
				// never carries a type.
				if(iBombDirCount == 0)
				{
					bombDirType = dcAiBomb.eBombType.BOMB_TYPE_NONE;
				}
				
				// check for invalid bomb combination
				if (bombDelayType == bombDirType && iBombDirCount > 0)
				{
					// Example: blast with count 2 in slot 1 and blast with count 3 in slot 2 lands
					// here; returning skips UpdateBombValues and close, so the editor keeps its
					// old values and this view stays open.
					syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_TEST_INVALID_BOMBS);
					ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
					return;
				}
				
				// Slot 1 always gets a real type and a count of 1 to 6; slot 2 may get NONE with a
				// count of 0.
				le.UpdateBombValues(1, bombDelayType, iBombDelayCount);
				le.UpdateBombValues(2, bombDirType, iBombDirCount);
				
				pParent.close();
			}
		}

		/// <summary>
		/// Closes without writing anything to the level editor; onDeviceButtonBack also routes
		/// here.
		/// </summary>
		public static void Button_LeChooseBombsCancel(object sender)
		{
			itrUIObjectButton itrUIButton = (itrUIObjectButton)sender;
			dcChooseBombsView pParent = (dcChooseBombsView)itrUIButton.getParent();
			
			syveTiaManager.getInstance().soundMenuBack2();
			
			pParent.close();
		}
		
		/// <summary>
		/// Protected, so views come from createInstance, which also registers the button handlers
		/// and loads the layout.
		/// </summary>
		protected dcChooseBombsView() 
		{
			// Placeholder names are hashed once here so LoadData can look the elements up by hash.
			m_iLeImgBomb1 		= ELVEVIO.elvevioHash.hashValue("m_imgBomb1");
			m_iLeImgBomb2		= ELVEVIO.elvevioHash.hashValue("m_imgBomb2");
			m_iLeTxtBomb1		= ELVEVIO.elvevioHash.hashValue("m_txtBomb1");
			m_iLeTxtBomb2		= ELVEVIO.elvevioHash.hashValue("m_txtBomb2");
		}
		
		
		/// <summary>
		/// Registers the Cancel and OK handlers under their hashed names, then has syveTiaManager
		/// load the HUD layout named by UI config 3 into the new view.
		/// </summary>
		public static dcChooseBombsView createInstance()
		{
			dcChooseBombsView pView = new dcChooseBombsView();
			
			if(pView == null)
			{
				return null;
			}
			
			pView.setFunction(Button_LeChooseBombsCancel, ELVEVIO.elvevioHash.hashValue("leChooseBombsCancel"));
			pView.setFunction(Button_LeChooseBombsOk, ELVEVIO.elvevioHash.hashValue("leChooseBombsOk"));
			
		    syveTiaManager.getInstance().LoadHudView( pView, EngineManager.Instance.getUiConfigFilename(3));
			
			return pView;
		}
        
		public override void Update(float fTimeElapsed)
		{
			base.Update(fTimeElapsed);
		}

		/// <summary>
		/// Does not call base.Render; draws nothing while hidden, otherwise draws each element of
		/// m_listOfElementsRender in order with the HUD effect.
		/// </summary>
		public override void Render()
		{
			if (m_bHidden)
			{
				return;
			}

			for (int i = 0; i < m_listOfElementsRender.Count; i++ )
			{
				m_listOfElementsRender[i].Render(MainApp.getInstance.getHudEffect);
			}
			
		}
		
		/// <summary>
		/// While hidden, touches are not passed to the base, so the pickers cannot be moved and
		/// bValid is left unchanged; the other three input handlers follow the same rule.
		/// </summary>
		public override void HandleInputBegan(Microsoft.Xna.Framework.Input.Touch.TouchCollection touches, ref bool bValid)
		{
			if (m_bHidden)
			{
				return;
			}

			base.HandleInputBegan(touches, ref bValid);
		}

		public override void HandleInputMove(Microsoft.Xna.Framework.Input.Touch.TouchCollection touches)
		{
			if (m_bHidden)
			{
				return;
			}

			base.HandleInputMove(touches);
		}
		
		public override void HandleInputEnd(Microsoft.Xna.Framework.Input.Touch.TouchCollection touches)
		{
			if (m_bHidden)
			{
				return;
			}

			base.HandleInputEnd(touches);
		}
		
		public override void HandleInputPersist(Microsoft.Xna.Framework.Input.Touch.TouchCollection touches, ref bool bValid)
		{
			if (m_bHidden)
			{
				return;
			}

			base.HandleInputPersist(touches, ref bValid);
		}
		
		/// <summary>
		/// Drops the placeholder and picker references and clears m_bLoaded, so the next LoadData
		/// builds the pickers again.
		/// </summary>
		public override void ClearObjects()
		{
			base.ClearObjects();
			
			m_pLeImgBomb1 = null;
			m_pLeImgBomb2 = null;
			m_pLeTxtBomb1 = null;
			m_pLeTxtBomb2 = null;
			
			m_pPageView1 = null;
			m_pPageView2 = null;
			m_pPageView3 = null;
			m_pPageView4 = null;
			
			m_bLoaded = false;
		}
		
		/// <summary>
		/// After the base reads the layout from pFile, sets the button and title text from the text
		/// library, finds the four placeholders and builds a page view over each one found, in the
		/// order 1, 3, 2, 4.
		/// </summary>
		public override void LoadData(FileIO pFile)
		{
			if(m_bLoaded == true)
			{
				return;
			}
			
			base.LoadData(pFile);
			
			itrUIObjectButton itrUIButton;
			uint iNameUI;
			
			// labels
			iNameUI = ELVEVIO.elvevioHash.hashValue("m_btChooseBombOk");
			itrUIButton = getButtonByName(iNameUI);
			itrUIButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_DONE));

			iNameUI = ELVEVIO.elvevioHash.hashValue("m_btChooseBombCancel");
			itrUIButton = getButtonByName(iNameUI);
			itrUIButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CANCEL));
			
			iNameUI = ELVEVIO.elvevioHash.hashValue("m_txtTitle");
			itrUIObjectText itrUIText = getTextByName(iNameUI);
			itrUIText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CHOOSE_BOMBS));
			
			// A placeholder lookup that gives null makes the matching picker below be skipped,
			// leaving its PageView property null.
			m_pLeImgBomb1 = getImageByName(m_iLeImgBomb1);
			m_pLeImgBomb2 = getImageByName(m_iLeImgBomb2);
			m_pLeTxtBomb1 = getImageByName(m_iLeTxtBomb1);	// this is reusing the image element because no text
			m_pLeTxtBomb2 = getImageByName(m_iLeTxtBomb2);	// this is reusing the image element because no text
			
			// set up first page view - bomb
			if(m_pLeImgBomb1 != null)
			{
				
				// The picker copies the placeholder's dimensions and position and is pushed into
				// the render and input lists after it; image pickers use an Offset of 65, count
				// pickers 55.
				m_pPageView1 = itrUIPageView.createInstance(m_pLeImgBomb1.getDimensions(), m_pLeImgBomb1.getPosition());
				m_pPageView1.Offset = 65.0f;

				PushViewRenderAfter(m_pPageView1, m_pLeImgBomb1);
				PushViewInputAfter(m_pPageView1, m_pLeImgBomb1);
				
				// These seven calls set page indices 0..6 in this order, which the first switch in
				// Button_LeChooseBombsOk and the slot 1 branch of updateEditorBombImage rely on.
				SetupBombImage(m_pPageView1, dcAiBomb.eBombType.BOMB_TYPE_NORMAL);
				SetupBombImage(m_pPageView1, dcAiBomb.eBombType.BOMB_TYPE_BLAST);
				SetupBombImage(m_pPageView1, dcAiBomb.eBombType.BOMB_TYPE_DIR_UP);
				SetupBombImage(m_pPageView1, dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN);
				SetupBombImage(m_pPageView1, dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT);
				SetupBombImage(m_pPageView1, dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT);
				SetupBombImage(m_pPageView1, dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE);
				
			}
			
			// set up third page view - bomb text
			if(m_pLeTxtBomb1 != null)
			{
				
				m_pPageView3 = itrUIPageView.createInstance(m_pLeTxtBomb1.getDimensions(), m_pLeTxtBomb1.getPosition());
				m_pPageView3.Offset = 55.0f;

				PushViewRenderAfter(m_pPageView3, m_pLeTxtBomb1);
				PushViewInputAfter(m_pPageView3, m_pLeTxtBomb1);
				
				// Six pages, x1 to x6; the OK handler adds one to the page index to get the count.
				SetupBombText(m_pPageView3, "x1");
				SetupBombText(m_pPageView3, "x2");
				SetupBombText(m_pPageView3, "x3");
				SetupBombText(m_pPageView3, "x4");
				SetupBombText(m_pPageView3, "x5");
				SetupBombText(m_pPageView3, "x6");
					
			}
			
			// set up second page view - direction
			if(m_pLeImgBomb2 != null)
			{
				
				m_pPageView2 = itrUIPageView.createInstance(m_pLeImgBomb2.getDimensions(), m_pLeImgBomb2.getPosition());
				m_pPageView2.Offset = 65.0f;

				PushViewRenderAfter(m_pPageView2, m_pLeImgBomb2);
				PushViewInputAfter(m_pPageView2, m_pLeImgBomb2);
				
				// Ten pages with NONE at index 0; the second switch in the OK handler and the slot
				// 2 branch of updateEditorBombImage use these indices.
				SetupBombImage(m_pPageView2, dcAiBomb.eBombType.BOMB_TYPE_NONE);
				SetupBombImage(m_pPageView2, dcAiBomb.eBombType.BOMB_TYPE_BLAST);
				SetupBombImage(m_pPageView2, dcAiBomb.eBombType.BOMB_TYPE_DIR_UP);
				SetupBombImage(m_pPageView2, dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN);
				SetupBombImage(m_pPageView2, dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT);
				SetupBombImage(m_pPageView2, dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT);
				SetupBombImage(m_pPageView2, dcAiBomb.eBombType.BOMB_TYPE_DELAY_1);
				SetupBombImage(m_pPageView2, dcAiBomb.eBombType.BOMB_TYPE_DELAY_3);
				SetupBombImage(m_pPageView2, dcAiBomb.eBombType.BOMB_TYPE_DELAY_5);
				SetupBombImage(m_pPageView2, dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE);
				
			}
			
			// set up fourth page view - direction text
			if(m_pLeTxtBomb2 != null)
			{
				
				m_pPageView4 = itrUIPageView.createInstance(m_pLeTxtBomb2.getDimensions(), m_pLeTxtBomb2.getPosition());
				m_pPageView4.Offset = 55.0f;
				
				PushViewRenderAfter(m_pPageView4, m_pLeTxtBomb2);
				PushViewInputAfter(m_pPageView4, m_pLeTxtBomb2);
				
				// Five pages, x0 to x4; the page index equals the count, and x0 makes the OK
				// handler force slot 2 to NONE.
				SetupBombText(m_pPageView4, "x0");
				SetupBombText(m_pPageView4, "x1");
				SetupBombText(m_pPageView4, "x2");
				SetupBombText(m_pPageView4, "x3");
				SetupBombText(m_pPageView4, "x4");
				
			}
			
			// Set only after every picker is built, so later LoadData calls do nothing until
			// ClearObjects resets it.
			m_bLoaded = true;
		}        
		
		/// <summary>
		/// Overridden with an empty body, so no base behaviour runs for this view.
		/// </summary>
		public override void PushCommonElementsFront()
		{
			
		}

        /// <summary>
        /// Hiding blocks Render and all four input handlers.
        /// </summary>
        public void setHidden(bool bHidden)
        {
			m_bHidden = bHidden;
        }
		
        public bool getHidden()
        {
            return m_bHidden;
        }
		
		public override void initImages()
		{
			base.initImages();
		}
		
		public override void releaseImages()
		{
			base.releaseImages();
		}
		
		/// <summary>
		/// OK and Cancel both end here: physics input is turned back on and the HUD view's input is
		/// reset before the base closes the view.
		/// </summary>
		public override void close()
		{
			PhysicsView.getInstance().PhysInput = true;
			
			syveTiaManager.getInstance().GetHudView().ResetInput();
			
			base.close();
		}
		
        /// <summary>
        /// Treats the device back button as Cancel, passing the cancel button found by its hashed
        /// name so the handler can reach this view through its parent.
        /// </summary>
        public override void onDeviceButtonBack()
        {
            Button_LeChooseBombsCancel(getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btChooseBombCancel")));
        }
		
		/// <summary>
		/// Builds one 40x40 image page rotated -90 degrees for the given bomb type and appends it
		/// to the picker's render and input lists.
		/// </summary>
		private void SetupBombImage(itrUIPageView pageView, dcAiBomb.eBombType bombType)
		{
			itrUIObjectImage pageElement = itrUIObjectImage.createInstance(new Vector2(40.0f, 40.0f), new Vector2(0.0f, 0.0f), this);
			pageElement.setRotation(-90.0f);
			
			byte iImgSetId = 0;
			byte iImgSprId = 0;
			uint iFileName = 0;
			bool bCompressed = false;
			
			switch (bombType)
			{
				// Sprite-based entries pass the set id straight to the sprite library and false as
				// the last setImage argument.
				case dcAiBomb.eBombType.BOMB_TYPE_NONE:
					iImgSetId = SpriteConstants.SP_SETID(319);
					iImgSprId = SpriteConstants.SP_SPRITEID(319);
					iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(iImgSetId);
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(iImgSetId);
					pageElement.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iImgSetId, iImgSprId, false);
					break;
				// Animation-based entries map the animation set to its sprite set before asking
				// for the file name and compression flag, and pass true as the last setImage
				// argument.
				case dcAiBomb.eBombType.BOMB_TYPE_NORMAL:
					iImgSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_DYNAMITE);
					iImgSprId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_DYNAMITE);
					iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					pageElement.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iImgSetId, iImgSprId, true);
					break;
				case dcAiBomb.eBombType.BOMB_TYPE_BLAST:
					iImgSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_1_BLAST_BOMB);
					iImgSprId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_1_BLAST_BOMB);
					iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					pageElement.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iImgSetId, iImgSprId, true);
					break;
				case dcAiBomb.eBombType.BOMB_TYPE_DIR_UP:
					iImgSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_6_DB_UP_B);
					iImgSprId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_UP_B);
					iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					pageElement.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iImgSetId, iImgSprId, true);
					break;
				case dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN:
					iImgSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_6_DB_DOWN_B);
					iImgSprId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_DOWN_B);
					iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					pageElement.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iImgSetId, iImgSprId, true);
					break;
				case dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT:
					iImgSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_6_DB_LEFT_B);
					iImgSprId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_LEFT_B);
					iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					pageElement.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iImgSetId, iImgSprId, true);
					break;
				case dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT:
					iImgSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_6_DB_RIGHT_B);
					iImgSprId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_6_DB_RIGHT_B);
					iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					pageElement.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iImgSetId, iImgSprId, true);
					break;
				case dcAiBomb.eBombType.BOMB_TYPE_DELAY_1:
					iImgSetId = SpriteConstants.SP_SETID(2320);
					iImgSprId = SpriteConstants.SP_SPRITEID(2320);
					iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(iImgSetId);
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(iImgSetId);
					pageElement.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iImgSetId, iImgSprId, false);
					break;
				case dcAiBomb.eBombType.BOMB_TYPE_DELAY_3:
					iImgSetId = SpriteConstants.SP_SETID(2321);
					iImgSprId = SpriteConstants.SP_SPRITEID(2321);
					iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(iImgSetId);
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(iImgSetId);
					pageElement.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iImgSetId, iImgSprId, false);
					break;
				case dcAiBomb.eBombType.BOMB_TYPE_DELAY_5:
					iImgSetId = SpriteConstants.SP_SETID(2322);
					iImgSprId = SpriteConstants.SP_SPRITEID(2322);
					iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(iImgSetId);
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(iImgSetId);
					pageElement.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iImgSetId, iImgSprId, false);
					break;
				case dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE: 
					iImgSetId = AnimationConstants.ANI_SETID(AnimationConstants.ANIM_1_NOTILE_10_BHB);
					iImgSprId = AnimationConstants.ANI_ANIMID(AnimationConstants.ANIM_1_NOTILE_10_BHB);
					iFileName = EngineManager.Instance.GetSpriteLibrary().getFileName(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iImgSetId));
					pageElement.setImage(iFileName, EngineManager.Instance.g_szPakFile, bCompressed, iImgSetId, iImgSprId, true);
					break;
			}			
			
			// A type with no case above still gets a page pushed, with no image set on it.
			pageView.PushViewRender(pageElement);
			pageView.PushView(pageElement);
		}
		
		/// <summary>
		/// Builds one centred text page in font 2, rotated +90 degrees against the -90 of the image
		/// pages, and appends it to the picker's render and input lists.
		/// </summary>
		private void SetupBombText(itrUIPageView pageView, string pString)
		{
			itrUIObjectText pageElement = itrUIObjectText.createInstance(10, this);
			
			pageElement.setFont(2);
			pageElement.setAlignment(Font.Alignment.ALIGN_CENTER);
			pageElement.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
			
			pageElement.setText(pString);
			
			pageElement.setRotation(90.0f);
			
			pageView.PushViewRender(pageElement);
			pageView.PushView(pageElement);
		}
		
        /// <summary>
        /// Reverse of the OK handler's count mapping: slot 1 count n selects page n-1 (count 3
        /// selects x3 at index 2) and slot 2 count n selects page n. Counts outside 1..6 or 0..4,
        /// other slot numbers or a missing picker leave the page unchanged.
        /// </summary>
        public void updateEditorBombCount(int iBombIndex, int iBombCount)
        {
            if (iBombIndex == 1)
            {
                if (m_pPageView3 != null)
                {
                    switch(iBombCount)
                    {
                        case 1: m_pPageView3.IndexAt = 0; break;
                        case 2: m_pPageView3.IndexAt = 1; break;
                        case 3: m_pPageView3.IndexAt = 2; break;
                        case 4: m_pPageView3.IndexAt = 3; break;
                        case 5: m_pPageView3.IndexAt = 4; break;
                        case 6: m_pPageView3.IndexAt = 5; break;
                        default: break;
                    }
                }
            }
            else if(iBombIndex == 2)
            {
                if (m_pPageView4 != null)
                {
                    switch(iBombCount)
                    {
                        case 0: m_pPageView4.IndexAt = 0; break;
                        case 1: m_pPageView4.IndexAt = 1; break;
                        case 2: m_pPageView4.IndexAt = 2; break;
                        case 3: m_pPageView4.IndexAt = 3; break;
                        case 4: m_pPageView4.IndexAt = 4; break;
                        default: break;
                    }
                }
            }
        }

        /// <summary>
        /// Reverse of the OK handler's type switches, selecting the page that shows eBombType;
        /// other slot numbers or a missing picker leave the page unchanged.
        /// </summary>
        public void updateEditorBombImage(int iBombIndex, dcAiBomb.eBombType eBombType)
        {
            if (iBombIndex == 1)
            {
                if (m_pPageView1 != null)
                {
                    switch (eBombType)
                    {
                        case dcAiBomb.eBombType.BOMB_TYPE_NORMAL: m_pPageView1.IndexAt = 0; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_BLAST: m_pPageView1.IndexAt = 1; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_DIR_UP: m_pPageView1.IndexAt = 2; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN: m_pPageView1.IndexAt = 3; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT: m_pPageView1.IndexAt = 4; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT: m_pPageView1.IndexAt = 5; break;
                        // Slot 1 has no delay pages, so delay types leave its page as it is.
                        case dcAiBomb.eBombType.BOMB_TYPE_DELAY_1:
                        case dcAiBomb.eBombType.BOMB_TYPE_DELAY_3:
                        case dcAiBomb.eBombType.BOMB_TYPE_DELAY_5: break;
                        case dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE: m_pPageView1.IndexAt = 6; break;
                    }
                }
            }
            else if (iBombIndex == 2)
            {
                if (m_pPageView2 != null)
                {
                    switch (eBombType)
                    {
                        case dcAiBomb.eBombType.BOMB_TYPE_NONE: m_pPageView2.IndexAt = 0; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_BLAST: m_pPageView2.IndexAt = 1; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_DIR_UP: m_pPageView2.IndexAt = 2; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN: m_pPageView2.IndexAt = 3; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT: m_pPageView2.IndexAt = 4; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT: m_pPageView2.IndexAt = 5; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_DELAY_1: m_pPageView2.IndexAt = 6; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_DELAY_3: m_pPageView2.IndexAt = 7; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_DELAY_5: m_pPageView2.IndexAt = 8; break;
                        case dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE: m_pPageView2.IndexAt = 9; break;
                        // Slot 2 has no NORMAL page, so NORMAL leaves its page as it is.
                        case dcAiBomb.eBombType.BOMB_TYPE_NORMAL:
                            break;
                    }
                }
            }
        }
	}
}
