/*
 * Builds a header view whose background and title are turned 90 degrees, so a strip given as width
 * by height is drawn standing on its side. The static factory is the only way to create one. It
 * fills the inherited dimension, centre and bound fields, then adds a dark green background image
 * and a size-30 title text as subviews. The title is kept in a field so callers can reach it
 * through TitleText.
 */
namespace Implode
{
    using Microsoft.Xna.Framework;
    using ELVEVIO;

    public class dcZoneTableViewHeader : itrHudView
    {
        public itrUIObjectText TitleText
        {
            get
            {
                return m_pTxtTitle;
            }
        }

        private dcZoneTableViewHeader(itrHudView pParent) : base(pParent) { }

        public static dcZoneTableViewHeader createInstance(itrHudView pParent, Vector2 vDimensions)
        {
            dcZoneTableViewHeader pZone = new dcZoneTableViewHeader(pParent);
            if (pZone == null)
            {
                return null;
            }

            pZone.m_vDimensions = vDimensions;
            // Swapping the axes puts the centre on a rotated layout, so dimensions of 200x40 give
            // a centre of (20, 100).
            pZone.m_vCenter = new Vector2(vDimensions.Y / 2, vDimensions.X / 2);
            // Bounds are measured from the swapped centre, so for dimensions 200x40 m_fLeft is 0,
            // m_fRight is 40, m_fTop is 0 and m_fBottom is 200.
            pZone.m_fLeft = pZone.m_vCenter.X - (pZone.m_vDimensions.Y / 2);
            pZone.m_fRight = pZone.m_vCenter.X + (pZone.m_vDimensions.Y / 2);
            pZone.m_fTop = pZone.m_vCenter.Y - (pZone.m_vDimensions.X / 2);
            pZone.m_fBottom = pZone.m_vCenter.Y + (pZone.m_vDimensions.X / 2);

            // The background gets the unswapped dimensions and the swapped centre, so after its
            // 90-degree turn it covers the bounds set above.
            itrUIObjectImage pzoneView = itrUIObjectImage.createInstance(vDimensions, new Vector2(vDimensions.Y / 2, vDimensions.X / 2), pZone);
            pzoneView.setColor(0.07f, 0.18f, 0.07f);
            pzoneView.setRotation(90);
            pZone.AddSubview(pzoneView, true, false);

            pZone.m_pTxtTitle = itrUIObjectText.createInstance(30, pZone);
            pZone.m_pTxtTitle.setAlignment( Font.Alignment.ALIGN_LEFT );
            pZone.m_pTxtTitle.setTextAlignment( Font.TextAlignment.ALIGN_TEXT_CENTER );
            // The title is anchored at x equal to half the height and at y 0, which is (20, 0) for
            // 200x40.
            pZone.m_pTxtTitle.setCenter( vDimensions.Y / 2, 0 );
            pZone.m_pTxtTitle.setRotation(90);
            pZone.m_pTxtTitle.setFont(2);
            pZone.AddSubview(pZone.m_pTxtTitle, true, false);
            return pZone;
        }
        private itrUIObjectText m_pTxtTitle;
    }
}
