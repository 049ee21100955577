/*
 * Builds a horizontally scrolling picker of level-editor templates and records the level hash of
 * the template that is pressed. The picker has one column per template group and one row per
 * template size. LoadData creates a button for each size a group has and a blank image for each
 * size it lacks, then a second pass gives every button a sprite for its size. Pressing a template
 * closes the view and stores its hash. If the editor already has frames it then opens a
 * confirmation popup, otherwise it backs up frame info and loads the template at once. initImages
 * turns physics input off and close turns it back on, while ClearObjects resets the loaded flag so
 * LoadData can rebuild the picker.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
    /// <summary>
    /// Instances come from createInstance, which registers the cancel callback and allocates the
    /// four lists that LoadData fills and ClearObjects empties.
    /// </summary>
    public class dcChooseTemplateView : itrBaseView
    {
        /// <summary>
        /// Set at the end of LoadData and cleared by ClearObjects. While it is true, LoadData
        /// returns immediately, so the controls are built only once per load.
        /// </summary>
        bool m_bLoaded;
        /// <summary>
        /// Level hash of the last template pressed. It is reset to 0 by LoadData and initImages and
        /// read back through getSelectedTemplate.
        /// </summary>
        UInt32 m_iSelectedTemplateFile;

        // Template buttons
        List<itrUIObjectButton> m_pTemplateButtons;
        /// <summary>
        /// One rotated title per group, in group order.
        /// </summary>
        List<itrUIObjectText> m_pTemplateLabels;
        /// <summary>
        /// Group frame images taken from the layout and moved into the scroll view. The sprite pass
        /// indexes this list by group number, so it must hold exactly one entry per group in group
        /// order.
        /// </summary>
        List<itrUIObjectImage> m_pTemplateGroupImages;
        /// <summary>
        /// Placeholder images for group and size slots that have no template. They receive the
        /// empty sprite after every group has been built.
        /// </summary>
        List<itrUIObjectImage> m_pTemplateBlankImages;

        // Scroll View
        itrUIObjectScrollView m_pScrollView;

        // Accessor methods
        public bool IsLoaded { get { return m_bLoaded; } }

        // Callbacks
        public static void cancelPressed(object sender)
        {
            // Both callbacks are static and get the view back from the button's parent, so the
            // sender must be a button whose parent is this view.
            itrUIObjectButton pbtCancel = (itrUIObjectButton)sender;
            dcChooseTemplateView pThis = (dcChooseTemplateView)pbtCancel.getParent();

            syveTiaManager.getInstance().soundMenuBack2();

            // close also turns physics input back on and resets the editor variables and HUD
            // input.
            pThis.close();
        }

        public static void templatePressed(object sender)
        {
            itrUIObjectButton pbtSender = (itrUIObjectButton)sender;
            dcChooseTemplateView pThis = (dcChooseTemplateView)pbtSender.getParent();

            // Closing first restores physics input and editor state before the chosen template is
            // acted on.
            pThis.close();

            syveTiaManager.getInstance().soundMenuForward();

            dcTemplateManager pTemplateManager = syveTiaManager.getInstance().LevelEditor.GetTemplateManager();
            // Tag holds the running button index assigned in LoadData, which counts across all
            // groups. The template is therefore looked up by that flat index, not by group and
            // position.
            dcTemplateManager.dcLevelTemplate pTemplate = pTemplateManager.getTemplate(pbtSender.Tag);
            pThis.m_iSelectedTemplateFile = pTemplate.m_uiLevelHash;

            // When the editor already has frames, loading waits for the confirmation popup. The
            // hash stays in m_iSelectedTemplateFile, where getSelectedTemplate can read it.
            if(syveTiaManager.getInstance().LevelEditor.GetFrameCount() > 0)
            {
                syveTiaManager.getInstance().GenericPopupView.setPopupType(ePopupType.POPUP_EDITOR_NEW_TEMPLATE);
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().GenericPopupView, false);
            }
            else
            {
                uint templateName = pThis.m_iSelectedTemplateFile;
                // With an empty editor the template loads immediately, after setting ResetTemplate
                // and backing up the current frame info.
                syveTiaManager.getInstance().ResetTemplate = true;

                syveTiaManager.getInstance().LevelEditor.BackupFrameInfo();
                syveTiaManager.getInstance().LevelEditor.LoadNewTemplateLevel(templateName);
            }
        }

        public static dcChooseTemplateView createInstance()
        {
            dcChooseTemplateView t = new dcChooseTemplateView();

            if(t == null)
            {
                return null;
            }

            // Registers cancelPressed under the hash of its name so it can be found by that hash.
            t.setFunction(new FUNC_PTR(cancelPressed), ELVEVIO.elvevioHash.hashValue("cancelPressed"));

            t.m_pTemplateButtons = new List<itrUIObjectButton>();
            t.m_pTemplateLabels = new List<itrUIObjectText>();
            t.m_pTemplateGroupImages = new List<itrUIObjectImage>();
            t.m_pTemplateBlankImages = new List<itrUIObjectImage>();

            return t;
        }

        public override void Render()
        {
            base.Render();
        }

        public override void ClearObjects()
        {
            base.ClearObjects();

            for(int i = 0; i < m_pTemplateButtons.Count; i++)
            {
                m_pTemplateButtons[i] = null;
            }

            m_pTemplateButtons.Clear();
            m_pTemplateGroupImages.Clear();

            for(int i = 0; i < m_pTemplateLabels.Count; i++)
            {
                m_pTemplateLabels[i] = null;
            }

            m_pTemplateLabels.Clear();

            for(int i = 0; i < m_pTemplateBlankImages.Count; i++)
            {
                m_pTemplateBlankImages[i] = null;
            }

            m_pTemplateBlankImages.Clear();

            // Clearing the scroll view and the loaded flag lets the next LoadData build everything
            // again from scratch.
            m_pScrollView = null;
            m_bLoaded = false;
        }

        public override void LoadData(FileIO pFile)
        {
            if(m_bLoaded)
            {
                return;
            }

            // Every named control looked up below, including the cancel button, title, border,
            // sample and group images, must exist after the base load.
            base.LoadData(pFile);

            // Top-level
            itrUIObjectButton pbtCancel = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btCancel"));
            pbtCancel.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_CANCEL));

            itrUIObjectText ptxtTitle = getTextByName(ELVEVIO.elvevioHash.hashValue("m_txtTitle"));
            ptxtTitle.setText(EngineManager.Instance.GetString(TextConstants.TEXT_HDR_CHOOSE_A_TEMPLATE));

            // Per-group
            itrUIObjectText ptxtGroupTitle = null;
            itrUIObjectButton pbtTemplate = null;
            itrUIObjectImage pimgGroup = null;
            // Columns are spaceX (130) apart starting at x 55, and rows are spaceY (70) apart. For
            // group 2, the frame is at x 55 + 260 = 315 and its buttons are at x 330.
            float spaceX = 130.0f;
            float spaceY = 70.0f;
            float startX = 55.0f;

            // Local vars
            int nSizeCount = 0;
            int iTemplateCountIndex = 0;
            int iTemplateIndex = 0;
            int iEmptyCount = 0;
            itrUIObjectImage pimgBorder = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgBorder"));
            
            // The scroll view sits at the border's position and is 10 units smaller than the
            // border in each dimension.
            m_pScrollView = itrUIObjectScrollView.createInstance(this, new Vector2(pimgBorder.getDimensions().X - 10, pimgBorder.getDimensions().Y - 10), pimgBorder.getPosition());

            // Push scroll view so that the entire level gets rendered and input processed properly
            PushViewRender(m_pScrollView);
            PushViewInput(m_pScrollView);

            // Get template SpriteIds
            byte iSmallSprite = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgSmall")).getSpriteId();
            byte iMediumSprite = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgMedium")).getSpriteId();
            byte iLargeSprite = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgLarge")).getSpriteId();
            byte iEmptySprite = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgNone")).getSpriteId();

            // iGroup = 0-13 (groups)
            dcTemplateManager pTemplateManager = syveTiaManager.getInstance().LevelEditor.GetTemplateManager();
            string text = null;

            for(int iGroup = 0; iGroup < (int)dcTemplateManager.eTemplateGroupType.TEMPLATE_GROUP_COUNT; iGroup++)
            {
                // Get group frame
                pimgGroup = getImageByName(ELVEVIO.elvevioHash.hashValue("m_imgGroup" + (iGroup + 1)));
                pimgGroup.setPosition(new Vector2(startX + (spaceX * iGroup), 70.0f));
                m_pTemplateGroupImages.Add(pimgGroup);
                RemoveSubview(pimgGroup);
                m_pScrollView.AddSubview(pimgGroup, true, false);

                // Get group title
                text = EngineManager.Instance.GetString(pTemplateManager.getTemplateGroupId(iGroup));
                ptxtGroupTitle = itrUIObjectText.createInstance(text.Length, this);
                ptxtGroupTitle.setFrame(200, 50);
                ptxtGroupTitle.setRotation(90.0f);
                // The title is rotated 90 degrees and centred 35 units to the left of the column
                // start, at y 250.
                ptxtGroupTitle.setCenter((startX + (spaceX * iGroup)) - 35, 250);
                ptxtGroupTitle.setAlignment(Font.Alignment.ALIGN_CENTER);
                ptxtGroupTitle.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);
                ptxtGroupTitle.setFont((int)Font.FONTID.FONT_GENERIC_UI_12);
                ptxtGroupTitle.setText(text);
                m_pTemplateLabels.Add(ptxtGroupTitle);
                m_pScrollView.AddSubview(ptxtGroupTitle, true, false);

                iTemplateCountIndex = pTemplateManager.getTemplateCount(iGroup);
                // iEmptyCount is the in-group position of the next template to place. It advances
                // only when a template is placed and stops at count minus 1.
                iEmptyCount = 0;

                // Each size slot is compared with the size of the template at iEmptyCount. For
                // example, a group with templates of size 0 and 2 (count 2) goes like this: slot 0
                // places template 0 and advances to position 1. Slot 1 sees size 2 and adds a
                // blank. Slot 2 places template 1.
                for(int nSizeIndex = 0; nSizeIndex < (int)dcTemplateManager.eTemplateSize.TEMPLATE_SIZE_COUNT; nSizeIndex++)
                {
                    dcTemplateManager.dcLevelTemplate pTemplate = pTemplateManager.getTemplate(iGroup, iEmptyCount);

                    if(pTemplate.m_iSize != nSizeIndex)
                    {
                        // Reuse pimgGroup but just empty
                        pimgGroup = itrUIObjectImage.createInstance(new Vector2(70, 70), new Vector2((startX + (spaceX * iGroup)) + 15, 200 + (nSizeIndex * spaceY)), this);
                        pimgGroup.setRotation(-90.0f);
                        m_pTemplateBlankImages.Add(pimgGroup);
                        m_pScrollView.AddSubview(pimgGroup, true, false);
                    }
                    else
                    {
                        // The row comes from the template size: y is 200 + size × 70, so size 1
                        // lands at y 270.
                        pbtTemplate = itrUIObjectButton.createInstance(this, new Vector2(70, 70), new Vector2((startX + (spaceX * iGroup)) + 15, 200 + (pTemplate.m_iSize * spaceY)));
                        pbtTemplate.setEvent(templatePressed, itrUIObjectButton.EventType.END_INSIDE);
                        // Tag is the flat index across all groups that templatePressed uses to
                        // look up the template.
                        pbtTemplate.Tag = iTemplateIndex;
                        pbtTemplate.setRotation(-90.0f);
                        m_pTemplateButtons.Add(pbtTemplate);

                        m_pScrollView.AddSubview(pbtTemplate, true, true);

                        iTemplateIndex++;
                        // Clamping at count minus 1 keeps the next lookup inside the group. After
                        // the group's last template is placed, every later slot is compared
                        // against it and becomes a blank.
                        if(iEmptyCount < (iTemplateCountIndex - 1))
                        {
                            iEmptyCount++;
                        }
                    }
                }
            }

            //  Reassign sprites - broken to allow inner-loop above to predictably loop
            int iButtonTemplateIndex = 0;
            // Every button and blank image draws from this one sprite set.
            itlTexture pSpriteTexture = EngineManager.Instance.getImage(SpriteConstants.SP_SETID(8704));

            for(int iGroup = 0; iGroup < (int)dcTemplateManager.eTemplateGroupType.TEMPLATE_GROUP_COUNT; iGroup++)
            {
                pimgGroup = m_pTemplateGroupImages[iGroup];
                iTemplateCountIndex = pTemplateManager.getTemplateCount(iGroup);

                for(nSizeCount = 0; nSizeCount < iTemplateCountIndex; iButtonTemplateIndex++, nSizeCount++)
                {
                    dcTemplateManager.dcLevelTemplate pTemplate = pTemplateManager.getTemplate(iGroup, nSizeCount);
                    pbtTemplate = m_pTemplateButtons[iButtonTemplateIndex];

                    // Change sprite depending on template size
                    switch(pTemplate.m_iSize)
                    {
                        case (int)dcTemplateManager.eTemplateSize.TEMPLATE_SIZE_SM:
                        {
                            pbtTemplate.setImage(pSpriteTexture, itrUIObjectButton.EventType.NORMAL, SpriteConstants.SP_SETID(8704), iSmallSprite);
                        }
                        break;

                        case (int)dcTemplateManager.eTemplateSize.TEMPLATE_SIZE_MED:
                        {
                            pbtTemplate.setImage(pSpriteTexture, itrUIObjectButton.EventType.NORMAL, SpriteConstants.SP_SETID(8704), iMediumSprite);
                        }
                        break;

                        case (int)dcTemplateManager.eTemplateSize.TEMPLATE_SIZE_LG:
                        {
                            pbtTemplate.setImage(pSpriteTexture, itrUIObjectButton.EventType.NORMAL, SpriteConstants.SP_SETID(8704), iLargeSprite);
                        }
                        break;
                    }
                }
            }

            // Blank
            for(int nBlank = 0; nBlank < m_pTemplateBlankImages.Count; nBlank++)
            {
                pimgGroup = m_pTemplateBlankImages[nBlank];
                pimgGroup.setImage(pSpriteTexture, SpriteConstants.SP_SETID(8704), iEmptySprite);
            }

            // Scroll View
            m_pScrollView.setContentSize(14 * spaceX, m_pScrollView.getDimensions().X);

            // Defaults
            m_iSelectedTemplateFile = 0;

            m_bLoaded = true;
        }

        /// <summary>
        /// Requires a prior LoadData, because m_pScrollView is created there. It disables physics
        /// input while the picker is open, clears the selection and scrolls back to the first
        /// column.
        /// </summary>
        public override void initImages()
        {
            base.initImages();

            PhysicsView.getInstance().PhysInput = false;
            m_iSelectedTemplateFile = 0;

            m_pScrollView.setContentOffset(0.0f, 0.0f);
        }

        public override void releaseImages()
        {
            base.releaseImages();
        }

        public override void close()
        {
            // Undoes initImages turning physics input off.
            PhysicsView.getInstance().PhysInput = true;
            syveTiaManager.getInstance().ResetEditorVars();
            syveTiaManager.getInstance().GetHudView().ResetInput();

            // Close the view
            base.close();
        }
        
        /// <summary>
        /// The back button goes through the same path as Cancel, so it plays the same sound and
        /// closes the view.
        /// </summary>
        public override void onDeviceButtonBack()
        {
            itrUIObjectButton pbtCancel = getButtonByName(ELVEVIO.elvevioHash.hashValue("m_btCancel"));

            cancelPressed(pbtCancel);
        }

        /// <summary>
        /// Returns 0 until a template has been pressed after the last LoadData or initImages.
        /// </summary>
        public UInt32 getSelectedTemplate()
        {
            return m_iSelectedTemplateFile;
        }
    }
}
