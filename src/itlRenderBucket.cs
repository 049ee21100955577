/*
 * Holds one batch of coloured, textured vertices in a fixed-size array and draws them as a
 * triangle list through the app's shared BasicEffect. Callers fill m_pRenderData and set
 * m_iVertexCount and m_iTextureId, call Render, then Reset to empty the batch for reuse.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework; 

namespace Implode
{
    public class itlRenderBucket
    {
        private const int MAX_VERTICES = 6; 
        private const int MAX_TRIANGLES = 400;

        public int m_iVertexOffset; 
        public int m_iVertexCount; 
        /// <summary>
        /// The default of -2 lies outside any sprite-set index, so Render draws untextured until a
        /// real id is set.
        /// </summary>
        public int m_iTextureId  = -2; 
        public int m_iRenderIndex  = -1; 

        public VertexPositionColorTexture[] m_pRenderData;

        private itlRenderBucket()
        {
        }

        public static itlRenderBucket createInstance()
        {
            itlRenderBucket pInst = new itlRenderBucket();

            if (pInst == null) return null;

            // 400 × 6 gives room for 2400 vertices.
            pInst.m_pRenderData = new VertexPositionColorTexture[MAX_TRIANGLES*MAX_VERTICES];

            return pInst;
        }

        public void Update( itlRenderRegion pRenderRegion, int iLayer )
        {
        }

        public void Render()
        {
            // An empty bucket skips the effect setup and the draw call entirely.
            if( m_iVertexCount <= 0 )
                return;

            // Begin
            elvevioSpriteLibrary pSpriteLibrary = EngineManager.Instance.GetSpriteLibrary();
            int iNumTextures = pSpriteLibrary.getNumSpriteSets();
            itlTexture pTexture = null;

            if (m_iTextureId >= 0 && m_iTextureId < iNumTextures)
            {
                pTexture = pSpriteLibrary.getTexture(m_iTextureId);
            }

            {
                if (pTexture != null)
                {
                    BasicEffect pEffect = MainApp.getInstance.getEffect;
                    pEffect.Texture = pTexture.m_texture;
                    pEffect.CurrentTechnique.Passes[0].Apply();
                    // The triangle count is the vertex count divided by three; 9 vertices draw 3
                    // triangles, and any leftover one or two vertices are not drawn.
                    MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, m_pRenderData, 0, m_iVertexCount / 3);
                }
                else
                {
                    BasicEffect pEffect = MainApp.getInstance.getEffect; 
		            // Texturing is switched off only for this draw and back on after it, so the
		            // shared effect returns to its textured state.
		            pEffect.TextureEnabled = false; 
                    pEffect.Texture = null; 
                    pEffect.CurrentTechnique.Passes[0].Apply();
                    MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, m_pRenderData, 0, m_iVertexCount / 3);
		            pEffect.TextureEnabled = true; 
                }
            }
        }

        public void Reset()
        {
            m_iVertexOffset = 0; 
            m_iVertexCount = 0; 
        }
    }
}
