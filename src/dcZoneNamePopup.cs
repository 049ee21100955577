/*
 * Popup with a text box for naming a zone, in one of two modes chosen by setPopupType before it is
 * shown. In the new-zone mode, OK creates a directory under EditorLevels, registers the zone with
 * ZoneManager, saves it and notifies ProjectSelect. The rename modes pass the name to
 * ProjectSelect's upload flow instead. When the keyboard closes, the typed text is filtered to the
 * allowed characters.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ELVEVIO;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;

namespace Implode
{
    public class dcZoneNamePopup : itrBaseView, itrUIObjectTextBoxDelegate
    {
        /// <summary>
        /// Only these characters survive onKeyboardClosed; any other character is dropped rather
        /// than rejected.
        /// </summary>
        public const string VALID_ZONENAME_CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890!_- ";

        public enum eZonePopupType
        {
	        ZONE_POPUP_NEW_ZONE,
	        ZONE_POPUP_RENAME,
	        ZONE_POPUP_RENAME_OBSCENE
        }

        private bool m_bLoaded;
        private eZonePopupType m_ePopupType;
        private itrUIObjectTextBox m_pTextBox;
        private itrUIObjectText m_pTxtTitle;
        private itrUIObjectText m_pTxtDescription;

        public bool IsLoaded
        {
            get
            {
                return m_bLoaded;
            }
        }

        /// <summary>
        /// Handles OK by mode. An empty name, or an existing directory in new-zone mode, shows a
        /// popup and leaves this one open. Otherwise the zone is created, or the name is handed on
        /// for upload.
        /// </summary>
        public static void okPressed(Object sender)
        {
            itrUIObjectButton pBtn = (itrUIObjectButton) sender;
            dcZoneNamePopup pView = (dcZoneNamePopup) pBtn.getParent();
            syveTiaManager.getInstance().soundMenuForward();

            string zoneName = pView.m_pTextBox.getString();
            switch (pView.m_ePopupType)
            {
                case eZonePopupType.ZONE_POPUP_NEW_ZONE:
                    {
                        if (zoneName == null || zoneName == "" || zoneName.Length == 0)
                        {
                            syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_CANT_ADD_ZONE_NO_NAME);
                            ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, true);
                            return;
                        }

                        string dir = "EditorLevels";
                        // For example, the name "My Zone" becomes the directory
                        // EditorLevels\custom_My Zone.
                        dir += @"\custom_" + zoneName;

                        if (FileIO.directoryExists(dir))
                        {
                            syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_CANT_ADD_ZONE_BAD_NAME);
                            ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, true);
                            return;

                        }

                        bool bSucces = true;
                        // The parent folder is created first when missing. If that fails, bSucces
                        // stays false and the zone directory is not attempted.
                        if(!FileIO.directoryExists("EditorLevels"))
                        {
                            bSucces = FileIO.createDirectory("EditorLevels");

                            if(!bSucces)
                            {
                               dcGenericPopupView pFailPopup = syveTiaManager.getInstance().GenericPopupView;
                                if (pFailPopup != null)
                                {
                                    pFailPopup.setPopupType(ePopupType.POPUP_FAILED);
                                    pFailPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_WRITE_ERROR_SPACE));
                                    ViewManager.getInstance().pushView(pFailPopup, false);
                                }
                            }
                        }
                        if (bSucces)
                        {
                            bSucces = FileIO.createDirectory(dir);

                            if (!bSucces)
                            {
                                dcGenericPopupView pFailPopup = syveTiaManager.getInstance().GenericPopupView;
                                if (pFailPopup != null)
                                {
                                    pFailPopup.setPopupType(ePopupType.POPUP_FAILED);
                                    pFailPopup.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_POPUP_WRITE_ERROR_SPACE));
                                    ViewManager.getInstance().pushView(pFailPopup, false);
                                    return;
                                }
                            }
                            else
                            {
                                syveTiaManager.getInstance().ZoneManager.addZone(zoneName, "custom");
                                syveTiaManager.getInstance().ZoneManager.Save();
                                syveTiaManager.getInstance().ProjectSelect.onCustomZoneAdded();
                                pView.close();
                            }
                        }
                    }
		            break;
	            case eZonePopupType.ZONE_POPUP_RENAME:
	            // ZONE_POPUP_RENAME_OBSCENE and any other value also take this path.
	            default:
                    {
                        if (zoneName == null || zoneName == "" || zoneName.Length == 0)
                        {
                            syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_FAILED);
                            syveTiaManager.getInstance().GenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ZONE_NAME_INVALID));
                            ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, true);
                            return;
                        }
                        // The name is stored and the box cleared before closing.
                        // checkZoneUploadName runs only after the popup has closed.
                        syveTiaManager.getInstance().ProjectSelect.setUploadZoneName(zoneName);
                        pView.m_pTextBox.setText("");
                        pView.close();
                        syveTiaManager.getInstance().ProjectSelect.checkZoneUploadName();
                    }
		        break;
	        }
        }

        /// <summary>
        /// Only the plain rename mode cancels the pending upload; new-zone and obscene-rename just
        /// clear the text and close.
        /// </summary>
        public static void cancelPressed(Object sender)
        {
            itrUIObjectButton pBtn = (itrUIObjectButton)sender;
            dcZoneNamePopup pView = (dcZoneNamePopup)pBtn.getParent();
            syveTiaManager.getInstance().soundMenuBack();

            if (pView.m_ePopupType == eZonePopupType.ZONE_POPUP_RENAME)
	        {
		        syveTiaManager.getInstance().ProjectSelect.cancelUpload();
	        }

            pView.m_pTextBox.setText(null);
	        pView.close();
        }

        /// <summary>
        /// Registers the OK and cancel handlers and creates a rotated text box. The popup is its
        /// own callback, so onKeyboardClosed receives the typed text.
        /// </summary>
        public static dcZoneNamePopup createInstance()
        {
            dcZoneNamePopup pView = new dcZoneNamePopup();
	        if (pView == null)
	        {
		        return null;
	        }

            pView.setFunction(okPressed, elvevioHash.hashValue("okPressed"));
            pView.setFunction(cancelPressed, elvevioHash.hashValue("cancelPressed"));

            pView.m_pTextBox = itrUIObjectTextBox.createInstance(pView, 30, new Vector2(280, 50), new Vector2(255, 405));
            pView.m_pTextBox.setRotation(90.0f);
            pView.m_pTextBox.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_ENTER_ZONE_NAME));
            pView.m_pTextBox.setDefaultText(EngineManager.Instance.GetString(TextConstants.TEXT_ENTER_ZONE_NAME));
            pView.m_pTextBox.m_pCallback = pView;
	
	        return pView;
        }

        override public void Render()
        {
            base.Render();
        }

        override public void ClearObjects()
        {
	        base.ClearObjects();

	        m_pTxtTitle = null;
	        m_pTxtDescription = null;

	        m_bLoaded = false;
        }

        override public void LoadData(FileIO pFile)
        {
	        if (m_bLoaded)
		        return;

	        base.LoadData(pFile);

	        itrUIObjectButton pBtn = getButtonByName(elvevioHash.hashValue("m_btOk"));
            pBtn.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CONFIRM));
	
	        pBtn = getButtonByName(elvevioHash.hashValue("m_btCancel"));
            pBtn.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CANCEL));

	        m_pTxtTitle = getTextByName(elvevioHash.hashValue("m_txtTitle"));
            m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ADD_ZONE));

	        m_pTxtDescription = getTextByName(elvevioHash.hashValue("m_txtDesc"));
	
	        m_bLoaded = true;
        }

        public override void PushCommonElementsFront()
        {
            // Inserts the text box into the render and input lists at the position of the
            // background image, so it sits in order with the layout's own images.
            PushViewRenderBefore(m_pTextBox, getImageByName(elvevioHash.hashValue("m_imgTextBoxBg")));
            PushViewInputBefore(m_pTextBox, getImageByName(elvevioHash.hashValue("m_imgTextBoxBg")));
        }

        /// <summary>
        /// Clears the text each time the popup is shown. Only new-zone mode resets the title and
        /// empties the description; the other modes leave both unchanged.
        /// </summary>
        override public void initImages()
        {
	        base.initImages();
            m_pTextBox.setText(null);

	        if (m_ePopupType == eZonePopupType.ZONE_POPUP_NEW_ZONE)
	        {
		        m_pTxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_ADD_ZONE));
		        m_pTxtDescription.setText(null);
	        }
        }

        override public void releaseImages()
        {
	        base.releaseImages();
        }

        /// <summary>
        /// Turns physics input back on before closing.
        /// </summary>
        override public void close()
        {
	        PhysicsView.getInstance().PhysInput = true;
	        base.close();
        }

        override public void onDeviceButtonBack()
        {
	        cancelPressed(getButtonByName(elvevioHash.hashValue("m_btCancel")));
        }

        /// <summary>
        /// Rebuilds the text, keeping only characters found in VALID_ZONENAME_CHARS. For example,
        /// "Zone#1 é" becomes "Zone1 ". A null text leaves the box unchanged, and ResetInput runs
        /// in either case.
        /// </summary>
        public void onKeyboardClosed(itrUIObjectTextBox sender, string text)
        {
	        //check stroke for valid characters
	        if (text != null)
	        {
		        string newText = "";
		        bool validChar = false;
		        for (int i = 0; i < text.Length; i++)
		        {
			        validChar = false;
			        for (int k = 0; k < VALID_ZONENAME_CHARS.Length; k++)
			        {
				        if (text[i] == VALID_ZONENAME_CHARS[k])
				        {
					        validChar = true;
				        }
			        }
			        if (validChar)
			        {
				        newText = newText + text[i];
			        }
		        }
		        sender.setText(newText);
	        }
	        ResetInput();
        }

        /// <summary>
        /// Must be called before the popup is shown, since initImages, okPressed and cancelPressed
        /// all branch on this type.
        /// </summary>
        public void setPopupType(eZonePopupType eType) { m_ePopupType = eType; }
    }
}
