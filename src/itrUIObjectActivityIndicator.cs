/*
 * Image UI object that starts hidden and is visible only while it is animating. createInstance
 * sets its size and centre, rebuilds the vertices, adds a title text centred on the object, and
 * gives each of the six vertices the object's colour and a zero texture coordinate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Implode
{
	public class itrUIObjectActivityIndicator : itrUIObjectImage
	{
		bool m_bAnimating;

		public itrUIObjectActivityIndicator(itrHudView pParent)
			: base(pParent)
		{
			m_bHidden = true;
		}

		public static itrUIObjectActivityIndicator createInstance(Vector2 dimensions, Vector2 center, itrHudView pParent)
		{
			itrUIObjectActivityIndicator pObject = new itrUIObjectActivityIndicator(pParent);

			if (pObject == null)
			{
				return null;
			}

			pObject.m_vDimensions = dimensions;
			pObject.m_vCenter = center;
			pObject.m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();

			pObject.RebuildVerts();

			pObject.m_pTitleText = itrUIObjectText.createInstance(25, pParent);
			pObject.m_pTitleText.setCenter(pObject.m_vCenter.X, pObject.m_vCenter.Y);
			pObject.m_pTitleText.setAlignment(Font.Alignment.ALIGN_CENTER);
			pObject.m_pTitleText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);

			for(int iCounter = 0; iCounter < 6; iCounter++)
			{
				pObject.m_renderVertexData[iCounter].Color = new Color(pObject.m_fRed, pObject.m_fGreen, pObject.m_fBlue, pObject.m_fAlpha);
				pObject.m_renderVertexData[iCounter].TextureCoordinate = new Vector2(0.0f, 0.0f);
			}

			return pObject;
		}

		/// <summary>
		/// The animating and visible flags always change together, so stopAnimating returns the
		/// indicator to the hidden state the constructor sets.
		/// </summary>
		public void startAnimating()
		{
			m_bAnimating = true;
			m_bHidden = false;
		}

		public void stopAnimating()
		{
			m_bAnimating = false;
			m_bHidden = true;
		}
	}
}
