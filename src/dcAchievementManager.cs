/*
 * Awards platform achievements for the profile in slot One, and keeps trial-mode and offline
 * unlocks in two small files until they can be sent. Construction builds one key per enum value in
 * enum order and reloads both saved lists. When the profile is signed in and not a guest, it also
 * requests the gamer's achievement collection. That collection arrives on a callback and is
 * swapped in under a lock, and award calls read it under the same lock. An award skips keys
 * already earned and starts an asynchronous award, whose callback sets AchievementAwarded and
 * requests the collection again. Callers drain the saved files with AwardTrialAchievements and
 * AwardOfflineAchievements once a gamer is signed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;


namespace Implode
{
    public class dcAchievementManager
    {
        /// <summary>
        /// Both files share one layout: a four-byte key count, then each key string in list order.
        /// </summary>
        private const string m_sOfflineAchievementFile = "offlineAchievements.dat";
        private const string m_sTrialAchievementFile = "trialAchievements.dat";

        /// <summary>
        /// Values from 0 run in declaration order and double as indices into m_pAchievements;
        /// ACHV_INVALID and ACHV_COUNT only bound the range, so ACHV_COUNT (16) is the number of
        /// real achievements.
        /// </summary>
        public enum eAchievement
        {
            ACHV_INVALID = -1,

            ACHV_4_ZONES_UNLOCKED,
            ACHV_6_ZONES_UNLOCKED,
            ACHV_8_ZONES_UNLOCKED,
            ACHV_10_ZONES_UNLOCKED,
            ACHV_12_ZONES_UNLOCKED,
            ACHV_15_ZONES_UNLOCKED,

            ACHV_4_ZONES_ALL_APLUS,
            ACHV_6_ZONES_ALL_APLUS,
            ACHV_8_ZONES_ALL_APLUS,
            ACHV_10_ZONES_ALL_APLUS,
            ACHV_12_ZONES_ALL_APLUS,
            ACHV_15_ZONES_ALL_APLUS,

            ACHV_CREATE_A_LEVEL,
            ACHV_BLEW_UP_ONE_BUILDING,
            ACHV_BLEW_UP_TEN_BUILDINGS,
            ACHV_FIRST_APLUS,

            ACHV_COUNT
        };

        /// <summary>
        /// Pairs an enum value with the key string that is matched against the gamer's
        /// AchievementCollection and sent to the platform.
        /// </summary>
        private class dcAchievement
        {
            public string m_sAchievementKey;
            public eAchievement m_eAchievmentType;

            public dcAchievement()
            {
                m_sAchievementKey = null;
                m_eAchievmentType = eAchievement.ACHV_INVALID;
            }
        };
        /// <summary>
        /// Passed as the async state of BeginAwardAchievement so the static callback can reach the
        /// gamer; m_pAchievement stays null when awarding by key string.
        /// </summary>
        private class AchievementState
        {
            public dcAchievement m_pAchievement;
            public SignedInGamer m_pGamer;
        };

        /// <summary>
        /// Guards m_pGamerAchievements, which the get-achievements callback replaces off the
        /// calling thread.
        /// </summary>
        private object achievementsLockObject = new object();
        private List<dcAchievement> m_pAchievements;
        /// <summary>
        /// Set by AchievementCallback after a successful award; this class never clears it, so
        /// callers reset it through the property.
        /// </summary>
        private bool m_bAchievementAwarded;

        /// <summary>
        /// Set when a drain was asked for with no gamer signed in, and cleared whenever a drain
        /// runs; callers can poll the properties and call the drain again.
        /// </summary>
        private bool m_bTrialAchievementsWaiting = false;
        private bool m_bOfflineAchievementsWaiting = false;

        /// <summary>
        /// In-memory copies of the two files, used to skip duplicate keys before rewriting a file.
        /// </summary>
        private List<string> m_sSavedTrialAchievements;
        private List<string> m_sSavedOfflineAchievements;

        /// <summary>
        /// Null until the first GetAchievementsCallback completes; while null, award calls request
        /// nothing.
        /// </summary>
        private AchievementCollection m_pGamerAchievements;
        public bool AchievementAwarded
        {
            get { return m_bAchievementAwarded; }
            set { m_bAchievementAwarded = value; }
        }
        public bool TrialAchievementsWaiting { get { return m_bTrialAchievementsWaiting; } }
        public bool OfflineAchievementsWaiting { get { return m_bOfflineAchievementsWaiting; } }
        /// <summary>
        /// The lists must exist before setup runs, because setup's load methods clear and fill
        /// them.
        /// </summary>
        public static dcAchievementManager createInstance()
        {
            dcAchievementManager pAchievementMgr = new dcAchievementManager();
            if (pAchievementMgr == null)
            {
                return null;
            }
            pAchievementMgr.m_pAchievements = new List<dcAchievement>();
            pAchievementMgr.m_sSavedTrialAchievements = new List<string>();
            pAchievementMgr.m_sSavedOfflineAchievements = new List<string>();

            pAchievementMgr.setup();

            return pAchievementMgr;
        }
        private void setup()
        {
            //build a list of achievments we are possibly going to use

            for (int iCurrentAchieve = 0; iCurrentAchieve < (int)eAchievement.ACHV_COUNT; ++iCurrentAchieve)
            {
                dcAchievement pAchieve = new dcAchievement();
                // Because the counter runs from 0 in step, entry i holds enum value i, which is
                // why other methods index m_pAchievements with (int)achievement.
                pAchieve.m_eAchievmentType = (eAchievement)iCurrentAchieve;

                //set the achievement keys
                switch (pAchieve.m_eAchievmentType)
                {
                    case eAchievement.ACHV_4_ZONES_UNLOCKED:
                        pAchieve.m_sAchievementKey = "4 zones unlocked";
                        break;
                    case eAchievement.ACHV_6_ZONES_UNLOCKED:
                        pAchieve.m_sAchievementKey = "6 zones unlocked";
                        break;
                    case eAchievement.ACHV_8_ZONES_UNLOCKED:
                        pAchieve.m_sAchievementKey = "8 zones unlocked";
                        break;
                    case eAchievement.ACHV_10_ZONES_UNLOCKED:
                        pAchieve.m_sAchievementKey = "10 zones unlocked";
                        break;
                    case eAchievement.ACHV_12_ZONES_UNLOCKED:
                        pAchieve.m_sAchievementKey = "12 zones unlocked";
                        break;
                    case eAchievement.ACHV_15_ZONES_UNLOCKED:
                        pAchieve.m_sAchievementKey = "15 zones unlocked";
                        break;
                    case eAchievement.ACHV_4_ZONES_ALL_APLUS:
                        pAchieve.m_sAchievementKey = "4 zones a plus";
                        break;
                    case eAchievement.ACHV_6_ZONES_ALL_APLUS:
                        pAchieve.m_sAchievementKey = "6 zones a plus";
                        break;
                    case eAchievement.ACHV_8_ZONES_ALL_APLUS:
                        pAchieve.m_sAchievementKey = "8 zones a plus";
                        break;
                    case eAchievement.ACHV_10_ZONES_ALL_APLUS:
                        pAchieve.m_sAchievementKey = "10 zones a plus";
                        break;
                    case eAchievement.ACHV_12_ZONES_ALL_APLUS:
                        pAchieve.m_sAchievementKey = "12 zones a plus";
                        break;
                    case eAchievement.ACHV_15_ZONES_ALL_APLUS:
                        pAchieve.m_sAchievementKey = "15 zones a plus";
                        break;

                    case eAchievement.ACHV_CREATE_A_LEVEL:
                        pAchieve.m_sAchievementKey = "create a level";
                        break;
                    case eAchievement.ACHV_BLEW_UP_ONE_BUILDING:
                        pAchieve.m_sAchievementKey = "blow up 1 building";
                        break;
                    case eAchievement.ACHV_BLEW_UP_TEN_BUILDINGS:
                        pAchieve.m_sAchievementKey = "blow up 10 buildings";
                        break;
                    case eAchievement.ACHV_FIRST_APLUS:
                        pAchieve.m_sAchievementKey = "first a plus";
                        break;


                    // Every in-range enum value has a case above, but an entry is added even here
                    // so indices stay aligned with the enum.
                    default:
                        break;
                }

                m_pAchievements.Add(pAchieve);
            }

            // The saved lists load before the sign-in checks, so they are filled even when the
            // method returns early below.
            LoadTrialAchievements();
            LoadOfflineAchievements();
            MainApp pApplication = MainApp.getInstance;

            SignInState eSignInState = pApplication.getSignInState();
            if (eSignInState != SignInState.SignedIn)
            {
                return;
            }

            if (Gamer.SignedInGamers.Count == 0)
            {
                return;
            }

            SignedInGamer pGamer = Gamer.SignedInGamers[PlayerIndex.One];

            // Guests are skipped; the collection is requested only for a signed-in, non-guest
            // profile in slot One.
            if (pGamer.IsGuest)
            {
                return;
            }

            //request the achievements for that player
            pGamer.BeginGetAchievements(new AsyncCallback(GetAchievementsCallback), pGamer);
        }

        /// <summary>
        /// Refreshes the collection for a given gamer; the result lands in GetAchievementsCallback,
        /// just like the request setup starts.
        /// </summary>
        public void getAchievementCollection(SignedInGamer pGamer)
        {
            pGamer.BeginGetAchievements(new AsyncCallback(GetAchievementsCallback), pGamer);
        }
        protected void GetAchievementsCallback(IAsyncResult result)
        {

            // The gamer travels as the async state; any other state object ends the callback
            // without touching the collection.
            SignedInGamer pGamer = result.AsyncState as SignedInGamer;
            if (pGamer == null)
            {
                return;
            }

            //achievement check is done on a seperate thread so this callback can 
            //happen before the other thread is done using it. Use a lock to ensure
            //that the main thread has a chance to finish with the old achievements
            lock (achievementsLockObject)
            {
                m_pGamerAchievements = pGamer.EndGetAchievements(result);
            }
        }

        public string getAchievementKey(int iAchievement)
        {
            if (iAchievement < 0 || iAchievement >= m_pAchievements.Count)
            {
                return null;
            }

            return m_pAchievements[iAchievement].m_sAchievementKey;
        }

        /// <summary>
        /// Enum overload that routes by connection state: with no gamer the key goes to the offline
        /// file, in saved trial mode a new key goes to the trial file and triggers the upsell,
        /// otherwise it is sent to the platform unless already earned.
        /// </summary>
        public void awardAchievement(eAchievement achievement)
        {
            // ACHV_INVALID, and anything at or past ACHV_COUNT, would index outside
            // m_pAchievements.
            if (achievement == eAchievement.ACHV_INVALID ||
                achievement >= eAchievement.ACHV_COUNT)
            {
                return;
            }
            if (Gamer.SignedInGamers.Count == 0)
            {
                //offline, log for later
                addOfflineAchievement(m_pAchievements[(int)achievement].m_sAchievementKey);
                return;
            }

            if (syveTiaManager.getInstance().getSavedTrialMode())
            {
                // A key already saved in trial mode returns quietly, so the upsell shows once per
                // achievement and, since the list is reloaded from file, not again after a
                // restart.
                if (!m_sSavedTrialAchievements.Contains(m_pAchievements[(int)achievement].m_sAchievementKey))
                {
                    //trial mode, log for later
                    addTrialAchievement(m_pAchievements[(int)achievement].m_sAchievementKey);

                    //pop up the upsell
                    syveTiaManager.getInstance().GetCommon().Paused = true;
                    syveTiaManager.getInstance().ShowAchievementUpsell = true;
                }
                return;
            }

            SignedInGamer pGamer = Gamer.SignedInGamers[PlayerIndex.One];

            if (pGamer.IsGuest)
            {
                return;
            }

            dcAchievement pAchieve = m_pAchievements[(int)achievement];

            //Lock this section in case the achievement background task is updating the achievements
            //at the same time
            lock (achievementsLockObject)
            {
                // While the collection has not arrived, the award is dropped rather than queued.
                if (m_pGamerAchievements != null)
                {
                    //see if we already have the achievement
                    for (int iCurrentAchieve = 0; iCurrentAchieve < m_pGamerAchievements.Count; ++iCurrentAchieve)
                    {
                        if (m_pGamerAchievements[iCurrentAchieve].Key == pAchieve.m_sAchievementKey)
                        {
                            if (!m_pGamerAchievements[iCurrentAchieve].IsEarned)
                            {
                                break;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    //the achievement is not earned yet so do the async call to try to 
                    //add the achievement

                    AchievementState pState = new AchievementState();
                    pState.m_pAchievement = pAchieve;
                    pState.m_pGamer = pGamer;

                    pGamer.BeginAwardAchievement(
                        pAchieve.m_sAchievementKey,
                        new AsyncCallback(AchievementCallback),
                        pState);
                }
            }
        }

        /// <summary>
        /// Key-string overload used when draining the saved files. Unlike the enum overload, it
        /// never writes a file or shows the upsell. With no gamer, a guest, or no collection yet,
        /// it does nothing.
        /// </summary>
        public void awardAchievement(string sAchvKey)
        {
            if (sAchvKey == null)
            {
                return;
            }
            if (Gamer.SignedInGamers.Count == 0)
            {
                return;
            }

            SignedInGamer pGamer = Gamer.SignedInGamers[PlayerIndex.One];

            if (pGamer.IsGuest)
            {
                return;
            }

            
            //Lock this section in case the achievement background task is updating the achievements
            //at the same time
            lock (achievementsLockObject)
            {
                if (m_pGamerAchievements != null)
                {
                    //see if we already have the achievement
                    for (int iCurrentAchieve = 0; iCurrentAchieve < m_pGamerAchievements.Count; ++iCurrentAchieve)
                    {
                        if (m_pGamerAchievements[iCurrentAchieve].Key == sAchvKey)
                        {
                            if (!m_pGamerAchievements[iCurrentAchieve].IsEarned)
                            {
                                break;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    //the achievement is not earned yet so do the async call to try to 
                    //add the achievement

                    AchievementState pState = new AchievementState();
                    pState.m_pAchievement = null;
                    pState.m_pGamer = pGamer;

                    pGamer.BeginAwardAchievement(
                        sAchvKey,
                        new AsyncCallback(AchievementCallback),
                        pState);
                }
            }
        }

        /// <summary>
        /// Static, so it reaches the manager through syveTiaManager rather than this.
        /// </summary>
        public static void AchievementCallback(IAsyncResult result)
        {
            AchievementState pState = (AchievementState)result.AsyncState;
            SignedInGamer pGamer = pState.m_pGamer;

            // EndAwardAchievement can throw; the empty catch swallows it, which also skips setting
            // AchievementAwarded and the refresh.
            if (result.IsCompleted)
            {
                try
                {
                    pGamer.EndAwardAchievement(result);

                    dcAchievementManager pAchieveMgr = syveTiaManager.getInstance().getAchievementMgr() as dcAchievementManager;
                    pAchieveMgr.AchievementAwarded = true;

                    // Requesting the collection again lets later award calls see this key as
                    // earned instead of sending it again.
                    pGamer.BeginGetAchievements(new AsyncCallback(syveTiaManager.getInstance().getAchievementMgr().GetAchievementsCallback), pGamer);
                    
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Adds only new keys, and rewrites the whole file on each addition.
        /// </summary>
        private void addTrialAchievement(string sAchvKey)
        {
            if (!m_sSavedTrialAchievements.Contains(sAchvKey))
            {
                m_sSavedTrialAchievements.Add(sAchvKey);
                SaveTrialAchievements();
            }
        }
        private void SaveTrialAchievements()
        {
            // The size is 4 plus, for each key, its Length plus one; keys "create a level" (14)
            // and "first a plus" (12) give 4 + 15 + 13 = 32 bytes.
            uint iFileSize = 4; //1 - 4 byte int for number of keys
            for (int i = 0; i < m_sSavedTrialAchievements.Count; i++)
            {
                ++iFileSize;        //1 - null char
                iFileSize += (uint)(m_sSavedTrialAchievements[i].Length);
            }

            // A null FileIO skips the write, leaving the key only in memory for this session.
            FileIO pFile = FileIO.createInstance(iFileSize, m_sTrialAchievementFile);
            if (pFile != null)
            {
                pFile.writeInt((uint)m_sSavedTrialAchievements.Count);
                for (int i = 0; i < m_sSavedTrialAchievements.Count; i++)
                {
                    pFile.writeString(m_sSavedTrialAchievements[i]);
                }
                FileIO.close(pFile);
            }
        }
        /// <summary>
        /// Replaces the in-memory list with the file's keys, reading the count first and then that
        /// many strings; with no file the list stays empty.
        /// </summary>
        private void LoadTrialAchievements()
        {
            m_sSavedTrialAchievements.Clear();
            FileIO pFile = FileIO.createInstance(m_sTrialAchievementFile);
            if (pFile != null)
            {
                uint iNumSavedKeys = pFile.readInt();
                for (int i = 0; i < iNumSavedKeys; i++)
                {
                    m_sSavedTrialAchievements.Add(pFile.readString(false));
                }
                FileIO.close(pFile);
            }

        }
        /// <summary>
        /// Drains the trial file. With no gamer signed in, it only sets the waiting flag; otherwise
        /// it rereads the file, sends each key through the string overload and deletes the file.
        /// The delete follows right after the sends are started, not after they finish, and the
        /// in-memory list keeps the keys.
        /// </summary>
        public void AwardTrialAchievements()
        {

            if (Gamer.SignedInGamers.Count == 0)
            {
                m_bTrialAchievementsWaiting = true;
                return;
            }

            m_sSavedTrialAchievements.Clear();
            FileIO pFile = FileIO.createInstance(m_sTrialAchievementFile);
            if (pFile != null)
            {
                uint iNumSavedKeys = pFile.readInt();
                for (int i = 0; i < iNumSavedKeys; i++)
                {
                    m_sSavedTrialAchievements.Add(pFile.readString(false));
                }
                FileIO.close(pFile);
                
                for (int i = 0; i < m_sSavedTrialAchievements.Count; i++)
                {
                    awardAchievement(m_sSavedTrialAchievements[i]);
                }
                FileIO.remove(m_sTrialAchievementFile);
            }
            m_bTrialAchievementsWaiting = false;
        }

        /// <summary>
        /// Checks the file on storage, not the in-memory list, so it stays true until a drain
        /// removes the file.
        /// </summary>
        public bool hasTrialAchievements()
        {
            return FileIO.fileExists(m_sTrialAchievementFile);
        }

        /// <summary>
        /// The offline methods mirror the trial ones, with the same dedupe, file layout and drain,
        /// but use their own file.
        /// </summary>
        private void addOfflineAchievement(string sAchvKey)
        {
            if (!m_sSavedOfflineAchievements.Contains(sAchvKey))
            {
                m_sSavedOfflineAchievements.Add(sAchvKey);
                SaveOfflineAchievements();
            }
        }
        private void SaveOfflineAchievements()
        {
            uint iFileSize = 4; //1 - 4 byte int for number of keys
            for (int i = 0; i < m_sSavedOfflineAchievements.Count; i++)
            {
                ++iFileSize;        //1 - null char
                iFileSize += (uint)(m_sSavedOfflineAchievements[i].Length);
            }

            FileIO pFile = FileIO.createInstance(iFileSize, m_sOfflineAchievementFile);
            if (pFile != null)
            {
                pFile.writeInt((uint)m_sSavedOfflineAchievements.Count);
                for (int i = 0; i < m_sSavedOfflineAchievements.Count; i++)
                {
                    pFile.writeString(m_sSavedOfflineAchievements[i]);
                }
                FileIO.close(pFile);
            }
        }
        private void LoadOfflineAchievements()
        {
            m_sSavedOfflineAchievements.Clear();
            FileIO pFile = FileIO.createInstance(m_sOfflineAchievementFile);
            if (pFile != null)
            {
                uint iNumSavedKeys = pFile.readInt();
                for (int i = 0; i < iNumSavedKeys; i++)
                {
                    m_sSavedOfflineAchievements.Add(pFile.readString(false));
                }
                FileIO.close(pFile);
            }

        }
        /// <summary>
        /// Keys reach the offline file only from the enum overload when no gamer was signed in.
        /// </summary>
        public void AwardOfflineAchievements()
        {
            if (Gamer.SignedInGamers.Count == 0)
            {
                m_bOfflineAchievementsWaiting = true;
                return;
            }

            m_sSavedOfflineAchievements.Clear();
            FileIO pFile = FileIO.createInstance(m_sOfflineAchievementFile);
            if (pFile != null)
            {
                uint iNumSavedKeys = pFile.readInt();
                for (int i = 0; i < iNumSavedKeys; i++)
                {
                    m_sSavedOfflineAchievements.Add(pFile.readString(false));
                }
                FileIO.close(pFile);

                for (int i = 0; i < m_sSavedOfflineAchievements.Count; i++)
                {
                    awardAchievement(m_sSavedOfflineAchievements[i]);
                }
                FileIO.remove(m_sOfflineAchievementFile);
            }
            m_bOfflineAchievementsWaiting = false;
        }

        public bool hasOfflineAchievements()
        {
            return FileIO.fileExists(m_sOfflineAchievementFile);
        }
    }
}
