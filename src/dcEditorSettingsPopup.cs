/*
 * Settings popup for the level editor, with checkmarks for grid display and block snapping and
 * buttons for back and the editor tutorial. createInstance registers four static handlers; each
 * one finds the popup as the parent of the pressed button, plays a sound and changes editor state.
 * LoadData sets the texts and caches the two checkmark images once per load. updateScreen reads
 * those images, so LoadData must run first. Closing turns physics input back on, saves the editor
 * settings and resets the editor variables and HUD input.
 */
using Microsoft.Xna.Framework;

using elvevioHash = ELVEVIO.elvevioHash;

namespace Implode
{
	public class dcEditorSettingsPopup : itrBaseView
	{
		private bool m_bLoaded;
		private itrUIObjectImage m_pImgGridCheck;
		private itrUIObjectImage m_pSnapBlocksCheck;

		public bool IsLoaded
		{
			get {return m_bLoaded;}
		}

		/// <summary>
		/// Each handler gets the button as sender and casts the button's parent to this class, so
		/// it relies on the button sitting directly in this popup.
		/// </summary>
		public static void backPressed(object sender)
		{
			itrUIObjectButton pButton = (itrUIObjectButton) sender;
			dcEditorSettingsPopup pView = (dcEditorSettingsPopup) pButton.getParent();

			syveTiaManager.getInstance().soundMenuBack();
			pView.close();
		}

		public static void showGridPressed( object sender )
		{
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			dcEditorSettingsPopup pView = (dcEditorSettingsPopup)pButton.getParent();

			// The sound depends on the value before the toggle: back2 when switching off, forward
			// when switching on.
			if (syveTiaManager.getInstance().LevelEditor.ShowGrid)
				syveTiaManager.getInstance().soundMenuBack2();
			else
				syveTiaManager.getInstance().soundMenuForward();
			
			syveTiaManager.getInstance().LevelEditor.ShowGrid = !syveTiaManager.getInstance().LevelEditor.ShowGrid;
			pView.updateScreen();
		}

		public static void snapToBlocksPressed(object sender)
		{
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			dcEditorSettingsPopup pView = (dcEditorSettingsPopup)pButton.getParent();

			// Same pattern as the grid toggle, applied to SnapToFrames.
			if (syveTiaManager.getInstance().LevelEditor.SnapToFrames)
				syveTiaManager.getInstance().soundMenuBack2();
			else
				syveTiaManager.getInstance().soundMenuForward();
			
			syveTiaManager.getInstance().LevelEditor.SnapToFrames = !syveTiaManager.getInstance().LevelEditor.SnapToFrames;
			pView.updateScreen();
		}

		public static void showTutorialPressed(object sender)
		{
			itrUIObjectButton pButton = (itrUIObjectButton)sender;
			dcEditorSettingsPopup pView = (dcEditorSettingsPopup)pButton.getParent();

			// Closing first runs this class's close steps; passing false means pushView does not
			// suspend whichever view is current.
			pView.close();
			syveTiaManager.getInstance().soundMenuForward();
			syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_TUTORIAL_START);
			ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
		}
		

		public static dcEditorSettingsPopup createInstance()
		{
			dcEditorSettingsPopup pView = new dcEditorSettingsPopup();
			if (pView == null)
				return null;

			// Each handler is registered under a name hashed with the same elvevioHash.hashValue
			// that LoadData uses to look up controls.
			pView.setFunction(backPressed, elvevioHash.hashValue("backPressed"));
			pView.setFunction(showGridPressed, elvevioHash.hashValue("gridPressed"));
			pView.setFunction(showTutorialPressed, elvevioHash.hashValue("tutorialPressed"));
			pView.setFunction(snapToBlocksPressed, elvevioHash.hashValue("snapToBlocksPressed"));
			
			return pView;
		}

		public override void Render()
		{
			base.Render();
		}

		/// <summary>
		/// Clearing the flag lets the next LoadData reload the layout and cache the images again.
		/// </summary>
		public override void ClearObjects()
		{
			base.ClearObjects();
			m_pImgGridCheck = null;
			m_pSnapBlocksCheck = null;
			m_bLoaded = false;
		}

		public override void LoadData(FileIO pFile)
		{
			// This guard stops repeated calls from reloading the base data and fetching the
			// controls again.
			if (m_bLoaded)
				return;
			base.LoadData(pFile);
			itrUIObjectButton pButton;

			pButton = getButtonByName(elvevioHash.hashValue("m_btBack"));
			pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_BACK));
			
			pButton = getButtonByName(elvevioHash.hashValue("m_btShowTutorial"));
			pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_SETTING_SHOW_TUTORIAL));

			itrUIObjectText pText = getTextByName(elvevioHash.hashValue("m_txtTitle"));
			pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_SETTINGS));

			pText = getTextByName(elvevioHash.hashValue("m_txtGrid"));
			pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_SETTING_GRID));

			pText = getTextByName(elvevioHash.hashValue("m_txtSnapBlocks"));
			pText.setText(EngineManager.Instance.GetString(TextConstants.TEXT_EDITOR_SETTING_SNAP_FRAMES));

			// Cached for updateScreen, and null until this point.
			m_pImgGridCheck = getImageByName(elvevioHash.hashValue("m_imgGridCheck"));
			m_pSnapBlocksCheck = getImageByName(elvevioHash.hashValue("m_imgSnapBlocksCheck"));

			m_bLoaded = true;
		}

		public override void initImages()
		{
			base.initImages();
			// Refreshes the checkmarks each time the popup is opened, since ViewManager's push
			// calls initImages.
			updateScreen();
		}

		public override void releaseImages()
		{
			base.releaseImages();
		}

		public override void close()
		{
			// These steps run before base.close; every path that closes the popup goes through
			// them, including the back and tutorial handlers.
			PhysicsView.getInstance().PhysInput = true;
			syveTiaManager.getInstance().LevelEditor.SaveSettings();
			syveTiaManager.getInstance().ResetEditorVars();
			syveTiaManager.getInstance().GetHudView().ResetInput();
			base.close();
		}

		public override void onDeviceButtonBack()
		{
			// Sends the back button as sender, so the device back key does exactly what the
			// on-screen back button does.
			backPressed(getButtonByName(elvevioHash.hashValue("m_btBack")));
		}

		public void updateScreen()
		{
			// Each checkmark is shown when its setting is on and hidden when it is off.
			if (syveTiaManager.getInstance().LevelEditor.ShowGrid)
				m_pImgGridCheck.setHidden(false);
			else
				m_pImgGridCheck.setHidden(true);

			if (syveTiaManager.getInstance().LevelEditor.SnapToFrames)
				m_pSnapBlocksCheck.setHidden(false);
			else
				m_pSnapBlocksCheck.setHidden(true);
		}
	}
}
