/*
 * Container view that loads a layout of text, image and button elements from a file and drives
 * them. Every element lives in m_listOfElements. A separate render list sets draw and update
 * order, and an input list sets touch order, with later entries on top. Input is dispatched from
 * the end of the input list backwards and only while this view is the ViewManager's current view.
 * Button actions are found by hashed name in a per-view map that falls back to EngineManager and
 * survives ClearObjects. setFrame and setPosition keep the edge bounds in step with centre and
 * size.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework;

namespace Implode
{
    public class itrHudView : itrBaseUIObject
    {
        /// <summary>
        /// Maps a hashed action name to its handler; filled by setFunction and read by getFunction.
        /// </summary>
        private Dictionary<uint, FUNC_PTR> m_pFunctionMap = new Dictionary<uint, FUNC_PTR>();

        /// <summary>
        /// Searched from the end, so the last entry gets touches first; it can hold an element
        /// twice because PushViewInput does not check.
        /// </summary>
        protected List<itrBaseUIObject> m_listOfElementsInput = new List<itrBaseUIObject>();    // Pre-ordered buffer before input
        /// <summary>
        /// Also drives Update; PushViewRender skips an element already present, but the After and
        /// Before variants do not check.
        /// </summary>
        protected List<itrBaseUIObject> m_listOfElementsRender = new List<itrBaseUIObject>();   // Pre-ordered buffer before rendering
        protected List<itrBaseUIObject> m_listOfElements = new List<itrBaseUIObject>();

        protected List<uint> m_listOfActionNames = new List<uint>();
        protected List<uint> m_listOfSpritesetNames = new List<uint>();

        /// <summary>
        /// Kept in step with centre and size by setFrame and setPosition; the horizontal bounds use
        /// the Y dimension and the vertical bounds the X dimension.
        /// </summary>
        protected float m_fLeft;
        protected float m_fRight;
        protected float m_fTop;
        protected float m_fBottom;

        protected bool m_bShouldLoadImages = true;
        public bool ShouldLoadImages { get { return m_bShouldLoadImages; } }

        protected Vector2 m_vLocalScrollViewCenter = Vector2.Zero;

        public itrHudView()
        {
        }

        public itrHudView(itrHudView pParent) : base(pParent)
        {
        }

        /// <summary>
        /// Each input handler below returns at once when this is false, so only the current view
        /// reacts to touches.
        /// </summary>
        public virtual bool ShouldHandleInput()
        {
            // Only handle input for the main view
            return (ViewManager.getInstance().getCurrentView() == this);
        }

        public override void Render()
        {
            // Manually set the hud projection matrix because the physics camera controls offsets per object
            Vector2 vHalfActualScreen = new Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf());
            // Builds an orthographic projection centred on the screen, with the Y half-extent as
            // left and right and the X half-extent as bottom and top; for a 400 by 240 half screen
            // that gives left -240, right 240, bottom -400 and top 400.
            Vector2 vTopLeft = -vHalfActualScreen;
            Vector2 vBottomRight = vHalfActualScreen;
            MainApp.getInstance.getHudEffect.Projection = Matrix.CreateOrthographicOffCenter(vTopLeft.Y, vBottomRight.Y, vTopLeft.X, vBottomRight.X, 0.0f, 10.0f);

            // Shifts every element by minus half the screen before the HUD rotation, so a position
            // of (0, 0) sits at (-400, -240) in the example above, a corner of the centred
            // projection.
            Matrix matTranslation = Matrix.CreateTranslation(-MainApp.getInstance.getActualScreenWidthHalf(), -MainApp.getInstance.getActualScreenHeightHalf(), 0.0f);
            Matrix mat = Matrix.Multiply(matTranslation, PhysicsView.getInstance().m_hudRotMat);
            MainApp.getInstance.getHudEffect.World = mat;

            // Only bother rendering views that are after the first opaque view
            int iStartIndex = 0;

            // Scans from the top entry down. It stops at the first element that is not a view and
            // then draws everything, skips views that are not opaque, and starts at the first
            // opaque view found. For [A, B opaque, C not opaque] drawing starts at B and A is not
            // drawn; with no opaque view it starts at 0.
            if (m_listOfElementsRender.Count > 0)
            {
                for (int i = m_listOfElementsRender.Count - 1; i >= 0; --i)
                {
                    if (m_listOfElementsRender[i] is itrBaseView == false)
                    {
                        iStartIndex = 0;
                        break;
                    }

                    if (((itrBaseView)m_listOfElementsRender[i]).m_bOpaque == false)
                        continue;

                    iStartIndex = i;
                    break;
                }
            }

            for (int i = iStartIndex; i < m_listOfElementsRender.Count; ++i)
            {
                // Nested HUDs other than the physics view set up their own projection through the
                // parameterless Render; everything else, PhysicsView included, draws with the
                // shared HUD effect.
                if (m_listOfElementsRender[i].getType() == eUIObjectType.UI_TYPE_HUD && m_listOfElementsRender[i] != PhysicsView.getInstance())
                    m_listOfElementsRender[i].Render();
                else
                    m_listOfElementsRender[i].Render(MainApp.getInstance.getHudEffect);
            }
        }

        public override void Update(float fTimeElapsed)
        {
            // Every element in the render list is updated, including those skipped by Render's
            // opaque cut; elements only in the input list are not.
            for (int i = 0; i < m_listOfElementsRender.Count; ++i)
                m_listOfElementsRender[i].Update(fTimeElapsed);
        }

        // Resets animation etc
        public virtual void Reset()
        {
        }

        public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
            if (ShouldHandleInput() == false)
                return;

            // Topmost first; once an element sets bValid the ones below it never see the touch.
            for (int i = m_listOfElementsInput.Count - 1; i >= 0; --i)
            {
                m_listOfElementsInput[i].HandleInputBegan(touches, ref bValid);
                if (bValid)
                    break;
            }
        }

        public override void HandleInputMove(TouchCollection touches)
        {
            if (ShouldHandleInput() == false)
                return;

            // Every input element gets move events, with no early stop.
            for (int i = m_listOfElementsInput.Count - 1; i >= 0; --i)
            {
                m_listOfElementsInput[i].HandleInputMove(touches);
            }
        }

        public override void HandleInputEnd(TouchCollection touches)
        {
            if (ShouldHandleInput() == false)
                return;

            // A handler may close a view and shrink the list: with three entries, if the one at
            // index 2 removes two elements, index 1 is then past the end and the loop stops.
            for (int i = m_listOfElementsInput.Count - 1; i >= 0; --i)
            {
                // Something might've been removed in the meantime
                if (i >= m_listOfElementsInput.Count)
                    break;

                m_listOfElementsInput[i].HandleInputEnd(touches);
            }
        }

        public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
        {
            if (ShouldHandleInput() == false)
                return;

            // bValid is passed along but, unlike in HandleInputBegan, never ends the loop.
            for (int i = m_listOfElementsInput.Count - 1; i >= 0; --i)
            {
                m_listOfElementsInput[i].HandleInputPersist(touches, ref bValid);
            }
        }

        public override void ResetInput()
        {
            for (int i = m_listOfElementsInput.Count - 1; i >= 0; --i)
            {
                m_listOfElementsInput[i].ResetInput();
            }
        }

        /// <summary>
        /// The function map is kept, so handlers registered once, for example by createInstance,
        /// survive a reload of the layout.
        /// </summary>
        public virtual void ClearObjects()
        {
            m_listOfSpritesetNames.Clear();
            m_listOfActionNames.Clear();
            m_listOfElementsInput.Clear();
            m_listOfElementsRender.Clear();
            m_listOfElements.Clear();
        }

        public override void LoadData(FileIO pFile, itrHudView pParent)
        {
            // Reads the name, skips one byte, then reads an element count; each element starts
            // with its type as an int, and the subtype's createInstance reads the rest.
            m_iName = pFile.readInt();

            pFile.readByte();	// Is Physical View
            int iTotal = (int)pFile.readInt();

            for (int i = 0; i < iTotal; ++i)
            {
                eUIObjectType eType = (eUIObjectType)pFile.readInt();

                // Only text, image and button entries are read; any other type reads nothing more,
                // so its data would be taken as the next entry's type.
                switch (eType)
                {
                    case eUIObjectType.UI_TYPE_TEXT:
                        {
                            itrUIObjectText pText = itrUIObjectText.createInstance(pFile, this);
							m_listOfElements.Add(pText);

                            // Default automatically to renders list
                            PushViewRender(pText);
                        }
                        break;
                    case eUIObjectType.UI_TYPE_IMAGE:
                        {
                            itrUIObjectImage pImage = itrUIObjectImage.createInstance(pFile, this);
							m_listOfElements.Add(pImage);

                            // Default automatically to renders list
                            PushViewRender(pImage);
                        }
                        break;
                    case eUIObjectType.UI_TYPE_BUTTON:
                        {
                            itrUIObjectButton pButton = itrUIObjectButton.createInstance(pFile, this);
							m_listOfElements.Add(pButton);

                            // Default automatically to renders list and inputs list
                            PushViewRender(pButton);
                            // Only buttons join the input list at load; text and images are only
                            // rendered.
                            PushViewInput(pButton);
                        }
                        break;
                }
            }

            //
            // The Actions need their frames recalcuated for sprites and all that etc
            //

            iTotal = (int)pFile.readInt();
            // Two counted lists of int names follow the elements, sprite sets first and then
            // actions; both append to what is already there, so ClearObjects must run before
            // loading again.
            for (int i = 0; i < iTotal; ++i)
                m_listOfSpritesetNames.Add(pFile.readInt());

            iTotal = (int)pFile.readInt();
            for (int i = 0; i < iTotal; ++i)
                m_listOfActionNames.Add(pFile.readInt());
        }

        public virtual void PushCommonElementsFront()
        {
        }

        public virtual void PushCommonElementsBack()
        {
        }

        public override itrBaseUIObject.eUIObjectType getType()
        {
            return eUIObjectType.UI_TYPE_HUD;
        }

        /// <summary>
        /// Returns the first match in element order: a text element with this name, or the title
        /// text of an image or button, which is why buttons are cast to itrUIObjectImage. Returns
        /// null when nothing matches.
        /// </summary>
        public itrUIObjectText getTextByName(uint iName)
        {
            itrBaseUIObject pObj = null;
            itrUIObjectImage pImage = null;

            int iTotal = m_listOfElements.Count;

            for (int i = 0; i < iTotal; ++i)
            {
                pObj = m_listOfElements[i];

                if (pObj.getType() == eUIObjectType.UI_TYPE_TEXT)
                {
                    if (pObj.getName() == iName)
                        return (itrUIObjectText)pObj;
                }
                else if (pObj.getType() == eUIObjectType.UI_TYPE_IMAGE || pObj.getType() == eUIObjectType.UI_TYPE_BUTTON)
                {
                    pImage = (itrUIObjectImage)pObj;
                    if (pImage.getTitleText().getName() == iName)
                        return (itrUIObjectText)pImage.getTitleText();
                }
            }

            return null;
        }

        public itrUIObjectImage getImageByName(uint iName)
        {
            itrBaseUIObject pObj = null;

            int iTotal = m_listOfElements.Count;

            for (int i = 0; i < iTotal; ++i)
            {
                pObj = m_listOfElements[i];

                if (pObj.getType() == eUIObjectType.UI_TYPE_IMAGE)
                {
                    if (pObj.getName() == iName)
                        return (itrUIObjectImage)pObj;
                }
            }

            return null;
        }

        /// <summary>
        /// Linear search over this view's direct elements; returns null when no button has the
        /// name.
        /// </summary>
        public itrUIObjectButton getButtonByName(uint iName)
        {
            itrBaseUIObject pObj = null;

            int iTotal = m_listOfElements.Count;

            for (int i = 0; i < iTotal; ++i)
            {
                pObj = m_listOfElements[i];

                if (pObj.getType() == eUIObjectType.UI_TYPE_BUTTON)
                {
                    if (pObj.getName() == iName)
                        return (itrUIObjectButton)pObj;
                }
            }

            return null;
        }

        //*
        //* This function adds a view to the list of input views
        //*

        public void PushViewInput(itrBaseUIObject pView)
        {
            m_listOfElementsInput.Add(pView);
        }

        /// <summary>
        /// Inserts right after pViewBefore; if pViewBefore is the last entry, missing or null, the
        /// element is appended instead. For [a, b, c], inserting x after b gives [a, b, x, c].
        /// </summary>
        public void PushViewInputAfter(itrBaseUIObject pView, itrBaseUIObject pViewBefore)
        {
            int index = -1;

            if (pViewBefore != null)
            {
                int iSize = m_listOfElementsInput.Count;

                for (int i = 0; i < iSize; ++i)
                {
                    itrBaseUIObject pObj = m_listOfElementsInput[i];
                    if (pObj == pViewBefore)
                    {
                        if (i != (iSize - 1))
                            index = i + 1;
                        break;
                    }
                }
            }

            if (index != -1)
                m_listOfElementsInput.Insert(index, pView);
            else
                m_listOfElementsInput.Add(pView);
        }

        /// <summary>
        /// Inserts at pViewAfter's index so the new element sits just below it in input order: for
        /// [a, b, c], inserting x before b gives [a, x, b, c]. A missing or null pViewAfter
        /// appends, which puts the element on top instead.
        /// </summary>
        public void PushViewInputBefore(itrBaseUIObject pView, itrBaseUIObject pViewAfter)
        {
            int index = -1;

            if (pViewAfter != null)
            {
                int iSize = m_listOfElementsInput.Count;

                for (int i = 0; i < iSize; ++i)
                {
                    itrBaseUIObject pObj = m_listOfElementsInput[i];
                    if (pObj == pViewAfter)
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (index != -1)
                m_listOfElementsInput.Insert(index, pView);
            else
                m_listOfElementsInput.Add(pView);
        }

        //*
        //* This function adds a view to the list of render views
        //*

        public void PushViewRender(itrBaseUIObject pView)
        {
            // Duplicates are skipped, so an element added only through this method is drawn and
            // updated once per frame.
            if (m_listOfElementsRender.Contains(pView) == false)
                m_listOfElementsRender.Add(pView);
        }

        /// <summary>
        /// Uses the same placement rules as PushViewInputAfter, applied to draw and update order.
        /// </summary>
        public void PushViewRenderAfter(itrBaseUIObject pView, itrBaseUIObject pViewBefore)
        {
            int index = -1;

            if (pViewBefore != null)
            {
                int iSize = m_listOfElementsRender.Count;

                for (int i = 0; i < iSize; ++i)
                {
                    itrBaseUIObject pObj = m_listOfElementsRender[i];
                    if (pObj == pViewBefore)
                    {
                        if (i != (iSize - 1))
                            index = i + 1;
                        break;
                    }
                }
            }

            if (index != -1)
                m_listOfElementsRender.Insert(index, pView);
            else
                m_listOfElementsRender.Add(pView);
        }

        /// <summary>
        /// Same as PushViewInputBefore for the render list; a missing target appends the element at
        /// the end.
        /// </summary>
        public void PushViewRenderBefore(itrBaseUIObject pView, itrBaseUIObject pViewAfter)
        {
            int index = -1;

            if (pViewAfter != null)
            {
                int iSize = m_listOfElementsRender.Count;

                for (int i = 0; i < iSize; ++i)
                {
                    itrBaseUIObject pObj = m_listOfElementsRender[i];
                    if (pObj == pViewAfter)
                    {
                        index = i;
                        break;
                    }
                }
            }

            if (index != -1)
                m_listOfElementsRender.Insert(index, pView);
            else
                m_listOfElementsRender.Add(pView);
        }

        //*
        //* This function adds a view to the list of all views (nothing more)
        //*

        public void PushView(itrBaseUIObject pView)
        {
            m_listOfElements.Add(pView);
        }

        //*
        //* This function adds a custom function for our game
        //*

        public void setFunction(FUNC_PTR pFunction, uint iFuncName)
        {
            // Registering a name again replaces the earlier handler instead of throwing, as
            // Dictionary.Add would for a duplicate key.
            if (m_pFunctionMap.ContainsKey(iFuncName))
                m_pFunctionMap[iFuncName] = pFunction;
            else
                m_pFunctionMap.Add(iFuncName, pFunction);
        }

        public FUNC_PTR getFunction(uint iFuncName)
        {
            if (m_pFunctionMap.ContainsKey(iFuncName))
                return m_pFunctionMap[iFuncName];

            // Names not set on this view resolve through EngineManager's global table.
            return EngineManager.Instance.getFunction(iFuncName);
        }

        /// <summary>
        /// Every subview goes into the full element list, so name lookups and ClearObjects cover it
        /// even when it is neither drawn nor given input.
        /// </summary>
        public virtual void AddSubview(itrBaseUIObject pView, bool bRender, bool bInput)
        {
            PushView(pView);

            if (bRender)
                PushViewRender(pView);

            if (bInput)
                PushViewInput(pView);
        }

        public void RemoveSubview(itrBaseUIObject pView)
        {
            // List.Remove drops only the first occurrence from each list, so an element pushed
            // twice into the input list stays there once.
            m_listOfElements.Remove(pView);
            m_listOfElementsRender.Remove(pView);
            m_listOfElementsInput.Remove(pView);
        }

        // UI Things
        public override void setFrame(float x, float y)
        {
            // Recomputes the bounds from the new size around the current centre: for a centre of
            // (100, 50) and size (40, 80), left is 60, right 140, top 30 and bottom 70.
            base.setFrame(x, y);

            m_fLeft = m_vCenter.X - m_vDimensions.Y / 2;
            m_fRight = m_vCenter.X + m_vDimensions.Y / 2;
            m_fTop = m_vCenter.Y - m_vDimensions.X / 2;
            m_fBottom = m_vCenter.Y + m_vDimensions.X / 2;
        }

        public virtual void setLocalScrollViewCenter(float x, float y)
        {
            m_vLocalScrollViewCenter.X = x;
            m_vLocalScrollViewCenter.Y = y;
        }

        public virtual Vector2 getLocalScrollViewCenter()
        {
            return m_vLocalScrollViewCenter;
        }

        public virtual void setPosition(float x, float y)
        {
            // Returns early when the centre is unchanged, so child offsets are only recomputed on
            // a real move.
            if (m_vCenter.X == x && m_vCenter.Y == y)
                return;

            m_vCenter.X = x;
            m_vCenter.Y = y;

            m_fLeft = m_vCenter.X - m_vDimensions.Y / 2;
            m_fRight = m_vCenter.X + m_vDimensions.Y / 2;
            m_fTop = m_vCenter.Y - m_vDimensions.X / 2;
            m_fBottom = m_vCenter.Y + m_vDimensions.X / 2;

            Vector2 vNewCenter = new Vector2(m_fRight, m_fBottom);

            //
            // Now that the position of this HUD has been moved, its sub-views need to know their offset
            // from their original intended location
            //

            int iTotal = m_listOfElementsRender.Count;
            // Only image, button and text elements in the render list get new offsets; nested
            // views and elements outside the render list keep theirs.
            for (int i = 0; i < iTotal; ++i)
            {
                itrBaseUIObject pObj = m_listOfElementsRender[i];
                if (pObj.getType() == eUIObjectType.UI_TYPE_IMAGE)
                {
                    itrUIObjectImage pImage = (itrUIObjectImage)pObj;
                    Vector2 vNewDir = pImage.getPosition();
                    pImage.setOffset(vNewCenter - (vNewDir + vNewDir));
                }
                else if (pObj.getType() == eUIObjectType.UI_TYPE_BUTTON)
                {
                    itrUIObjectButton pImage = (itrUIObjectButton)pObj;
                    Vector2 vNewDir = pImage.getPosition();
                    pImage.setOffset(vNewCenter - (vNewDir + vNewDir));
                }
                else if (pObj.getType() == eUIObjectType.UI_TYPE_TEXT)
                {
                    itrUIObjectText pText = (itrUIObjectText)pObj;
                    Vector2 vNewDir = pText.getPosition();
                    pText.setOffset(vNewCenter - (vNewDir + vNewDir));
                }
            }
        }
    };
}
