using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
	/// <summary>
	/// A table row that keeps its bounds in rotated screen space and reports a tap only when a
	/// touch both presses and releases inside it.
	/// </summary>
	public class itrUIObjectTableViewCell : itrHudView
	{
		public int m_iTag;
		
		///	<summary>Identifier for an instance of the cell</summary>
		public uint m_iCellIdentifier;
		public bool m_bInUse;
		
		///	<summary>Array of touch IDs who start from within this cell</summary>
		private List<TouchLocation> m_vPressDownIds;
		
		/// <summary>Is the cell selected</summary>
		protected bool m_bSelected;
		protected bool m_bHighlight;
		protected bool m_bDisableInput = false;
		
		public int Row
		{
			get
			{
				return m_iRow;
			}
			
			set
			{
				m_iRow = value;
			}
		}
		

		public int Section
		{
			get
			{
				return m_iSection;
			}
			
			set
			{
				m_iSection = value;
			}
		}

		///	<summary>Which row in the table this cell is</summary>
		protected int m_iRow = -1;
		
		///	<summary>Which section in the table this cell is</summary>
		protected int m_iSection = -1;
		
		public int m_iIndex = -1;
		
		///	<summary>Centre of this cell within the scroll view</summary>
		protected Vector2 m_vLocalScrollViewCentre = Vector2.Zero;
		
		protected itrUIObjectTableViewCell( itrUIObjectTableView pParent, uint iCellIdentifier )
			: base(pParent)
		{
			m_iCellIdentifier = iCellIdentifier;
			
			// add ourself to the parent so when we are used it knows which one we reference
			if (pParent != null)
			{
				pParent.addCell(iCellIdentifier, this);
			}
			
			// Width and height swap here because the cell is drawn rotated by 90 degrees, so its
			// on-screen X extent comes from the Y dimension.
			m_fLeft = m_vCenter.X - m_vDimensions.Y / 2.0f;
			m_fRight = m_vCenter.X + m_vDimensions.Y / 2.0f;
			
			m_fTop = m_vCenter.Y - m_vDimensions.X / 2.0f;
			m_fBottom = m_vCenter.Y + m_vDimensions.X / 2.0f;
			
			m_vPressDownIds = new List<TouchLocation>();
		}
		
		public static itrUIObjectTableViewCell createInstance( itrUIObjectTableView pParent, uint iCellIdentifier )
		{
			itrUIObjectTableViewCell pView = new itrUIObjectTableViewCell(pParent, iCellIdentifier);
			
			if (pView == null)
			{
				return null;
			}

			return pView;
		}
		
		///	<summary>Set the frame(size) of the UIObject</summary>
		public override void setFrame( float x, float y )
		{
			base.setFrame(x,y);
			
			// Bounds must be recomputed after every resize, or PointInside keeps testing the old
			// size.
			m_fLeft = m_vCenter.X - m_vDimensions.Y / 2.0f;
			m_fRight = m_vCenter.X + m_vDimensions.Y / 2.0f;
			
			m_fTop = m_vCenter.Y - m_vDimensions.X / 2.0f;
			m_fBottom = m_vCenter.Y + m_vDimensions.X / 2.0f;
		}
		
		/// <summary>Should the cell appear to be highlighted?</summary>
		public virtual void setShouldHighlight( bool bHighlight )
		{
			m_bHighlight = bHighlight;
		}
		
		public override void setLocalScrollViewCenter( float x, float y )
		{
			m_vLocalScrollViewCentre.X = x;
			m_vLocalScrollViewCentre.Y = y;
		}
		
		public override Vector2 getLocalScrollViewCenter()
		{
			return m_vLocalScrollViewCentre;
		}
		
		public override void setPosition (float x, float y)
		{
			// Returning early when nothing moved skips recomputing the bounds and re-offsetting
			// every child.
			if ((m_vCenter.X == x) && (m_vCenter.Y == y))
			{
				return;
			}
			
			m_vCenter.X = x;
			m_vCenter.Y = y;
			
			m_fLeft = m_vCenter.X - m_vDimensions.Y / 2.0f;
			m_fRight = m_vCenter.X + m_vDimensions.Y / 2.0f;
			
			m_fTop = m_vCenter.Y - m_vDimensions.X / 2.0f;
			m_fBottom = m_vCenter.Y + m_vDimensions.X / 2.0f;
			
			// now offset all of our render children by the center so they appear correct
			Vector2 vHalfSize = new Vector2(m_fRight, m_fBottom);
			Vector2 vPosition;
			
			// Only image, button and text children are offset; any other render child keeps its
			// own placement.
			int listCount = m_listOfElementsRender.Count;
			for (int i = 0; i < listCount; ++i)
			{
				itrBaseUIObject pObject = m_listOfElementsRender[i];
				
				if (pObject.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_IMAGE)
				{
					itrUIObjectImage pImage = (itrUIObjectImage)pObject;
					vPosition = pImage.getPosition();
					
					// The offset is the max corner minus twice the child's own position, so a
					// child at (10, 5) in a cell with max corner (400, 80) gets (380, 70).
					pImage.setOffset(vHalfSize - (vPosition + vPosition));
				}
				else if (pObject.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_BUTTON)
				{
					itrUIObjectButton pImage = (itrUIObjectButton)pObject;
					vPosition = pImage.getPosition();
					
					pImage.setOffset(vHalfSize - (vPosition + vPosition));
				}
				else if (pObject.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_TEXT)
				{
					itrUIObjectText pImage = (itrUIObjectText)pObject;
					vPosition = pImage.getPosition();
					
					pImage.setOffset(vHalfSize - (vPosition + vPosition));
				}
			}
		}
		
		// #### Functions ####
		public override void Render()
		{
			base.Render();
		}
		
		public override void AddSubview( itrBaseUIObject pView, bool bRender, bool bInput = false )
		{
			PushView( pView );

			if ( bRender )
			{
				PushViewRender( pView );
			}
			
			if ( bInput )
			{
				PushViewInput( pView );
			}
			
			// now offset all of our render children by the center so they appear correct
			Vector2 vHalfSize = new Vector2(m_fRight, m_fBottom);
			Vector2 vPosition;
			
			int listCount = m_listOfElementsRender.Count;
			for (int i = 0; i < listCount; ++i)
			{
				itrBaseUIObject pObject = m_listOfElementsRender[i];
				
				if (pObject.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_IMAGE)
				{
					itrUIObjectImage pImage = (itrUIObjectImage)pObject;
					vPosition = pImage.getPosition();
					
					pImage.setOffset(vHalfSize - (vPosition + vPosition));
				}
				else if (pObject.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_BUTTON)
				{
					itrUIObjectButton pImage = (itrUIObjectButton)pObject;
					vPosition = pImage.getPosition();
					
					pImage.setOffset(vHalfSize - (vPosition + vPosition));
				}
				else if (pObject.getType() == itrBaseUIObject.eUIObjectType.UI_TYPE_TEXT)
				{
					itrUIObjectText pImage = (itrUIObjectText)pObject;
					vPosition = pImage.getPosition();
					
					pImage.setOffset(vHalfSize - (vPosition + vPosition));
				}
			}
		}
		
		///	<summary>Reset the state which handles input</summary>
		public override void ResetInput()
		{
			base.ResetInput();
			
			// Forgetting the held touch IDs means a press begun before this reset can never
			// complete a tap.
			m_vPressDownIds.Clear();
		}
		
		/// <summary>Is this point inside the cell?</summary>
		public bool PointInside( float x1, float y1)
		{
			if ((m_fLeft > x1) || (m_fRight < x1))
			{
				return false;
			}
			
			// invert the y, as we want bottom left origin
			if ((m_fTop > MainApp.getInstance.getActualScreenHeight() - y1) ||
			    (m_fBottom < MainApp.getInstance.getActualScreenHeight() - y1))
			{
				return false;
			}

			return true;
		}
		
		//#### Input ####

		/// 	<summary>Called on intial touch down</summary>
		public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
		{
			// Clearing the selection and the held IDs at every press means only touches from this
			// gesture can select the cell.
			m_bSelected = false;
			ResetInput();
			
			base.HandleInputBegan(touches, ref bValid);
			// When a child has already claimed the touch, the cell does not record it and cannot
			// become selected.
			if(bValid)
			{
				// early out : no point in continuing if handled
				return;
			}
			
			int iNumTouches = touches.Count;
			bValid = false;
			int i;
			
			// test to see if we have touched down within the cell
			for (i = 0; i < iNumTouches; ++i)
			{
				TouchLocation pTouch = touches[i];
				
				if (pTouch.State != TouchLocationState.Pressed)
				{
					continue;
				}

				Vector2 vPos = pTouch.Position;
				
				if (m_bDisableInput == true)
				{
					continue;
				}
				
				// The touch is rotated into the cell's space by passing (screenWidth - y, x) as
				// the point.
				if (PointInside(MainApp.getInstance.getActualScreenWidth() - vPos.Y, vPos.X) == false)
				{
					continue;
				}
				
				// Only the first pressed touch inside the cell is kept; further simultaneous
				// presses are ignored.
				if (m_vPressDownIds.Count == 0)
				{
					m_vPressDownIds.Add(pTouch);
					
					bValid = true; // mark this touch as valid so it stops getting processed
				}
			}
		}
		
		/// 	<summary>Called on every touch move</summary>
		public override void HandleInputMove( TouchCollection touches )
		{
			base.HandleInputMove(touches);
			
			int iNumTouches = touches.Count;

			// test to see if we have touched down within the cell
			for (int i = 0; i < iNumTouches; ++i)
			{
				TouchLocation pTouch = touches[i];
				
				if (pTouch.State != TouchLocationState.Moved)
				{
					continue;
				}

				Vector2 vPos = pTouch.Position;
				
				// A touch that stays inside changes nothing; the search loop below only breaks and
				// has no effect.
				if (m_bDisableInput == false && PointInside(MainApp.getInstance.getActualScreenWidth() - vPos.Y, vPos.X) == true)
				{
					// check to see if it was a pressdown start ID
					int numTouches = m_vPressDownIds.Count;
					
					for ( int j = 0; j < numTouches; ++j )
					{
						if (pTouch.Id == m_vPressDownIds[j].Id)
						{
							break;
						}
					}
				}
				else
				{
					int iClearID = -1;
					
					// test to see if it was one we previously had!
					int numTouches = m_vPressDownIds.Count;
					for (int j = 0; j < numTouches; ++j )
					{
						if (pTouch.Id == m_vPressDownIds[j].Id)
						{
							iClearID = j;
							break;
						}
					}
					
					// A touch that slides out of the cell is dropped, so releasing it later cannot
					// select the cell.
					if (iClearID != -1 )
					{
						m_vPressDownIds.RemoveAt(iClearID);
					}
				}
			}
		}
		
		/// 	<summary>Called on touch end</summary>
		public override void HandleInputEnd( TouchCollection touches )
		{
			base.HandleInputEnd(touches);
			
			int iNumTouches = touches.Count;
			
			// Selection is reset on every end event, so it reports only the release handled in
			// this call.
			m_bSelected = false;
			
			// test to see if we have touched down within the cell
			for (int i = 0; i < iNumTouches; ++i)
			{
				TouchLocation pTouch = touches[i];
				
				if (pTouch.State != TouchLocationState.Released )
				{
					continue;
				}
				
				Vector2 vPos = pTouch.Position;
				
				int iClearID = -1;
				
				// test to see if it was one we previously had!
				if (PointInside( MainApp.getInstance.getActualScreenWidth() - vPos.Y, vPos.X ) == true )
				{
					// check to see if it was a pressdown start ID
					for (int j = 0, numPressDown = m_vPressDownIds.Count; j < numPressDown; ++j)
					{
						if (pTouch.Id == m_vPressDownIds[j].Id)
						{
							iClearID = j;
							break;
						}
					}
				}

				if (iClearID != -1)
				{
					m_vPressDownIds.RemoveAt(iClearID);
					
					// Selection needs the last held touch released inside the cell while input is
					// enabled.
					if (m_vPressDownIds.Count == 0 && m_bDisableInput == false && PointInside(MainApp.getInstance.getActualScreenWidth() - vPos.Y, vPos.X) == true )
					{
						// only time we should select this cell, is when we're in a valid region
						m_bSelected = true;
					}
				}
			}
		}
		
		/// 	<summary>Called during Update</summary>
		public override void HandleInputPersist( TouchCollection touches, ref bool bValid )
		{
			base.HandleInputPersist(touches, ref bValid);
		}
		
		/// <summary>
		/// Returns true only when this call's release completes a tap that began inside the cell.
		/// </summary>
		public bool TouchUp( TouchCollection touches )
		{
			// release all touches
			HandleInputEnd(touches);
			
			return m_bSelected;
		}
		
		public override bool ShouldHandleInput()
		{
			// Assumes a parent was given; a cell built with a null parent would throw here.
			return m_pParent.ShouldHandleInput();
		}
	}
}
