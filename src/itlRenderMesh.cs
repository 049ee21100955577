/*
 * Builds flat meshes of two-dimensional vertices and keeps a matching array of XNA vertices for
 * drawing. A mesh comes either from a width and height, as a quad made of two triangles, or from
 * vertex counts and floats read from a resource file. Each frame a caller passes a position and an
 * angle to ConvertLocalToWorld, which rotates and moves the local vertices with a Box2D transform
 * and writes the X and Y of the render vertices. The colour and alpha setters fill the same render
 * vertices, and every per-vertex loop touches only the first m_iNumberOfVerts entries.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Box2D.XNA;

using System;
using System.Collections.Generic;

namespace Implode
{
	public class itlRenderMesh
	{
        private const int VERTEX_COUNT = 6;
        /// <summary>
        /// Number of vertices the loops process, so the local and render arrays must hold at least
        /// this many entries.
        /// </summary>
        public int m_iNumberOfVerts = VERTEX_COUNT;
		public VertexPositionColorTexture[] m_pRenderData;
		public Vector2[] m_localVertices;

		/// <summary>
		/// Scratch transform reused by every ConvertLocalToWorld call, so converting a mesh does
		/// not allocate.
		/// </summary>
		private Transform m_xForm;
        private Vector2 m_vTempWorldVert = Vector2.Zero;
        private Mat22 m_tempMat22 = new Mat22(0.0f);

		//-----------------------------------------------------------------------
		// Constructor 
		//-----------------------------------------------------------------------
		private itlRenderMesh()
		{
			m_xForm = new Transform(Vector2.Zero, ref m_tempMat22);
		}


		//-----------------------------------------------------------------------
		// Copy Constructor
		//-----------------------------------------------------------------------
		public itlRenderMesh(itlRenderMesh copy)
		{
			m_xForm = new Transform(Vector2.Zero, ref m_tempMat22);
			// Both arrays hold structs, so the new mesh gets its own vertex values and later
			// changes to either mesh leave the other alone.
			m_iNumberOfVerts = copy.m_iNumberOfVerts;
			m_localVertices = new Vector2[m_iNumberOfVerts];
			for (int i = 0; i < m_iNumberOfVerts; i++)
			{
				m_localVertices[i] = copy.m_localVertices[i];
			}

			m_pRenderData = new VertexPositionColorTexture[copy.m_pRenderData.Length];
			copy.m_pRenderData.CopyTo(m_pRenderData, 0);
		}


		//------------------------------------------------------------------------------
		// createInstance() - creates a square render mesh of the given size
		//------------------------------------------------------------------------------
		public static itlRenderMesh createInstance(float fWidth, float fHeight)
		{
			itlRenderMesh pNew = new itlRenderMesh();
			if (pNew == null)
			{
				return null;
			}

            pNew.m_iNumberOfVerts = VERTEX_COUNT;

			// create one square
			pNew.m_localVertices = new Vector2[VERTEX_COUNT];
			pNew.m_pRenderData = new VertexPositionColorTexture[VERTEX_COUNT];

			// x scale
			float halfWidth = fWidth / 2.0f;
			// For a width of 4 and a height of 2, the vertices are (-2,-1), (-2,1), (2,1) and
			// (-2,-1), (2,1), (2,-1), which are two triangles sharing the diagonal from (-2,-1) to
			// (2,1).
			pNew.m_localVertices[0].X = -halfWidth;
			pNew.m_localVertices[1].X = -halfWidth;
            pNew.m_localVertices[2].X = halfWidth;
            pNew.m_localVertices[3].X = -halfWidth;
            pNew.m_localVertices[4].X = halfWidth;
            pNew.m_localVertices[5].X = halfWidth;
			float halfHeight = fHeight / 2.0f;
			pNew.m_localVertices[0].Y = -halfHeight;
			pNew.m_localVertices[1].Y = halfHeight;
            pNew.m_localVertices[2].Y = halfHeight;
            pNew.m_localVertices[3].Y = -halfHeight;
            pNew.m_localVertices[4].Y = halfHeight;
            pNew.m_localVertices[5].Y = -halfHeight;
			for (int i = 0; i < pNew.m_iNumberOfVerts; i++)
			{
				// Z starts at zero and stays there, because ConvertLocalToWorld writes only X and
				// Y.
				pNew.m_pRenderData[i].Position = new Vector3(0,0,0);
				pNew.m_pRenderData[i].TextureCoordinate = new Vector2(0, 0);
			}

			return pNew;
		}

		//------------------------------------------------------------------------------
		// createInstance() - constructor for creating a render mesh from the resource file
		//------------------------------------------------------------------------------
		public static itlRenderMesh createInstance(FileIO pFile)
		{
			itlRenderMesh pNew = new itlRenderMesh();
			if (pNew == null)
			{
				return null;
			}

			// get vertices
			pNew.m_iNumberOfVerts = (int)pFile.readByte() / 2;
			// reading in two values at a time in order, so divide by two

			byte size = pFile.readByte();
			// Each size byte must be at least the vertex count, because the loops index up to
			// m_iNumberOfVerts.
			pNew.m_localVertices = new Vector2[size];
			for (int a = 0; a < pNew.m_iNumberOfVerts; a++)
			{
				pNew.m_localVertices[a].X = pFile.readFloat();
				pNew.m_localVertices[a].Y = pFile.readFloat();
			}

			// get uv map data
			size = pFile.readByte();
			pNew.m_pRenderData = new VertexPositionColorTexture[size];
			for (int a = 0; a < pNew.m_iNumberOfVerts; a++)
			{
				// Only texture coordinates come from the file; positions stay zero until
				// ConvertLocalToWorld, and colours stay zero until a setter runs.
				pNew.m_pRenderData[a].TextureCoordinate.X = pFile.readFloat();
				pNew.m_pRenderData[a].TextureCoordinate.Y = pFile.readFloat();
			}

			return pNew;
		}


		//-----------------------------------------------------------------------------------
		// Converts the local vertex data to the world vertex data used for rendering 
		// m_pRenderData.
		//-----------------------------------------------------------------------------------
		public void ConvertLocalToWorld(Vector2 position, float fRadAngle)
		{
			// convert vertices to world vertex
			m_xForm.Position = position;
			// Set makes R a rotation by the angle in radians, and Multiply returns Position plus R
			// times the local vertex. For a position of (10,0), an angle of pi/2 and a local
			// vertex of (2,1), R gives (-1,2), so the result is (9,2).
			m_xForm.R.Set(fRadAngle);
            m_vTempWorldVert.X = 0; m_vTempWorldVert.Y = 0;
			for (int a=0; a<m_iNumberOfVerts; a++)
			{
				m_vTempWorldVert = MathUtils.Multiply(ref m_xForm, m_localVertices[a]);
				m_pRenderData[a].Position.X = m_vTempWorldVert.X;
				m_pRenderData[a].Position.Y = m_vTempWorldVert.Y;
			}
		}

		//-----------------------------------------------------------------------
		// setRenderColorData()
		//-----------------------------------------------------------------------
		public void setRenderColorData(byte[] color)
		{
			// color must hold at least four bytes in red, green, blue, alpha order, and every
			// processed vertex gets the same colour.
			for (int a = 0; a < m_iNumberOfVerts; a++)
			{
				m_pRenderData[a].Color.R = color[0];
				m_pRenderData[a].Color.G = color[1];
				m_pRenderData[a].Color.B = color[2];
				m_pRenderData[a].Color.A = color[3];
			}
		}

		//-----------------------------------------------------------------------
		// setRenderAlpha()
		//-----------------------------------------------------------------------
		public void setRenderAlpha(byte alpha)
		{
			for (int a = 0; a < m_iNumberOfVerts; a++)
			{
				// Changes only alpha and keeps the red, green and blue already set.
				m_pRenderData[a].Color.A = alpha;
			}
		}
	}
}
