/*
 * Shows a loading screen made of one main image plus optional extra images keyed by id, all pushed
 * into the base view's render list. Instances come from createInstance, which builds and rotates
 * the main image. Render draws only while the view is not hidden, Update does nothing, and
 * setAlpha fades every image together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.Collections.Generic;
using System.Linq;

namespace Implode
{
    public class itrLoadingView : itrHudView
    {
        private Dictionary<uint, itrUIObjectImage> m_pImages;
        private uint m_iLoadImageName;
        private bool m_bHidden;
        private bool m_bLoadingImageCompressed;
        private byte m_iLoadImageSpriteSet;
        private byte m_iLoadImageSpriteId;
        private itrUIObjectImage m_pLoadImage;

        protected itrLoadingView()
        {
        }

        /// <summary>
        /// Passes the main image, every extra image and the dictionary to itlUtil.SAFE_DELETE.
        /// </summary>
        ~itrLoadingView()
        {
            itlUtil.SAFE_DELETE(m_pLoadImage);
            m_pLoadImage = null;

            int iSize = m_pImages.Values.Count;
            for (int i = 0; i < iSize; i++)
            {
                itrUIObjectImage image = m_pImages.Values.ElementAt(i);
                itlUtil.SAFE_DELETE(image);
            }

            itlUtil.SAFE_DELETE(m_pImages);
            m_pImages = null;
        }

        /// <summary>
        /// The constructor is protected, so this factory is how an instance is made; it also
        /// creates m_pImages, which addImage and setAlpha rely on. The main image is rotated -90
        /// degrees and loaded from the engine's pak file.
        /// </summary>
        public static itrLoadingView createInstance(uint iLoadImageName, bool bCompressedImage, byte iSpriteSet, byte iSpriteId, Vector2 vSize, Vector2 vCentre)
        {
            itrLoadingView pItem = new itrLoadingView();
            if (pItem == null)
            {
                return null;
            }

            pItem.m_pImages = new Dictionary<uint, itrUIObjectImage>();
            pItem.m_iLoadImageName = iLoadImageName;
            pItem.m_bLoadingImageCompressed = bCompressedImage;
            pItem.m_iLoadImageSpriteSet = iSpriteSet;
            pItem.m_iLoadImageSpriteId = iSpriteId;
            pItem.m_pLoadImage = itrUIObjectImage.createInstance(vSize, vCentre, pItem);
            pItem.m_pLoadImage.setRotation(-90.0f);

            pItem.m_pLoadImage.setImage(pItem.m_iLoadImageName, EngineManager.Instance.g_szPakFile, pItem.m_bLoadingImageCompressed, pItem.m_iLoadImageSpriteSet, pItem.m_iLoadImageSpriteId);
            pItem.PushViewRender(pItem.m_pLoadImage);

            return pItem;
        }

        /// <summary>
        /// Hiding only suppresses drawing; the images are kept, and setHidden(false) shows them
        /// again.
        /// </summary>
        public override void Render()
        {
            if (!m_bHidden)
            {
                base.Render();
            }
        }

        public override void Update(float fTimeElapsed)
        {
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate id, and then the image is not pushed for rendering
        /// either.
        /// </summary>
        public void addImage(uint iImageId, itrUIObjectImage pImage)
        {
            m_pImages.Add(iImageId, pImage);
            PushViewRender(pImage);
        }

        public void loadImages()
        {
        }

        public void unloadImages()
        {
        }

        public void setAlpha(float alpha)
        {
            // The value is inverted before use, so 0 leaves the images fully opaque and 1 makes
            // them transparent; for example, 0.25 is applied as 0.75.
            alpha = 1.0f - alpha;

            m_pLoadImage.setAlpha(alpha);

            int iSize = m_pImages.Values.Count;
            for (int i = 0; i < iSize; i++)
            {
                itrUIObjectImage image = m_pImages.Values.ElementAt(i);
                image.setAlpha(alpha);
            }
        }

        public void setHidden(bool hidden)
        {
            m_bHidden = hidden;
        }
    }
}
