/*
 * Draws a round magnifier. Each Render first copies the app's render target onto the full screen
 * and draws the HUD over it. It then reads a rectangle from the render target, masks it to a
 * circle and draws it as a small quad, with a rotated overlay image on top. Quad geometry is a
 * six-vertex array of two triangles: RebuildVerts positions them around m_vCenter at
 * m_fRotatedAngle, while the texture coordinates are set once at creation. setScaledViewInfo picks
 * the source rectangle, and setPosition moves the quad and the overlay.
 */
namespace Implode
{
	public class dcMagnifyingGlassView : itrBaseView
	{
		/// <summary>
		/// Side length of the drawn circle quad; RebuildVerts is given one pixel more.
		/// </summary>
		private int m_iDiameter = 175;
		private int m_iPosX, m_iPosY;
		private int m_iWidth, m_iHeight;
		private float m_fScale = 1.0f;
		private itrUIObjectImage m_pOverlay;
		private Microsoft.Xna.Framework.Graphics.Texture2D m_pSubTexture;
		/// <summary>
		/// Triangles (0,1,2) and (0,2,3) of one quad, with positions from RebuildVerts and UVs from
		/// setupTextureCoords.
		/// </summary>
		protected Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture[] m_renderVertexData = new Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture[6];
		protected Microsoft.Xna.Framework.Vector2[] m_localVertices = new Microsoft.Xna.Framework.Vector2[6];

		/// <summary>
		/// UV bounds that setupTextureCoords reads only once, in createInstance; changing them
		/// later needs another call.
		/// </summary>
		protected float m_u1 = 0;
		protected float m_v1 = 0;
		protected float m_u2 = 1;
		protected float m_v2 = 1;

		public static dcMagnifyingGlassView createInstance()
		{
			dcMagnifyingGlassView pView = new dcMagnifyingGlassView();
			if (pView == null)
				return null;

			// Quarter-turn angle used by every quad that RebuildVerts builds.
			pView.m_fRotatedAngle = -Microsoft.Xna.Framework.MathHelper.ToRadians(90);

            pView.m_pOverlay = itrUIObjectImage.createInstance(new Microsoft.Xna.Framework.Vector2(430.5f, 430.5f), Microsoft.Xna.Framework.Vector2.Zero, pView);
			pView.m_pOverlay.setRotation(90);
			pView.m_pOverlay.setImage(EngineManager.Instance.getImage(SpriteConstants.SP_SETID(6912)), SpriteConstants.SP_SETID(6912), SpriteConstants.SP_SPRITEID(6912));
			pView.PushViewRender(pView.m_pOverlay);

			for (int i = 0; i < 6; i++)
			{
				pView.m_renderVertexData[i].Color = new Microsoft.Xna.Framework.Color(1f, 1f, 1f, 1f);
				pView.m_renderVertexData[i].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(0, 0);
			}
			pView.setupTextureCoords();

			return pView;
		}

		public override void Render()
		{
			Microsoft.Xna.Framework.Vector2 vHalfScreen = new Microsoft.Xna.Framework.Vector2(MainApp.getInstance.getActualScreenWidthHalf(), MainApp.getInstance.getActualScreenHeightHalf());
			Microsoft.Xna.Framework.Vector2 vScreenOffset = -vHalfScreen;

			//Since we've translated the origin at the center of the screen we have to adjust the offset here
			MainApp.getInstance.getHudEffect.Projection = Microsoft.Xna.Framework.Matrix.CreateOrthographicOffCenter(0, 800, 0, 480.0f, 0, 10f);

			// XNA applies the left matrix first, so vertices are translated by -800 in Y and then
			// rotated by PhysicsView's HUD matrix.
			Microsoft.Xna.Framework.Matrix mWorld = Microsoft.Xna.Framework.Matrix.Multiply(Microsoft.Xna.Framework.Matrix.CreateTranslation(0, -800, 0), PhysicsView.getInstance().m_hudRotMat);
			MainApp.getInstance.getHudEffect.World = mWorld;

			// The circle is drawn before the overlay so the overlay sits on top.
			GenerateScaledViewAndRender();
			m_pOverlay.Render(MainApp.getInstance.getHudEffect);
		}

		public override void initImages()
		{
			base.initImages();
			syveTiaManager.getInstance().GetHudView().ResetInput();
		}

		public void setScale(float fScale)
		{
			m_fScale = fScale;
		}

		public void rotateOverlay(float fAngle)
		{
			// fAngle is in radians; the overlay gets -(pi/2 + fAngle) converted to degrees, so an
			// fAngle of 0 gives -90.
			m_pOverlay.setRotation(Microsoft.Xna.Framework.MathHelper.ToDegrees(-(Microsoft.Xna.Framework.MathHelper.PiOver2 + fAngle)));
		}

		public override void setPosition(float x, float y)
		{
			m_vCenter.X = x;
			m_vCenter.Y = y;
			m_pOverlay.setPosition(m_vCenter);
		}

