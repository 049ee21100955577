/*
 * Runs the main menu. createInstance registers the button callbacks by hashed name, and each
 * callback plays a sound and pushes the target view. LoadData runs once per load cycle. It sets
 * button titles, hides the downloads button and its icon, hides the unlock button outside trial
 * mode, and collects five icons. Update adds up elapsed time and at each switch period picks one
 * icon at random to animate, stopping the rest. While the menu's images are set up, physics input
 * is off, and close turns it back on. Back exits the application.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

using ELVEVIO;

namespace Implode
{
    public class dcMainMenuView : itrBaseView
    {
        private bool m_bLoaded;

        private bool m_bCheckedForUpdate;

        /// <summary>
        /// Update compares this with the summed fTimeElapsed values, so both are in the same unit.
        /// </summary>
        private const float ANIM_SWITCH_TIME_MS = 2000.0f;
        private const float ANIM_LENGTH_MS = 2000.0f;

        /// <summary>
        /// Elapsed time since the last icon switch, reset to zero at each switch.
        /// </summary>
        private float m_fElapsedTime;
        /// <summary>
        /// The icons are stored in order: play, custom, options, leaderboards, achievements. An
        /// icon's list index is the value the random pick is compared against.
        /// </summary>
        private List<itrUIObjectImage> m_pAnimatingIcons;
        private int m_iCurrentAnimation;

        public bool IsLoaded
        {
            get { return m_bLoaded; }
        }

        // Callbacks
        public static void playPressed(Object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            // The return view is set to project select and menu assets load before the official
            // list is shown.
            syveTiaManager.getInstance().ReturnView = syveTiaManager.eReturnView.RETURN_VIEW_PROJ_SELECT;
            syveTiaManager.getInstance().loadMenuAssets();
            syveTiaManager.getInstance().ProjectSelect.switchToOfficialList();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().ProjectSelect);
        }

        public static void playCustomPressed(Object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();

            dcGenericPopupView genericView = syveTiaManager.getInstance().GenericPopupView;
            // In trial mode the upsell popup opens in its custom-zones state instead of the
            // project list.
            if (MainApp.getInstance.IsTrialMode())
            {
                syveTiaManager.getInstance().UpsellPopup.setPopupState(dcUpsellPopup.eUpsellState.UPSELL_STATE_CUSTOM_ZONES);
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().UpsellPopup, false);
            }
            else
            {
                syveTiaManager.getInstance().soundMenuForward();
                syveTiaManager.getInstance().ReturnView = syveTiaManager.eReturnView.RETURN_VIEW_PROJ_SELECT;
                syveTiaManager.getInstance().ProjectSelect.switchToCustomList();
                ViewManager.getInstance().pushView(syveTiaManager.getInstance().ProjectSelect);
            }
        }

        public static void downloadsPressed(Object sender)
        {
        }

        public static void optionsPressed(Object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            // The common state is paused before the options view is pushed.
            syveTiaManager.getInstance().GetCommon().Paused = true;
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().OptionsView);
        }

        public static void leaderboardsPressed(Object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().OnlineLeaderboardView);
        }

        public static void achievementsPressed(Object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            ViewManager.getInstance().pushView(syveTiaManager.getInstance().AchievementsView);
        }

        public static void unlockFullGamePressed(Object sender)
        {
            syveTiaManager.getInstance().soundMenuForward();
            MainApp.getInstance.ShowMarketplace();
        }

        // Creation
        public static dcMainMenuView createInstance()
        {
            dcMainMenuView pInstance = new dcMainMenuView();
            if (pInstance == null)
                return null;

            pInstance.setFunction(playPressed, elvevioHash.hashValue("playPressed"));
            pInstance.setFunction(playCustomPressed, elvevioHash.hashValue("playCustomPressed"));
            pInstance.setFunction(optionsPressed, elvevioHash.hashValue("optionsPressed"));
            pInstance.setFunction(leaderboardsPressed, elvevioHash.hashValue("leaderboardsPressed"));
            pInstance.setFunction(achievementsPressed, elvevioHash.hashValue("achievementsPressed"));
            pInstance.setFunction(unlockFullGamePressed, elvevioHash.hashValue("unlockFullGamePressed"));
            pInstance.m_bOpaque = true;
            return pInstance;
        }

        // Drawing
        public override void Render()
        {
            base.Render();
        }

        public override void Update(float fTimeElapsed)
        {
            // The timer resets to zero instead of subtracting the period, so overshoot is dropped.
            // For example, 1990 plus 33 reaches 2023 and becomes 0, not 23.
            m_fElapsedTime += fTimeElapsed;
            if (m_fElapsedTime >= ANIM_SWITCH_TIME_MS)
            {
                m_fElapsedTime = 0.0f;
                itlRandomNumber random = EngineManager.Instance.GetRandomNumber();
                // Truncation gives 0 to 5, or 6 if the upper bound can be returned. Any pick of 5
                // or more matches none of the five icons, so every icon stops until the next
                // switch.
                m_iCurrentAnimation = (int)random.fastRandFloat(0.0f, 6.0f);

                if (m_pAnimatingIcons != null)
                {
                    for (int i = 0; i < m_pAnimatingIcons.Count; ++i)
                    {
                        if (m_pAnimatingIcons[i] != null)
                        {
                            if (i == m_iCurrentAnimation)
                            {
                                // Every icon is rewound to frame 0, so the chosen one starts its
                                // animation from the beginning.
                                m_pAnimatingIcons[i].setAnimationFrame(0);
                                m_pAnimatingIcons[i].setShouldAnimate(true);
                            }
                            else
                            {
                                m_pAnimatingIcons[i].setAnimationFrame(0);
                                m_pAnimatingIcons[i].setShouldAnimate(false);
                            }
                        }
                    }
                }
            }

            base.Update(fTimeElapsed);
        }

        //! ClearObjects
        /*!
        Releases all objects
        */
        public override void ClearObjects()
        {
            // The icon list and loaded flag are cleared so the next LoadData runs fully and
            // rebuilds the list.
            base.ClearObjects();
          
            if (m_pAnimatingIcons != null)
            {
                m_pAnimatingIcons.Clear();
                m_pAnimatingIcons = null;
            }

            m_bLoaded = false;
        }

        // Load
        public override void LoadData(FileIO pFile)
        {
            if (m_bLoaded)
            {
                return;
            }

            base.LoadData(pFile);

            // getImageByName results are added as-is, and the loops check each entry for null
            // before using it.
            m_pAnimatingIcons = new List<itrUIObjectImage>();
            m_pAnimatingIcons.Add(getImageByName(elvevioHash.hashValue("m_imgPlay")));
            m_pAnimatingIcons.Add(getImageByName(elvevioHash.hashValue("m_imgCustom")));
            m_pAnimatingIcons.Add(getImageByName(elvevioHash.hashValue("m_imgOptions")));
            m_pAnimatingIcons.Add(getImageByName(elvevioHash.hashValue("m_imgLeaderboards")));
            m_pAnimatingIcons.Add(getImageByName(elvevioHash.hashValue("m_imgAchievements")));


            // The first pick goes into a local, so m_iCurrentAnimation keeps its old value until
            // the first timed switch. Frames are not rewound here.
            itlRandomNumber random = EngineManager.Instance.GetRandomNumber();
            int currentAnimation = (int)random.fastRandFloat(0.0f, 6.0f);
            for (int i = 0; i < m_pAnimatingIcons.Count; ++i)
            {
                if (m_pAnimatingIcons[i] != null)
                {
                    if (i == currentAnimation)
                    {
                        m_pAnimatingIcons[i].setShouldAnimate(true);
                    }
                    else
                    {
                        m_pAnimatingIcons[i].setShouldAnimate(false);
                    }
                }
            }

            itrUIObjectButton pButton = getButtonByName(elvevioHash.hashValue("m_btPlay"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_PLAY));

            // Setup Play Custom
            pButton = getButtonByName(elvevioHash.hashValue("m_btPlayCustom"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_PLAY_CREATE));

            // Setup Downloads
            pButton = getButtonByName(elvevioHash.hashValue("m_btDownloads"));
            // The enable state is worked out from the first player's privileges, and then the
            // lines after this block disable and hide the button whatever the result was.
            if (Gamer.SignedInGamers.Count > 0)
            {
                // Only PlayerIndex.One is checked. The button is enabled only when user-created
                // content is FriendsOnly, or when nobody is signed in.
                SignedInGamer _gamer = Gamer.SignedInGamers[PlayerIndex.One];
                if (_gamer.Privileges.AllowUserCreatedContent != GamerPrivilegeSetting.FriendsOnly)
                {
                    pButton.setEnable(false);
                }
                else
                {
                    pButton.setEnable(true);
                }
            }
            else
            {
                pButton.setEnable(true);
            }
            pButton.setEnable(false);
            pButton.setHidden(true);
            itrUIObjectImage pImg = getImageByName(elvevioHash.hashValue("m_imgDownload"));
            if (pImg != null)
            {
                pImg.setHidden(true);
            }

            // Setup Options Button
            pButton = getButtonByName(elvevioHash.hashValue("m_btOptions"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_HELP_OPTIONS));

            // Setup Leaderboards Button
            pButton = getButtonByName(elvevioHash.hashValue("m_btLeaderboards"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_WORLDWIDE_BEST));

            // Setup Achievements Button
            pButton = getButtonByName(elvevioHash.hashValue("m_btAchievements"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_ACHIEVEMENTS));

            // Setup Full Version Buton
            pButton = getButtonByName(elvevioHash.hashValue("m_btUnlockFull"));
            pButton.setTitle(EngineManager.Instance.GetString(TextConstants.TEXT_BUTTON_UNLOCK_FULL));
            // The unlock button is hidden in the full version. onPurchaseFullVersion also hides it
            // after a purchase.
            if (!MainApp.getInstance.IsTrialMode())
            {
                pButton.setHidden(true);
            }

            m_bLoaded = true;
        }

        /// <summary>
        /// Each time images are set up, physics input is turned off and the downloads enable state
        /// is worked out again. The button's hidden flag is not changed here.
        /// </summary>
        public override void initImages()
        {
            base.initImages();

            PhysicsView.getInstance().PhysInput = false;
            itrUIObjectButton _button = getButtonByName(elvevioHash.hashValue("m_btDownloads"));
            if (Gamer.SignedInGamers.Count > 0)
            {
                SignedInGamer _gamer = Gamer.SignedInGamers[PlayerIndex.One];
                if (_gamer.Privileges.AllowUserCreatedContent != GamerPrivilegeSetting.FriendsOnly)
                {
                    _button.setEnable(false);
                }
                else
                {
                    _button.setEnable(true);
                }
            }
            else
            {
                _button.setEnable(true);
            }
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
            // Turns physics input back on, reversing what initImages did.
            PhysicsView.getInstance().PhysInput = true;
            base.close();
        }

        public override void onDeviceButtonBack()
        {
            // Back on the main menu closes the whole application.
            MainApp.getInstance.Exit();
        }

        public void onPurchaseFullVersion()
        {
            // The unlock button is disabled and hidden after a purchase, if the layout is loaded
            // and has it.
            itrUIObjectButton _button = getButtonByName(elvevioHash.hashValue("m_btUnlockFull"));
            if (_button != null)
            {
                _button.setEnable(false);
                _button.setHidden(true);
            }
        }

        public void onGamerSignedIn()
        {

        }
    }
}
