/*
 * Shows a screen after an implosion with a single Continue button. Pressing the button, or the
 * device Back button, turns off replay, pauses the game, swaps the HUD from black background to
 * cover, and closes this view. It then pushes the cleared view or the failed view, based on the
 * stored win state. Layout setup runs once and runs again only after ClearObjects resets the
 * loaded flag.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;

using ELVEVIO;

namespace Implode
{
    public class dcCheckRubbleView : itrBaseView
    {
        private bool m_bLoaded;

        public bool IsLoaded
        {
            get { return m_bLoaded; }
        }

        // Callbacks
        public static void continuePressed(Object sender)
        {
            // The sender must be a button whose parent is this view, otherwise the casts throw.
            itrUIObjectButton pButton = (itrUIObjectButton)sender;
            dcCheckRubbleView pMenuView = (dcCheckRubbleView)pButton.getParent();

            syveTiaManager.getInstance().ReplayImplosion = false;
            syveTiaManager.getInstance().GetCommon().Paused = true;
            syveTiaManager.getInstance().soundMenuBack();
            syveTiaManager.getInstance().GetHudView().toggleBlackBg(false);
            syveTiaManager.getInstance().GetHudView().toggleHudCover(true);
            // close runs before the next view is pushed, and it also turns physics input back on.
            pMenuView.close();
            // Any stored state other than WIN_STATE_CLEARED leads to the failed view.
            if (syveTiaManager.getInstance().OldWinState == dcCommon.eWinState.WIN_STATE_CLEARED)
            {
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().ClearedView);
            }
            else
            {
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().FailedView);
            }

        }

        // Creation
        public static dcCheckRubbleView createInstance()
        {
            dcCheckRubbleView pInstance = new dcCheckRubbleView();
            if (pInstance == null)
                return null;

            // The callback is registered under the hash of its name, and the button is later found
            // by the hash of its own name.
            pInstance.setFunction(continuePressed, elvevioHash.hashValue("continuePressed"));
            return pInstance;
        }

        // Drawing
        public override void Render()
        {
            base.Render();
        }

        //! ClearObjects
        /*!
        Releases all objects
        */
        public override void ClearObjects()
        {
            base.ClearObjects();
            m_bLoaded = false;
        }

        // Load
        public override void LoadData(FileIO pFile)
        {
            // The layout was already loaded, so base loading and title setup are not repeated.
            if (m_bLoaded)
            {
                return;
            }

            base.LoadData(pFile);

            // Setup Continue
            itrUIObjectButton pButton = getButtonByName(elvevioHash.hashValue("m_btContinue"));
            // This assumes the loaded layout has a button hashed as m_btContinue. A null lookup
            // would throw here.
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_PRESS_TO_CONTINUE));

            m_bLoaded = true;
        }

        public override void initImages()
        {
            base.initImages();
        }

        //! releaseImages
        /*!
        Releases image

        \note
        This is called by the default close function
        */
        public override void releaseImages()
        {
            base.releaseImages();
        }

        public override void close()
        {
            // Physics input is turned back on before the base close runs.
            PhysicsView.getInstance().PhysInput = true;
            base.close();
        }

        public override void onDeviceButtonBack()
        {
            // Back behaves like pressing Continue, but only when the button exists.
            itrUIObjectButton pButton = getButtonByName(elvevioHash.hashValue("m_btContinue"));
            if (pButton != null)
            {
                continuePressed(pButton);
            }
        }
    }
}