		public void setScaledViewInfo( int width, int height, int x, int y )
		{
			// The arguments are stored crossed: x goes to m_iPosY, y to m_iPosX, width to
			// m_iHeight and height to m_iWidth. The clamps in GenerateScaledViewAndRender then
			// check m_iPosX against screen height and m_iPosY against screen width.
			m_iPosY = x;
			m_iPosX = y;
			m_iWidth = height;
			m_iHeight = width;
		}

		public void GenerateScaledViewAndRender()
		{
			// Keeps the source rectangle on screen; for example, with a height of 480 and m_iWidth
			// 100, an m_iPosX of 450 becomes 380.
			if (m_iPosX < 0)
				m_iPosX = 0;
			else if (m_iPosX >= MainApp.getInstance.getActualScreenHeight() - m_iWidth)
				m_iPosX = (int) MainApp.getInstance.getActualScreenHeight() - m_iWidth;

			if (m_iPosY < 0)
				m_iPosY = 0;
			else if (m_iPosY >= MainApp.getInstance.getActualScreenWidth() - m_iHeight)
				m_iPosY = (int) MainApp.getInstance.getActualScreenWidth() - m_iHeight;

            // Holds m_iWidth by m_iHeight pixels, matching the rectangle that GetData reads.
            Microsoft.Xna.Framework.Color[] data = new Microsoft.Xna.Framework.Color[m_iWidth * m_iHeight];

			Microsoft.Xna.Framework.Graphics.GraphicsDevice device = MainApp.graphics.GraphicsDevice;

			Microsoft.Xna.Framework.Graphics.RenderTarget2D renderTarget = MainApp.getInstance.getRenderTarget;
			Microsoft.Xna.Framework.Graphics.BasicEffect effect = MainApp.getInstance.getHudEffect;

			// m_vCenter is saved and set to the screen centre so the first quad fills the screen,
			// then restored for the magnifier quad.
			Microsoft.Xna.Framework.Vector2 vCenter = m_vCenter;
			m_vCenter.X = MainApp.getInstance.getActualScreenWidthHalf();
			m_vCenter.Y = MainApp.getInstance.getActualScreenHeightHalf();
			RebuildVerts(renderTarget.Width + 1, renderTarget.Height + 1); //This is to insure the full screen is drawn on devices with floating point rounding errors
			m_vCenter = vCenter;

			effect.Texture = renderTarget;
			// Sampler slot 0 is saved and restored after each draw, so later rendering keeps its
			// own sampler.
			Microsoft.Xna.Framework.Graphics.SamplerState tempState = device.SamplerStates[0];
			device.SamplerStates[0] = MainApp.getInstance.getNonPowerOfTwoSampler;
			effect.CurrentTechnique.Passes[0].Apply();
			device.DrawUserPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, m_renderVertexData, 0, 2);
			device.SamplerStates[0] = tempState;
			
			// The HUD is drawn after the full-screen copy and before the crop is read.
			syveTiaManager.getInstance().GetHudView().Render();

			int width = m_iWidth;
			int height = m_iHeight;

            // The crop texture is kept and only made again when the crop size changes.
            if (m_pSubTexture == null || m_pSubTexture.Width != width || m_pSubTexture.Height != height)
            {
                // The old texture is disposed before a new one of the new size is made.
                if (m_pSubTexture != null)
                    m_pSubTexture.Dispose();
                m_pSubTexture = new Microsoft.Xna.Framework.Graphics.Texture2D(device, width, height);
            }
            // The crop comes from the render target at (m_iPosX, m_iPosY), using whatever was
            // rendered into it before this call.
            renderTarget.GetData(0, new Microsoft.Xna.Framework.Rectangle(m_iPosX, m_iPosY, width, height), data, 0, width * height);
			m_pSubTexture.SetData(data, 0, width * height);

			//End up with our cropped image
			CreateCircle(device, m_pSubTexture);
			// The quad around the restored m_vCenter is m_iDiameter + 1 wide, so the crop is
			// scaled to that size whatever its own width and height.
			RebuildVerts(m_iDiameter + 1, m_iDiameter + 1);

			device.SamplerStates[0] = MainApp.getInstance.getNonPowerOfTwoSampler;
			effect.Texture = m_pSubTexture;
			effect.CurrentTechnique.Passes[0].Apply();
			device.DrawUserPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, m_renderVertexData, 0, 2);
			device.SamplerStates[0] = tempState;
			
