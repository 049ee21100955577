/*
 * Base for every HUD element. It holds the parent view, the hashed name, the centre, size,
 * rotation, colour and drift offset. It also provides empty virtual hooks for rendering, updating
 * and touch handling that subclasses override. LoadData reads the shared fields from a layout file
 * in a fixed order, and getType lets containers such as itrHudView choose the right cast for each
 * element.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
    // All objects should inherit from here
    public class itrBaseUIObject
    {
        /// <summary>
        /// itrHudView's load loop and name lookups branch on these values, so each subclass must
        /// return the one matching its class for the casts there to hold.
        /// </summary>
        public enum eUIObjectType
        {
            UI_TYPE_NONE,
            UI_TYPE_BUTTON,
            UI_TYPE_IMAGE,
            UI_TYPE_TEXT,
            UI_TYPE_HUD,
            UI_TYPE_STAR_RATING,
            UI_TYPE_SCROLLVIEW,
            UI_TYPE_TABLEVIEW,
            UI_TYPE_TEXTBOX
        };

        protected itrHudView m_pParent;
        /// <summary>
        /// Hashed name compared by itrHudView's getTextByName, getImageByName and getButtonByName.
        /// </summary>
        protected uint m_iName;
        protected bool m_bCollidesHUD;

        protected Vector2 m_vCenter;
        protected Vector2 m_vOffset;	// How far this object has drifted off from its original intended location
        protected Vector2 m_vDimensions;
        protected float m_fRotatedAngle;
        protected float m_fAlpha = 1.0f;
        protected float m_fRed = 1.0f;
        protected float m_fGreen = 1.0f;
        protected float m_fBlue = 1.0f;
        protected bool m_bHidden = false;

        protected itrBaseUIObject() // C++ iOS port requires at least an empty default constructor
        {
            // m_vOffset is not assigned here, but as a struct field it starts at zero, the same as
            // in the other constructor.
            m_vCenter = new Vector2(0.0f, 0.0f);
            m_vDimensions = new Vector2(0.0f, 0.0f);
            m_pParent = null;
        }

        protected itrBaseUIObject(itrHudView pParent)
        {
            m_vCenter = new Vector2(0.0f, 0.0f);
            m_vDimensions = new Vector2(0.0f, 0.0f);
            m_vOffset = new Vector2(0.0f, 0.0f);
            m_pParent = pParent;
        }

        public virtual void Render(BasicEffect pEffect)
        {
        }

        // For things which don't like the BasicEffect, need to find a way to make it generic later
        public virtual void Render()
        {
        }

        public virtual void Update(float fTimeElapsed)
        {
        }

        /// <summary>
        /// Implementations set bValid to claim a touch; itrHudView stops offering the began event
        /// to further elements once it is true.
        /// </summary>
        public virtual void HandleInputBegan(TouchCollection touches, ref bool bValid)
        {
        }

        public virtual void HandleInputMove(TouchCollection touches)
        {
        }

        public virtual void HandleInputEnd(TouchCollection touches)
        {
        }

        public virtual void HandleInputPersist(TouchCollection touches, ref bool bValid)
        {
        }

        // For now in the absense of destructors
        public virtual void ResetInput()
        {
        }

        public virtual void LoadData(FileIO pFile)
        {
            // Loads with no parent; the base two-argument version does not use the parent.
            LoadData(pFile, null);
        }

        public virtual void LoadData(FileIO pFile, itrHudView pParent)
        {
            // Reads one int and then nine floats in exactly this order; the layout file must
            // match, or every later field is misread.
            m_iName = pFile.readInt();

            m_vCenter.X = pFile.readFloat();
            m_vCenter.Y = pFile.readFloat();
            m_vDimensions.X = pFile.readFloat();
            m_vDimensions.Y = pFile.readFloat();
            m_fRotatedAngle = pFile.readFloat();
            m_fAlpha = pFile.readFloat();
            m_fRed = pFile.readFloat();
            m_fGreen = pFile.readFloat();
            m_fBlue = pFile.readFloat();
        }

        // UI Things
        public virtual void setFrame(float x, float y)
        {
            m_vDimensions.X = x;
            m_vDimensions.Y = y;
        }

        public virtual void setAlpha(float alpha)
        {
            m_fAlpha = alpha;
        }

        public virtual void setOffset(Vector2 vOffset)
        {
            m_vOffset = vOffset;
        }

        public virtual eUIObjectType getType() { return eUIObjectType.UI_TYPE_NONE; }

        public uint getName() { return m_iName; }
        /// <summary>
        /// Returns a copy of the Vector2 struct, so changing the result does not move the element.
        /// </summary>
        public Vector2 getPosition() { return m_vCenter; }
        public Vector2 getDimensions() { return m_vDimensions; }
        public itrHudView getParent() { return m_pParent; }
    };
}
