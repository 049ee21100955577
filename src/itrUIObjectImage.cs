/*
 * Draws a HUD rectangle as two triangles of six vertices, textured from a sprite atlas, a
 * standalone texture, or untextured with vertex colours only, with an optional centred title text
 * and optional sprite animation. Geometry flows from m_vDimensions through RebuildVerts (local
 * corners), ConvertLocalToWorld (rotation and centre into world and render positions),
 * SetupRenderMinMax (bounds) and setupTextureCoords, which calls setupPrecision to write UVs into
 * the render vertices. For animated images setupTextureCoords caches one UV set per sprite id, and
 * Render copies the current sprite's set in before each draw. Textures are looked up in the sprite
 * library, then through getImage, and only then created from the pak file, with m_bManageTexture
 * recording that last case.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Box2D.XNA;

namespace Implode
{
	public class itrUIObjectImage : itrBaseUIObject
	{
		/// <summary>
		/// Two triangles, (v0,v1,v2) and (v0,v2,v3), cover the quad, so every per-vertex array here
		/// is sized by this count.
		/// </summary>
		public const int UI_IMAGE_VERTEX_COUNT = 6;
		public const int TEXT_DEFAULT_MAX_CHARS = 25;

		// Image
		protected bool m_bAnimated = false;
		protected itlAnimationInfo m_pAnimationInfo = null;
		/// <summary>
		/// Maps a sprite id to its six atlas UVs. It is filled by setupTextureCoords and read by
		/// Render, and created in both createInstance overloads and in LoadData.
		/// </summary>
		protected Dictionary<byte, Vector2[]> m_pAnimCoordsDictionary = null;

		/// <summary>
		/// Recorded once by LoadData and returned by getLoadedSpriteInfo; setImage does not change
		/// these, so they keep the values read from the file.
		/// </summary>
		protected bool m_bLoadedAnimated = false;
		protected bool m_bImageLoaded = false;

		protected VertexPositionColorTexture[] m_renderVertexData = new VertexPositionColorTexture[UI_IMAGE_VERTEX_COUNT];
		/// <summary>
		/// Axis-aligned bounds of the world vertices plus offset, recomputed by SetupRenderMinMax.
		/// </summary>
		protected float m_fRenderMinX;
		protected float m_fRenderMaxX;
		protected float m_fRenderMinY;
		protected float m_fRenderMaxY;
		protected Vector2[] m_localVertices = new Vector2[UI_IMAGE_VERTEX_COUNT];
		protected Vector2[] m_worldVertices = new Vector2[UI_IMAGE_VERTEX_COUNT];
		protected float m_fOpaque = 0.0f;

		protected itlTexture m_pTextureNormal;
		/// <summary>
		/// The value 255 means "no sprite" in a set or id; setupPrecision, LoadData and setImage
		/// test for it.
		/// </summary>
		protected byte m_iSpriteSet = 255;
		protected byte m_iSpriteId = 255;
		protected byte m_iLoadedSpriteSet = 255;
		protected byte m_iLoadedSpriteId = 255;
		/// <summary>
		/// True when this object created the texture itself rather than taking it from the sprite
		/// library or getImage.
		/// </summary>
		protected bool m_bManageTexture = true;
		protected bool m_bClampX = true;
		protected bool m_bClampY = true;
		protected int m_iRepeatAmountX = 1;
		protected int m_iRepeatAmountY = 1;
		/// <summary>
		/// UV rectangle in sprite-local space, which setupPrecision scales and translates into
		/// atlas space.
		/// </summary>
		protected float m_u1 = 0.0f;
		protected float m_v1 = 0.0f;
		protected float m_u2 = 1.0f;
		protected float m_v2 = 1.0f;

		/// <summary>
		/// LoadData rebuilds vertices only while this is true.
		/// </summary>
		protected bool m_bCalcVerts = true;
		/// <summary>
		/// Lets callers pause animation through setShouldAnimate without losing the current frame
		/// or the cached UVs.
		/// </summary>
		protected bool m_bShouldAnimate = true;

		protected itrUIObjectText m_pTitleText = null;

		public bool ImageLoaded
		{
			get
			{
				return m_bImageLoaded;
			}
		}

		public bool HasTexture
		{
			get
			{
				return (m_pTextureNormal != null);
			}
		}

		public float RenderMinX
		{
			get
			{
				return m_fRenderMinX;
			}
		}

		public float RenderMaxX
		{
			get
			{
				return m_fRenderMaxX;
			}
		}

		public float RenderMinY
		{
			get
			{
				return m_fRenderMinY;
			}
		}

		public float RenderMaxY
		{
			get
			{
				return m_fRenderMaxY;
			}
		}

		/// <summary>
		/// Starts with zero size; the createInstance overloads fill in the rest.
		/// </summary>
		protected itrUIObjectImage(itrHudView pParent)
			: base(pParent) 
		{
			m_vDimensions = new Vector2(0.0f, 0.0f);
		}
		
		/// <summary>
		/// Clears the cache before dropping the dictionary reference.
		/// </summary>
		~itrUIObjectImage()
		{
			if(m_bManageTexture)
			{
				m_pTextureNormal = null;
			}
			
			m_localVertices = null;
			m_worldVertices = null;
			m_renderVertexData = null;
			m_pTitleText = null;

			m_pAnimationInfo = null;

			ClearAnimationSpriteCoords();
			m_pAnimCoordsDictionary = null;
		}

		/// <summary>
		/// RebuildVerts runs with no texture and not animated, so it sets positions and bounds but
		/// writes no UVs. The loop below then seeds every vertex with the inherited colour and zero
		/// UVs.
		/// </summary>
		public static itrUIObjectImage createInstance(Vector2 dimensions, Vector2 center, itrHudView pParent)
		{
			itrUIObjectImage pImage = new itrUIObjectImage(pParent);
			if(pImage == null)
			{
				return null;
			}

			pImage.m_vDimensions = dimensions;
			pImage.m_vCenter = center;
			pImage.m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();

			pImage.RebuildVerts();

			// The title is centred on the image and kept in step by setPosition, setHidden and
			// setRotation.
			pImage.m_pTitleText = itrUIObjectText.createInstance(TEXT_DEFAULT_MAX_CHARS, pParent);
			pImage.m_pTitleText.setCenter(pImage.m_vCenter.X, pImage.m_vCenter.Y);
			pImage.m_pTitleText.setAlignment(Font.Alignment.ALIGN_CENTER);
			pImage.m_pTitleText.setTextAlignment(Font.TextAlignment.ALIGN_TEXT_CENTER);

			for(int i = 0; i < UI_IMAGE_VERTEX_COUNT; i++)
			{
				pImage.m_renderVertexData[i].Color = new Color(pImage.m_fRed, pImage.m_fGreen, pImage.m_fBlue, pImage.m_fAlpha);
				pImage.m_renderVertexData[i].TextureCoordinate = new Vector2(0.0f, 0.0f);
			}

			return pImage;
		}

		/// <summary>
		/// Colours and zero UVs are seeded first. LoadData then reads the saved fields, reapplies
		/// UV, colour and alpha, and rebuilds vertices if m_bCalcVerts is set.
		/// </summary>
		public static itrUIObjectImage createInstance(FileIO pFile, itrHudView pParent)
		{
			itrUIObjectImage pImage = new itrUIObjectImage(pParent);
			if(pImage == null)
			{
				return null;
			}

			for(int i = 0; i < UI_IMAGE_VERTEX_COUNT; i++)
			{
				pImage.m_renderVertexData[i].Color = new Color(pImage.m_fRed, pImage.m_fGreen, pImage.m_fBlue, pImage.m_fAlpha);
				pImage.m_renderVertexData[i].TextureCoordinate = new Vector2(0.0f, 0.0f);
			}

			pImage.LoadData(pFile, pParent);

			return pImage;
		}

		public override void Render(BasicEffect pEffect)
		{
			// m_bHidden is the hidden flag; the title text is still asked to render because it keeps its
			// own hidden state.
			if(!m_bHidden)
			{
				if(m_pTextureNormal != null)
				{
					pEffect.Texture = m_pTextureNormal.m_texture;

					// Copies the current sprite's six cached UVs into the vertex data; if that
					// sprite id is not cached, the previous UVs stay in place.
					if(m_bAnimated &&
						m_pAnimationInfo.iSpriteId != 255)
					{
						for(int i = 0; i < UI_IMAGE_VERTEX_COUNT; i++)
						{
							if(m_pAnimCoordsDictionary.ContainsKey(m_pAnimationInfo.iSpriteId))
							{
								m_renderVertexData[i].TextureCoordinate.X = m_pAnimCoordsDictionary[m_pAnimationInfo.iSpriteId][i].X;
								m_renderVertexData[i].TextureCoordinate.Y = m_pAnimCoordsDictionary[m_pAnimationInfo.iSpriteId][i].Y;
							}
						}
					}
					
					bool bNonPOT = false;
					SamplerState uiBackup = MainApp.graphics.GraphicsDevice.SamplerStates[0];
					// The expression n & (n-1) is zero only for powers of two. For a width of 256,
					// 256 & 255 = 0, but for 300, 300 & 299 = 296, so the non-power-of-two sampler
					// is used. The backup is restored after the draw so later draws keep the old
					// sampler.
					if((m_pTextureNormal.m_texture.Width & (m_pTextureNormal.m_texture.Width - 1)) != 0 ||
						(m_pTextureNormal.m_texture.Height & (m_pTextureNormal.m_texture.Height - 1)) != 0)
					{
						MainApp.graphics.GraphicsDevice.SamplerStates[0] = MainApp.getInstance.getNonPowerOfTwoSampler;
						bNonPOT = true;
					}

					// The pass is applied after the texture and sampler are set so the draw uses
					// them; six vertices give two triangles.
					pEffect.CurrentTechnique.Passes[0].Apply();
					MainApp.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, m_renderVertexData, 0, 2);
					
					if(bNonPOT)
					{
						MainApp.graphics.GraphicsDevice.SamplerStates[0] = uiBackup;
					}
				}
				else
				{
					// Texturing is turned off so only vertex colours show, then turned back on for
					// later users of the same effect.
					pEffect.TextureEnabled = false;
					pEffect.Texture = null;
					pEffect.CurrentTechnique.Passes[0].Apply();
					MainApp.graphics.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, m_renderVertexData, 0, 2);
					pEffect.TextureEnabled = true;
				}
			}

			m_pTitleText.Render(pEffect);
		}

		/// <summary>
		/// The animation advances only when the image is visible, animated, allowed to animate and
		/// has animation info.
		/// </summary>
		public override void Update(float fTimeElapsed)
		{
			if(!m_bHidden &&
				m_bAnimated &&
				m_bShouldAnimate &&
				m_pAnimationInfo != null)
			{
				m_pAnimationInfo.Update();
			}

			// Dropping a disposed texture makes Render fall back to the untextured branch.
			if(m_pTextureNormal != null && m_pTextureNormal.m_texture.IsDisposed)
			{
				m_pTextureNormal = null;
			}
		}

		/// <summary>
		/// Images ignore touches; the four handlers leave bValid unchanged.
		/// </summary>
		public override void HandleInputBegan(TouchCollection touches, ref bool bValid)
		{
		}

		public override void HandleInputMove(TouchCollection touches)
		{
		}

		public override void HandleInputEnd(TouchCollection touches)
		{
		}

		public override void HandleInputPersist(TouchCollection touches, ref bool bValid)
		{
		}

		/// <summary>
		/// Not animated by default.
		/// </summary>
		public void setImage(itlTexture pTexture, byte iSpriteSet, byte iSpriteId)
		{
			setImage(pTexture, iSpriteSet, iSpriteId, false);
		}

		public void setImage(itlTexture pTexture, byte iSpriteSet, byte iSpriteId, bool bAnimated)
		{
			if(m_bManageTexture && m_pTextureNormal != null)
			{
				m_pTextureNormal = null;
			}
			m_pTextureNormal = pTexture;
			// Set and id both 255 mark a whole standalone texture, which this object manages; any
			// sprite reference means the texture belongs to an atlas, so management is off.
			if(pTexture != null && iSpriteSet == 255 && iSpriteId == 255)
			{
				m_bManageTexture = true;
			}
			else
			{
				m_bManageTexture = false;
			}
			m_iSpriteSet = iSpriteSet;
			m_iSpriteId = iSpriteId;
			m_bAnimated = bAnimated;

			if(m_bAnimated)
			{
				// Existing animation info is reused and re-initialised to loop.
				if(m_pAnimationInfo == null)
				{
					m_pAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
				}
				m_pAnimationInfo.Init(iSpriteSet, iSpriteId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);
			}

			setupTextureCoords();
		}

		public void setImage(uint iFileHash, string pszArchive, bool bCompressed, byte iSpriteSet, byte iSpriteId)
		{
			setImage(iFileHash, pszArchive, bCompressed, iSpriteSet, iSpriteId, false);
		}

		/// <summary>
		/// The lookup order is sprite library, then getImage, then a texture created from the
		/// sprite library file name in g_szPakFile; only that last step sets m_bManageTexture. A
		/// null pszArchive instead drops the current texture.
		/// </summary>
		public void setImage(uint iFileHash, string pszArchive, bool bCompressed, byte iSpriteSet, byte iSpriteId, bool bAnimated)
		{
			if(pszArchive != null)
			{
				if(m_bManageTexture &&
					m_pTextureNormal != null)
				{
					m_pTextureNormal = null;
				}

				if(bAnimated)
				{
					if(m_pAnimationInfo == null)
					{
						m_pAnimationInfo = itlAnimationInfo.createInstance(EngineManager.Instance.GetAnimationLibrary());
					}
					m_pAnimationInfo.Init(iSpriteSet, iSpriteId, elvevioAnimationInfo.ePlayType.ANIMATION_ALWAYS_LOOP);

					// The texture comes from the animation's sprite set id, resolved through the
					// animation library, rather than from iSpriteSet directly.
					m_pAnimationInfo.iSpriteSetId = EngineManager.Instance.GetAnimationLibrary().getSpriteSetId(iSpriteSet);
					m_pTextureNormal = EngineManager.Instance.GetSpriteLibrary().getTexture(m_pAnimationInfo.iSpriteSetId);

					if(m_pTextureNormal == null)
					{
						m_pTextureNormal = EngineManager.Instance.getImage(m_pAnimationInfo.iSpriteSetId);
						
						if(m_pTextureNormal == null)
						{
							m_pTextureNormal = itlTexture.createInstance((EngineManager.Instance.GetSpriteLibrary().getFileName(m_pAnimationInfo.iSpriteSetId)), EngineManager.Instance.g_szPakFile, bCompressed);
							m_bManageTexture = true;
						}
						else
						{
							m_bManageTexture = false;
						}
					}
					else
					{
						m_bManageTexture = false;
					}
				}
				else
				{
					// Casting to sbyte turns 255 into -1, so this is the same "no sprite" test
					// used elsewhere.
					if((sbyte)iSpriteSet != -1 && (sbyte)iSpriteId != -1)
					{
						m_pTextureNormal = EngineManager.Instance.GetSpriteLibrary().getTexture(iSpriteSet);

						if(m_pTextureNormal == null)
						{
							m_pTextureNormal = EngineManager.Instance.getImage(iSpriteSet);
						
							if(m_pTextureNormal == null)
							{
								m_pTextureNormal = itlTexture.createInstance((EngineManager.Instance.GetSpriteLibrary().getFileName(iSpriteSet)), EngineManager.Instance.g_szPakFile, bCompressed);
								m_bManageTexture = true;
							}
							else
							{
								m_bManageTexture = false;
							}
						}
						else
						{
							m_bManageTexture = false;
						}
					}
				}
			}
			else 
			{
				if(m_bManageTexture)
				{
					if(m_pTextureNormal != null)
					{ 
						m_pTextureNormal = null;
					}
				}
				else
				{
					if(m_pTextureNormal != null)
					{
						m_pTextureNormal = null;
					}
				}
			}
			// Ids and the animated flag are stored even when no texture was found, and the UVs are
			// recomputed.
			m_iSpriteSet = iSpriteSet;
			m_iSpriteId = iSpriteId;
			m_bAnimated = bAnimated;

			setupTextureCoords();
		}

		public void setHidden(bool hidden)
		{
			m_bHidden = hidden;
			m_pTitleText.setHidden(hidden);
		}

		/// <summary>
		/// Moves the quad and its title. RenderMin/Max are refreshed by setOffset or RebuildVerts,
		/// not here.
		/// </summary>
		public virtual void setPosition(Vector2 vPos)
		{
			m_vCenter = vPos;
			m_pTitleText.setCenter(m_vCenter.X, m_vCenter.Y);
			
			ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);
		}
		
		/// <summary>
		/// Shifts the stored world vertices without recomputing rotation, then refreshes the
		/// bounds.
		/// </summary>
		public override void setOffset(Vector2 vOffset)
		{
			m_vOffset = vOffset;
			for(int i = 0; i < UI_IMAGE_VERTEX_COUNT; i++)
			{
				m_renderVertexData[i].Position = new Vector3(m_worldVertices[i].X + m_vOffset.X, m_worldVertices[i].Y + m_vOffset.Y, 0.0f);
			}

			SetupRenderMinMax();
		}

		/// <summary>
		/// Rebuilds the geometry, bounds and UVs for the new size.
		/// </summary>
		public void setFrame(Vector2 frame)
		{
			m_vDimensions = frame;

			RebuildVerts();
		}

		public void setOpaque(float opaque)
		{
			m_fOpaque = opaque;
		}

		public itrUIObjectText getTitleText()
		{
			return m_pTitleText;
		}

		/// <summary>
		/// RGB is premultiplied by alpha; red 1.0 at alpha 0.5 gives (byte)127.5 = 127. The alpha
		/// channel is left as is.
		/// </summary>
		public virtual void setColor(float red, float green, float blue)
		{
			m_fRed = red;
			m_fGreen  = green;
			m_fBlue = blue;

			for(int i = 0; i < UI_IMAGE_VERTEX_COUNT; i++)
			{
				m_renderVertexData[i].Color.R = (byte)(m_fRed*m_fAlpha*255.0f);
				m_renderVertexData[i].Color.G = (byte)(m_fGreen*m_fAlpha*255.0f);
				m_renderVertexData[i].Color.B = (byte)(m_fBlue*m_fAlpha*255.0f);
			}
		}

		/// <summary>
		/// bAlpha is taken from m_fAlpha after the base call. setColor then re-premultiplies RGB
		/// with the new alpha.
		/// </summary>
		public override void setAlpha(float alpha)
		{
			base.setAlpha(alpha);

			byte bAlpha = (byte)(m_fAlpha*255.0f);
			
			for(int i = 0; i < UI_IMAGE_VERTEX_COUNT; i++)
			{
				m_renderVertexData[i].Color.A = bAlpha;
			}

			setColor(m_fRed, m_fGreen, m_fBlue);
		}
		
		public void setTitle(string pString)
		{
			m_pTitleText.setText(pString);
			// Reapplied so newly set text follows the image's hidden state.
			m_pTitleText.setHidden(m_bHidden);
		}

		/// <summary>
		/// The title takes degrees while the quad's rotation is stored in radians.
		/// </summary>
		public void setRotation(float fDegrees)
		{
			m_pTitleText.setRotation(fDegrees);

			m_fRotatedAngle = MathHelper.ToRadians(fDegrees);
			
			ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);
		}

		public void setShouldAnimate(bool bAnimate)
		{
			m_bShouldAnimate = bAnimate;
		}

		/// <summary>
		/// Jumps to a frame and zeroes its elapsed duration. The int is truncated to a byte, so 260
		/// becomes frame 4.
		/// </summary>
		public void setAnimationFrame(int iFrame)
		{
			if(m_bAnimated && m_pAnimationInfo != null)
			{
				m_pAnimationInfo.m_iAnimationFrame = (byte)iFrame;
				m_pAnimationInfo.m_iAnimationFrameDuration = 0;
			}
		}

		/// <summary>
		/// A u above 1 turns X clamping off; v values are not checked.
		/// </summary>
		public void setUV(float u1, float v1, float u2, float v2)
		{
			m_u1 = u1;
			m_u2 = u2;
			m_v1 = v1;
			m_v2 = v2;

			if(u1 > 1.0f || u2 > 1.0f)
			{
				m_bClampX = false;
			}
			else
			{
				m_bClampX = true;
			}
			
			setupTextureCoords();
		}

		/// <summary>
		/// Reads must follow the file layout: base data, sprite set and id as ints truncated to
		/// bytes, the animated flag, animation info when animated with a parent, and then the title
		/// text. With no parent, no texture lookup happens.
		/// </summary>
		public override void LoadData(FileIO pFile, itrHudView pParent)
		{
			base.LoadData(pFile, pParent);

			m_pAnimCoordsDictionary = new Dictionary<byte, Vector2[]>();

			m_iSpriteSet = (byte)pFile.readInt();
			m_iSpriteId = (byte)pFile.readInt();
			m_bAnimated = pFile.readBool();

			m_iLoadedSpriteSet = m_iSpriteSet;
			m_iLoadedSpriteId = m_iSpriteId;
			m_bLoadedAnimated = m_bAnimated;
			m_bImageLoaded = true;

			if(pParent != null)
			{
				bool bCompressed = false;
				if(m_bAnimated)
				{
					m_pAnimationInfo = itlAnimationInfo.createInstance(pFile, EngineManager.Instance.GetAnimationLibrary());
					bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(m_pAnimationInfo.iSpriteSetId);

					m_pTextureNormal = EngineManager.Instance.GetSpriteLibrary().getTexture(m_pAnimationInfo.iSpriteSetId);

					if(m_pTextureNormal == null)
					{
						m_pTextureNormal = EngineManager.Instance.getImage(m_pAnimationInfo.iSpriteSetId);
						
						if(m_pTextureNormal == null)
						{
							// When the parent does not load images, m_bImageLoaded is cleared so
							// callers can tell the texture is absent.
							if(pParent.ShouldLoadImages)
							{
								m_pTextureNormal = itlTexture.createInstance((EngineManager.Instance.GetSpriteLibrary().getFileName(m_pAnimationInfo.iSpriteSetId)), EngineManager.Instance.g_szPakFile, bCompressed);
								m_bManageTexture = true;
							}
							else
							{
								m_bManageTexture = false;
								m_bImageLoaded = false;
							}
						}
						else
						{
							m_bManageTexture = false;
						}
					}
					else
					{
						m_bManageTexture = false;
					}
				}
				else
				{
					if(m_iSpriteSet != 255 && m_iSpriteId != 255)
					{
						bCompressed = EngineManager.Instance.GetSpriteLibrary().getCompressed(m_iSpriteSet);

						m_pTextureNormal = EngineManager.Instance.GetSpriteLibrary().getTexture(m_iSpriteSet);

						if(m_pTextureNormal == null)
						{
							m_pTextureNormal = EngineManager.Instance.getImage(m_iSpriteSet);
						
							if(m_pTextureNormal == null)
							{
								if(pParent.ShouldLoadImages)
								{
									m_pTextureNormal = itlTexture.createInstance((EngineManager.Instance.GetSpriteLibrary().getFileName(m_iSpriteSet)), EngineManager.Instance.g_szPakFile, bCompressed);
									m_bManageTexture = true;
								}
								else
								{
									m_bManageTexture = false;
									m_bImageLoaded = false;
								}
							}
							else
							{
								m_bManageTexture = false;
							}
						}
						else
						{
							m_bManageTexture = false;
						}
					}
				}
			}

			m_pTitleText = itrUIObjectText.createInstance(pFile, pParent);

			// Reapplying UV, colour and alpha rebuilds the texture coordinates and premultiplied
			// vertex colours from the loaded values.
			setUV(m_u1, m_v1, m_u2, m_v2);
			setColor(m_fRed, m_fGreen, m_fBlue);

			setAlpha(m_fAlpha);

			if(m_bCalcVerts)
			{
				RebuildVerts();
			}
		}

		public override eUIObjectType getType()
		{
			return eUIObjectType.UI_TYPE_IMAGE;
		}

		public byte getSpriteSet()
		{
			return m_iSpriteSet;
		}

		public byte getSpriteId()
		{
			return m_iSpriteId;
		}

		public bool getHidden()
		{
			return m_bHidden;
		}

		/// <summary>
		/// For animated images, every frame is stepped through and UVs are computed once per
		/// distinct sprite id, so frames sharing a sprite share one cache entry. The render
		/// vertices act as scratch space. The frame is reset to 0 afterwards, which restarts the
		/// animation.
		/// </summary>
		protected void setupTextureCoords()
		{
			if(m_bAnimated)
			{
				// The animation is not resolved, so the cache is left untouched.
				if(m_pAnimationInfo.m_iAnimationId == 255 ||
					m_pAnimationInfo.m_iAnimationSetId == 255)
				{
					return;
				}

				Vector2[] coords = null;
				ClearAnimationSpriteCoords();

				byte frames = EngineManager.Instance.GetAnimationLibrary().getFrameCount(m_pAnimationInfo.m_iAnimationSetId, m_pAnimationInfo.m_iAnimationId);
				for(byte i = 0; i < frames; i++)
				{
					m_pAnimationInfo.m_iAnimationFrame = i;

					if(!m_pAnimCoordsDictionary.ContainsKey(m_pAnimationInfo.getSpriteId()))
					{
						setupPrecision(m_u1, m_u2, m_v1, m_v2, m_pAnimationInfo.iSpriteSetId, m_pAnimationInfo.getSpriteId());

						coords = new Vector2[6];

						for(int j = 0; j < 6; j++)
						{
							coords[j] = new Vector2(m_renderVertexData[j].TextureCoordinate.X, m_renderVertexData[j].TextureCoordinate.Y);
						}

						m_pAnimCoordsDictionary.Add(m_pAnimationInfo.getSpriteId(), coords);
					}
				}

				m_pAnimationInfo.m_iAnimationFrame = 0;
			}
			else
			{
				if(m_pTextureNormal != null)
				{
					setupPrecision(m_u1, m_u2, m_v1, m_v2, m_iSpriteSet, m_iSpriteId);
				}
			}
		}

		/// <summary>
		/// Half extents: a 100x50 frame gives corners at x ±50 and y ±25. A width equal to the
		/// actual screen height, or a height equal to the actual screen width, gets half a unit
		/// added.
		/// </summary>
		protected virtual void RebuildVerts()
		{
			float width = (m_vDimensions.X / 2.0f);
			float height = (m_vDimensions.Y / 2.0f);

			if(m_vDimensions.X == MainApp.getInstance.getActualScreenHeight())
			{
				width += 0.5f;
			}
			if(m_vDimensions.Y == MainApp.getInstance.getActualScreenWidth())
			{
				height += 0.5f;
			}

			// Bottom left.
			Vector2 v0 = new Vector2(-width, -height);

			// Top-left.
			Vector2 v1 = new Vector2(-width, height);

			// Top-right.
			Vector2 v2 = new Vector2(width, height);

			//Bottom-right.
			Vector2 v3 = new Vector2(width, -height);

			// Both triangles share the v0–v2 diagonal, matching the UV layout in setupPrecision.
			m_localVertices[0] = v0;
			m_localVertices[1] = v1;
			m_localVertices[2] = v2;

			m_localVertices[3] = v0;
			m_localVertices[4] = v2;
			m_localVertices[5] = v3;

			// World vertices must exist before bounds are taken from them; UVs come last.
			ConvertLocalToWorld(m_vCenter, m_fRotatedAngle);

			SetupRenderMinMax();
			setupTextureCoords();
		}
		/// <summary>
		/// Rotates each local vertex about the origin, adds the position, and adds the offset for
		/// rendering. At 90 degrees the corner (50,25) becomes (-25,50) before translation.
		/// </summary>
		protected void ConvertLocalToWorld(Vector2 vPosition, float fRadAngle)
		{
			// Setup matrix.

			Mat22 rotationMatrix = new Mat22(fRadAngle);
			Transform transform = new Transform(Vector2.Zero, ref rotationMatrix);

			Vector2 vOut = new Vector2(0.0f, 0.0f);

			for(int i = 0; i < UI_IMAGE_VERTEX_COUNT; i++)
			{
				vOut = (vPosition + MathUtils.Multiply(ref transform, new Vector2(m_localVertices[i].X, m_localVertices[i].Y)));

				m_worldVertices[i] = vOut;
				m_renderVertexData[i].Position = new Vector3(vOut.X + m_vOffset.X, vOut.Y + m_vOffset.Y, 0.0f);
			}
		}

		/// <summary>
		/// Maps sprite-local UVs into the atlas as u*scale + translate. With scaleU 0.25 and transU
		/// 0.5, u1 = 0 and u2 = 1 become 0.5 and 0.75. With no sprite, UVs pass through unchanged.
		/// </summary>
		protected void setupPrecision(float u1, float u2, float fV1, float fV2, byte iSpriteSet, byte iSpriteId)
		{
			float scaleU = 1.0f;
			float scaleV = 1.0f;

			float transU = 0.0f;
			float transV = 0.0f;

			if(iSpriteId != 255 && iSpriteSet != 255)
			{
				elvevioSpriteLibrary pLibrary = EngineManager.Instance.GetSpriteLibrary();
				elvevioSpriteSetData setData = pLibrary.getSpriteSet(iSpriteSet);

				scaleU = setData.getScaleU(iSpriteId);
				scaleV = setData.getScaleV(iSpriteId);

				transU = setData.getTransformU(iSpriteId);
				transV = setData.getTransformV(iSpriteId);
			}
			else
			{
				scaleU = 1.0f;
				scaleV = 1.0f;

				transU = 0.0f;
				transV = 0.0f;
			}

			// fV2 goes to the bottom corners and fV1 to the top, matching the vertex order built in
			// RebuildVerts.
			Vector2 v0 = new Vector2((u1*scaleU + transU), (fV2*scaleV + transV));
			Vector2 v1 = new Vector2((u1*scaleU + transU), (fV1*scaleV + transV));
			Vector2 v2 = new Vector2((u2*scaleU + transU), (fV1*scaleV + transV));
			Vector2 v3 = new Vector2((u2*scaleU + transU), (fV2*scaleV + transV));

			m_renderVertexData[0].TextureCoordinate.X = v0.X;
			m_renderVertexData[0].TextureCoordinate.Y = v0.Y;
			m_renderVertexData[1].TextureCoordinate.X = v1.X;
			m_renderVertexData[1].TextureCoordinate.Y = v1.Y;
			m_renderVertexData[2].TextureCoordinate.X = v2.X;
			m_renderVertexData[2].TextureCoordinate.Y = v2.Y;
			m_renderVertexData[3].TextureCoordinate.X = v0.X;
			m_renderVertexData[3].TextureCoordinate.Y = v0.Y;
			m_renderVertexData[4].TextureCoordinate.X = v2.X;
			m_renderVertexData[4].TextureCoordinate.Y = v2.Y;
			m_renderVertexData[5].TextureCoordinate.X = v3.X;
			m_renderVertexData[5].TextureCoordinate.Y = v3.Y;
		}

		protected void ClearAnimationSpriteCoords()
		{
			m_pAnimCoordsDictionary.Clear();
		}

		/// <summary>
		/// Starts from vertex 0 and widens over the rest. An unrotated 100x50 quad at (200,100)
		/// gives X 150..250 and Y 75..125.
		/// </summary>
		protected void SetupRenderMinMax()
		{
			Vector2 vPos = (m_worldVertices[0] + m_vOffset);

			m_fRenderMinX = vPos.X;
			m_fRenderMaxX = vPos.X;
			m_fRenderMinY = vPos.Y;
			m_fRenderMaxY = vPos.Y;

			for(int i = 1; i < UI_IMAGE_VERTEX_COUNT; i++)
			{
				vPos = (m_worldVertices[i] + m_vOffset);

				if(vPos.X < m_fRenderMinX) m_fRenderMinX = vPos.X;
				if(vPos.X > m_fRenderMaxX) m_fRenderMaxX = vPos.X;
				if(vPos.Y < m_fRenderMinY) m_fRenderMinY = vPos.Y;
				if(vPos.Y > m_fRenderMaxY) m_fRenderMaxY = vPos.Y;
			}
		}

		/// <summary>
		/// Returns the values read by LoadData, not the current sprite.
		/// </summary>
		public void getLoadedSpriteInfo(out byte iSpriteSet, out byte iSpriteId, out bool bAnimated)
		{
			iSpriteSet = m_iLoadedSpriteSet;
			iSpriteId = m_iLoadedSpriteId;
			bAnimated = m_bLoadedAnimated;
		}
	}
}
