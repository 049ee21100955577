/*
 * Central engine object, created once with a target frame rate and reached by other classes
 * through the static Instance, so createInstance has to run before any of them use it. Setup
 * builds the view manager and physics view from the viewport, loads the sprite library and then
 * sets up the game manager. SetupLong later reads fonts, animations, text, the UI config list,
 * audio and physics data from the pak file. After that it forwards Update and Render to the game
 * manager and serves as a registry of callbacks by uint key, textures by sprite-set byte, and the
 * shared libraries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ELVEVIO;

namespace Implode
{
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Callback type stored in the function map; the argument is whatever object the caller passes.
    /// </summary>
    public delegate void FUNC_PTR(object sender);

    public class EngineManager
    {
        /// <summary>
        /// Set by createInstance; a second call replaces the object Instance returns.
        /// </summary>
        private static EngineManager g_instance = null;

        private Dictionary<uint, FUNC_PTR> m_pFunctionMap = new Dictionary<uint, FUNC_PTR>();
        public string g_szPakFile = "windowsphone";
        public bool g_bReloadCheckpoint = false;

        /// <summary>
        /// Both start as the hash of the same level name, so the starting level and the menu are
        /// the same until one is changed; PhysicsView.load compares loaded hashes with g_iMenuHash
        /// to set its menu flag.
        /// </summary>
        public uint g_iMenuHash = elvevioHash.hashValue("menu.phys");
        public uint g_iStartLevelHash = elvevioHash.hashValue("menu.phys");

        private Dictionary<byte, itlTexture> m_pImageMap;

        /// <summary>
        /// The target rate from createInstance, which PhysicsView.setup turns into the fixed time
        /// step; m_iActualFrameRate only holds what SetActualFrameRate last stored.
        /// </summary>
        private int m_iFrameRate;
        private int m_iActualFrameRate;
        private elvevioSpriteLibrary m_pSpriteSets;
        private elvevioAnimationLibrary m_pAnimationLibrary;
        private List<Font> m_pFontLibrary;
        private TextLibrary m_pTextLibrary;
        private List<uint> m_pUiConfigLibrary;
        private itrHudView m_pHudView;
        private ViewManager m_pViewManager;
        private PhysicsView m_pPhysicsView;
        private itlAudioManager m_pAudioManager;
        private GameManager m_pGameManager;
        private itlPhysicsLibrary m_pPhysicsLibrary;
        private itlRandomNumber m_RandomNumber;
        private UInt16 m_urlRandomNumber;

        private EngineManager(int iTargetFramesPerSec)
        {
            m_iFrameRate = iTargetFramesPerSec;
        }
        /// <summary>
        /// Zero or negative rates return null, so a rate that passes here gives PhysicsView.setup a
        /// positive divisor; on success the new engine also becomes the static instance.
        /// </summary>
        public static EngineManager createInstance(int iTargetFramesPerSec)
        {
            if (0 >= iTargetFramesPerSec)
            {
                return null;
            }
            EngineManager pEngineManager = new EngineManager(iTargetFramesPerSec);
            if (pEngineManager == null)
                return null;

            pEngineManager.m_RandomNumber = new itlRandomNumber();
            pEngineManager.m_pFunctionMap = new Dictionary<uint, FUNC_PTR>();
            pEngineManager.m_pImageMap = new Dictionary<byte, itlTexture>();

            g_instance = pEngineManager;

            return pEngineManager;
        }

        public static EngineManager Instance
        {
            get
            {
                return g_instance;
            }
        }

        /// <summary>
        /// Runs once: if a game manager is already stored, the call returns without rebuilding
        /// anything. The physics view gets the frame rate before the view manager receives it, and
        /// the game manager's own Setup runs last, after both views and the sprite library exist.
        /// </summary>
        public void Setup(GameManager pGameManager)
        {
            if (m_pGameManager != null)
            {
                return;
            }
            m_pGameManager = pGameManager;

            m_pViewManager = ViewManager.createInstance(MainApp.graphics.GraphicsDevice.Viewport.Bounds);
            m_pPhysicsView = PhysicsView.createInstance(MainApp.graphics.GraphicsDevice.Viewport.Bounds);

            m_pSpriteSets = elvevioSpriteLibrary.createInstance(1287756888u, g_szPakFile);
            m_pSpriteSets.loadTexture(6144);
            
            m_pPhysicsView.setup(m_iFrameRate);
            m_pViewManager.Setup(m_pPhysicsView);
            m_pGameManager.Setup();
        }

        /// <summary>
        /// Second, heavier setup stage, called from PhysicsView.update while it is in
        /// STATE_LOADING_NOW; Setup must run first because fonts and animations are built against
        /// m_pSpriteSets. The font stream starts with a one-byte count, and fonts that fail to load
        /// are dropped, so the list can be shorter than that count and later fonts move down an
        /// index. If the stream is missing, the font list stays null.
        /// </summary>
        public void SetupLong()
        {
            elvevioInputStream pStream = elvevioInputStream.createInstance(304349909u, g_szPakFile);
            if (pStream != null)
            {
                int iCount = (int)pStream.readByte();
                m_pFontLibrary = new List<Font>(iCount);
                for (int i = 0; i < iCount; ++i)
                {
                    Font pFont = Font.createInstance(pStream, m_pSpriteSets);
                    if (pFont != null)
                        m_pFontLibrary.Add(pFont);
                }
            }
            m_pAnimationLibrary = elvevioAnimationLibrary.createInstance(3578909927u, g_szPakFile, m_pSpriteSets);
            m_pTextLibrary = TextLibrary.createInstance(g_szPakFile);
			
            pStream = elvevioInputStream.createInstance(352857165u, g_szPakFile);
            if (pStream != null)
            {
                // An int count followed by that many values, which getUiConfigFilename and
                // configFileExists look up.
                int iCount = (int)pStream.readInt();
                m_pUiConfigLibrary = new List<uint>(iCount);
                for (int i = 0; i < iCount; ++i)
                {
                    m_pUiConfigLibrary.Add(pStream.readInt());
                }
                pStream = null;
            }
            m_pAudioManager = itlAudioManager.createInstance(1894606311u, g_szPakFile);
            m_pPhysicsLibrary = itlPhysicsLibrary.createInstance(568470778u, g_szPakFile);
            m_pGameManager.SetupLong();
        }

        public void Update(float fElapsedTime)
        {
            m_pGameManager.Update(fElapsedTime);
        }

        public void Render()
        {
            m_pGameManager.Render();
        }

        public elvevioAnimationLibrary GetAnimationLibrary()
        {
            return m_pAnimationLibrary;
        }

        public elvevioSpriteLibrary GetSpriteLibrary()
        {
            return m_pSpriteSets;
        }

        public List<Font> GetFontLibrary()
        {
            return m_pFontLibrary;
        }

        /// <summary>
        /// Overwrites the entry for an existing key instead of letting Dictionary.Add throw on a
        /// duplicate.
        /// </summary>
        public void setFunction(FUNC_PTR pFunction, uint iFuncName)
        {
            if (m_pFunctionMap.ContainsKey(iFuncName))
            {
                m_pFunctionMap[iFuncName] = pFunction;
            }
            else
            {
                m_pFunctionMap.Add(iFuncName, pFunction);
            }
        }

        /// <summary>
        /// Returns null for a key that was never registered.
        /// </summary>
        public FUNC_PTR getFunction(uint iFuncName)
        {
            if (m_pFunctionMap.ContainsKey(iFuncName))
            {
                return m_pFunctionMap[iFuncName];
            }
            return null;
        }

        public GameManager GetGameManager()
        {
            return m_pGameManager;
        }

        public bool GameManagerValid()
        {
            return !(m_pGameManager == null);
        }

        public itlAudioManager GetAudioManager()
        {
            return m_pAudioManager;
        }

        public itlPhysicsLibrary GetPhysicsLibrary()
        {
            return m_pPhysicsLibrary;
        }

        public itrHudView GetHud()
        {
            return m_pHudView;
        }
        public void SetHud(itrHudView pView)
        {
            m_pHudView = pView;
        }
        public void SetActualFrameRate(int iActualFrameRate)
        {
            m_iActualFrameRate = iActualFrameRate;
        }
        public int GetActualFrameRate()
        {
            return m_iActualFrameRate;
        }

        /// <summary>
        /// Needs SetupLong to have created the text library.
        /// </summary>
        public string GetString(int index)
        {
            return m_pTextLibrary.GetString(index);
        }

        /// <summary>
        /// Same replace-or-add rule as setFunction, keyed by sprite-set byte.
        /// </summary>
        public void setImage(itlTexture pImage, byte iSpriteSet)
        {
            if (m_pImageMap.ContainsKey(iSpriteSet))
            {
                m_pImageMap[iSpriteSet] = pImage;
            }
            else
            {
                m_pImageMap.Add(iSpriteSet, pImage);
            }

        }

        public itlTexture getImage(byte iSpriteSet)
        {
            if (m_pImageMap.ContainsKey(iSpriteSet))
            {
                return m_pImageMap[iSpriteSet];
            }
           return null;
        }

        /// <summary>
        /// Each pass removes whichever key comes first, so taking the count up front empties the
        /// map without removing entries during a foreach over it.
        /// </summary>
        public void unloadImages()
        {
            int iCount = m_pImageMap.Keys.Count;
            for (int i = 0; i < iCount; ++i)
            {
                byte key = m_pImageMap.Keys.ElementAt(0);
                m_pImageMap[key] = null;
                m_pImageMap.Remove(key);
            }
            m_pImageMap.Clear();
        }
		
		/// <summary>
		/// A set missing from the map is ignored, and any exception raised while removing it is
		/// swallowed.
		/// </summary>
		public void unloadImage(byte iSpriteSet)
		{
			try
			{
				if (m_pImageMap.ContainsKey(iSpriteSet))
				{
				    m_pImageMap[iSpriteSet] = null;
				    m_pImageMap.Remove(iSpriteSet);
				}
			}
			catch
			{
			}
		}
		
        public itlRandomNumber GetRandomNumber()
        {
            return m_RandomNumber;
        }

        /// <summary>
        /// Returns the counter and then advances it, so calls yield 0, 1, 2 and so on; as a UInt16
        /// in default unchecked arithmetic it wraps from 65535 back to 0.
        /// </summary>
        public UInt16 GetURLRandomNumber()
        {
            UInt16 retVal = m_urlRandomNumber;
            m_urlRandomNumber++;
            return retVal;
        }

        public itlTexture imageNamed(String pFilename)
        {
            return itlTexture.createInstance(MainApp.getInstance.LoadImage(pFilename));
        }

        /// <summary>
        /// Maps the sprite id to its set id, looks up that set's file name hash in the sprite
        /// library, and loads the texture from the pak file.
        /// </summary>
        public itlTexture imageWithId(Int16 iId)
        {
            byte iSetId = SpriteConstants.SP_SETID(iId);
            uint iNameHash = m_pSpriteSets.getFileName(iSetId);
            return itlTexture.createInstance(iNameHash, g_szPakFile, false);
        }

        /// <summary>
        /// Out-of-range indexes give 0, so with 5 entries both -1 and 5 return 0; this and
        /// configFileExists need SetupLong to have filled the list.
        /// </summary>
        public uint getUiConfigFilename(int iIndex)
        {
            if (iIndex < 0 || iIndex >= m_pUiConfigLibrary.Count)
                return 0;

            return m_pUiConfigLibrary[iIndex];
        }
        public bool configFileExists(uint iConfigName)
        {
            int iCount = m_pUiConfigLibrary.Count;
            for (int i = 0; i < iCount; ++i)
            {
                if (m_pUiConfigLibrary[i] == iConfigName)
                    return true;
            }

            return false;
        }
    }
}