			data = null;
		}

		/// <summary>
		/// Pixels farther than half the width from the centre become transparent black; pixels
		/// inside keep their colour with alpha set to 255. Each index i gives x = (i + 1) % width
		/// and y = (i + 1) / height, so with a 100 by 100 crop, i = 0 gives (1, 0) and i = 99 gives
		/// (0, 1).
		/// </summary>
		private void CreateCircle(Microsoft.Xna.Framework.Graphics.GraphicsDevice graphics, Microsoft.Xna.Framework.Graphics.Texture2D sourceImage)
		{
			int width = m_iWidth;
			int height = m_iHeight;

            Microsoft.Xna.Framework.Vector2 center = new Microsoft.Xna.Framework.Vector2(width >> 1, height >> 1);
            Microsoft.Xna.Framework.Color[] data = new Microsoft.Xna.Framework.Color[width * height];

			sourceImage.GetData(data);
        
			for (int i = 0; i < data.Length; i++)
			{
                int x = ((i + 1) % width);
                int y = ((i + 1) / height);
				Microsoft.Xna.Framework.Vector2 dist = new Microsoft.Xna.Framework.Vector2(System.Math.Abs(center.X - x), System.Math.Abs(center.Y - y));

				if (System.Math.Sqrt((dist.X * dist.X) + (dist.Y * dist.Y)) > (width >> 1)) //We know that this texture is always square
				{
					data[i].R = 0;
					data[i].G = 0;
					data[i].B = 0;
					data[i].A = 0;
				}
				else
				{
					data[i].A = 255;
				}
			}
			sourceImage.SetData(data);
		}

		/// <summary>
		/// Builds an fWidth by fHeight quad centred on the origin, so 176 by 176 gives corners at
		/// plus or minus 88, then moves it to world space around m_vCenter.
		/// </summary>
		protected virtual void RebuildVerts(float fWidth, float fHeight)
		{
			float x = fWidth / 2.0f;
			float y = fHeight / 2.0f;

			Microsoft.Xna.Framework.Vector2 v0 = new Microsoft.Xna.Framework.Vector2(-x, -y);
			Microsoft.Xna.Framework.Vector2 v1 = new Microsoft.Xna.Framework.Vector2(-x, y);
			Microsoft.Xna.Framework.Vector2 v2 = new Microsoft.Xna.Framework.Vector2(x, y);
			Microsoft.Xna.Framework.Vector2 v3 = new Microsoft.Xna.Framework.Vector2(x, -y);

			m_localVertices[0] = v0;
			m_localVertices[1] = v1;
			m_localVertices[2] = v2;
			m_localVertices[3] = v0;
			m_localVertices[4] = v2;
			m_localVertices[5] = v3;

			ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);
		}

		protected void ConvertLocalToWorld(Microsoft.Xna.Framework.Vector2 vPosition, float fRadAngle)
		{
			// The Box2D transform rotates each local vertex by fRadAngle, then adds vPosition; z
			// is set to 0.
			Box2D.XNA.Mat22 tempMat = new Box2D.XNA.Mat22(fRadAngle);
			Box2D.XNA.Transform tempT = new Box2D.XNA.Transform(vPosition, ref tempMat);
			Microsoft.Xna.Framework.Vector2 vFinalPos = new Microsoft.Xna.Framework.Vector2(0f, 0f);
			for (int i = 0; i < 6; ++i)
			{
				vFinalPos = Box2D.XNA.MathUtils.Multiply(ref tempT, new Microsoft.Xna.Framework.Vector2(m_localVertices[i].X, m_localVertices[i].Y));
				m_renderVertexData[i].Position = new Microsoft.Xna.Framework.Vector3(vFinalPos.X, vFinalPos.Y, 0f);
			}
		}

		/// <summary>
		/// With the default bounds, vertex 0 at local (-x,-y) gets UV (0,1), vertex 1 at (-x,y)
		/// gets (0,0), vertex 2 at (x,y) gets (1,0) and vertex 5 at (x,-y) gets (1,1), so texture
		/// row 0 lies along the +y edge.
		/// </summary>
		protected void setupTextureCoords()
		{
            // The offsets are fixed at 0 and the sizes at 1, so the UVs depend only on the m_u and
            // m_v fields.
            float u = 0.0f;
            float v = 0.0f;
            float u_width = 1.0f;
            float v_height = 1.0f;

			Microsoft.Xna.Framework.Vector2 vTex1 = new Microsoft.Xna.Framework.Vector2(m_u1 * u_width + u, m_v2 * v_height + v);
			Microsoft.Xna.Framework.Vector2 vTex2 = new Microsoft.Xna.Framework.Vector2(m_u1 * u_width + u, m_v1 * v_height + v);
			Microsoft.Xna.Framework.Vector2 vTex3 = new Microsoft.Xna.Framework.Vector2(m_u2 * u_width + u, m_v1 * v_height + v);
			Microsoft.Xna.Framework.Vector2 vTex4 = new Microsoft.Xna.Framework.Vector2(m_u2 * u_width + u, m_v2 * v_height + v);

			m_renderVertexData[0].TextureCoordinate.X = vTex1.X;
			m_renderVertexData[0].TextureCoordinate.Y = vTex1.Y;

			m_renderVertexData[1].TextureCoordinate.X = vTex2.X;
			m_renderVertexData[1].TextureCoordinate.Y = vTex2.Y;

			m_renderVertexData[2].TextureCoordinate.X = vTex3.X;
			m_renderVertexData[2].TextureCoordinate.Y = vTex3.Y;

			m_renderVertexData[3].TextureCoordinate.X = vTex1.X;
			m_renderVertexData[3].TextureCoordinate.Y = vTex1.Y;

			m_renderVertexData[4].TextureCoordinate.X = vTex3.X;
			m_renderVertexData[4].TextureCoordinate.Y = vTex3.Y;

			m_renderVertexData[5].TextureCoordinate.X = vTex4.X;
			m_renderVertexData[5].TextureCoordinate.Y = vTex4.Y;
		}
	}
}
