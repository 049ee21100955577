/*
 * A full-screen view stacked above another one. It remembers the view it covers, and on close it
 * releases its images, detaches from the ViewManager's DummyView, resumes the covered view and
 * makes it current.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Implode
{
    public class itrBaseView : itrHudView
    {
        protected itrBaseView m_pLastView;

        public uint m_iConfigFilename;
        /// <summary>
        /// itrHudView.Render starts drawing at the topmost view with this set, so views below it
        /// are not drawn.
        /// </summary>
        public bool m_bOpaque;

        public virtual void resume()
        {
        }

        public virtual void suspend()
        {
        }

        public virtual void close()
        {
            // m_pLastView must have been set through setLastView before close, or the resume call
            // throws NullReferenceException.
            releaseImages();
            ViewManager.getInstance().DummyView.RemoveSubview(this);
            m_pLastView.resume();
            ViewManager.getInstance().setCurrentView(m_pLastView);
        }

        // This is for iOS OpenGL issues
        public virtual void initImages()
        {
            // Final stage - reset input
            ResetInput();
        }

        public virtual void releaseImages()
        {
        }

        public void setLastView(itrBaseView pView)
        {
            m_pLastView = pView;
        }

        public itrBaseView getLastView() { return m_pLastView; }

        public virtual void onDeviceButtonBack()
        {
            close();
        }
    };
}
