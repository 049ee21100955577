/*
 * Loads a list of audio entries from a packed config file, then plays, stops, pauses and fades
 * them by index, where an index is an entry's position in the flat list read at creation.
 * createInstance must run first: it restores saved options, checks whether the platform media
 * player holds user music, reads the config and loads global effects. Background music is one
 * entry tracked by m_iCurrentMusicId, and its volume is the music volume times a fade percentage
 * that Update moves step by step. The current eSoundOption gates playback: effects are muted under
 * AUDIO_NONE, and game music plays only under AUDIO_MUSIC_GAME.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Implode
{
    public class itlAudioManager
    {
        /// <summary>
        /// Cookie written first to the options file; loadSoundOptions ignores a file whose leading
        /// short differs and leaves the defaults in place.
        /// </summary>
        private const ushort saveAudioVersion = 1;

        /// <summary>
        /// Replaced by initSoundDefaults or the saved file during createInstance; the music
        /// instance volume is this times m_fFadePercent.
        /// </summary>
        private float m_fMusicVolume = 100.0f;
        private float m_fSoundEffectVolume = 100.0f;
        private const float SOUND_POSITION_SCALE_FACTOR = 0.125f;
        private const float SOUND_POSITION_BUFFER_FROM_CENTER = 4.0f;
        private const float SOUND_POSITION_MUTE_DISTANCE = 80.0f;
        private const float SOUND_POSITION_PERCENTAGE_DISTANCE = 20.0f;
        private const float SOUND_POSITION_DIFF_DISTANCE = 60.0f;

        /// <summary>
        /// Index into m_lAudioObjects of the current music entry, -1 for none; several checks below
        /// require it to be greater than zero before they touch the entry.
        /// </summary>
        private int m_iCurrentMusicId = -1;
        private bool m_bSoundActive = false;
        private bool m_bMusicActive = false;
        private bool m_bEnableVibration = false;
        private eSoundOption m_iSoundType = eSoundOption.AUDIO_MUSIC_GAME;
        private bool m_bFadeBackgroundMusic = false;
        /// <summary>
        /// Multiplier applied to m_fMusicVolume; updateFadeMusic steps it by m_fFadeChange toward
        /// m_fFadeFinalPercent.
        /// </summary>
        private float m_fFadePercent = 0.0f;
        private float m_fFadeChange = 0.0f;
        private float m_fFadeFinalPercent = 0.0f;
        /// <summary>
        /// Set through setFadeManual; while true, initFadeInMusic returns at once, so an automatic
        /// fade-in cannot override a fade the caller runs itself.
        /// </summary>
        private bool m_bManuallyFadedMusic = false;
        /// <summary>
        /// When true, LoadSounds queues ids in m_pLevelSoundsToLoad instead of loading them;
        /// setSoundOption with AUDIO_MUSIC_GAME clears it.
        /// </summary>
        private bool m_bSoundsNeedLoaded = false;

        /// <summary>
        /// Cast to a byte in the options file, so reordering the members changes what saved files
        /// mean.
        /// </summary>
        public enum eSoundOption
        {
            AUDIO_MUSIC_IPOD,
            AUDIO_MUSIC_GAME,
            AUDIO_NONE
        };
        
        /// <summary>
        /// Every configured entry in file order; a position here is the id passed to PlaySound,
        /// PlayMusic and the other calls.
        /// </summary>
        List<AudioObject> m_lAudioObjects = null;
        List<short> m_pLevelSoundsToLoad = null;
        Song m_pLastPlayingSong = null;

        private itlAudioManager()
        {
        }

        /// <summary>
        /// Passes iFileHash and pszArchiveFilename to the input stream factory, parses the config
        /// from that stream, and returns the manager with options and global sounds loaded.
        /// </summary>
        public static itlAudioManager createInstance(uint iFileHash, string pszArchiveFilename)
        {
            itlAudioManager pAudioManager = new itlAudioManager();
            if (pAudioManager == null)
                return null;

            // Saved options are loaded before the media check so the check can override them: user
            // music playing forces AUDIO_MUSIC_IPOD, and a saved AUDIO_MUSIC_IPOD with no user
            // music falls back to AUDIO_MUSIC_GAME.
            pAudioManager.loadSoundOptions();
            if (IsIpodMusicPlaying())
                pAudioManager.m_iSoundType = eSoundOption.AUDIO_MUSIC_IPOD;
            else if(!IsIpodMusicPlaying() && pAudioManager.m_iSoundType == eSoundOption.AUDIO_MUSIC_IPOD)
                pAudioManager.m_iSoundType = eSoundOption.AUDIO_MUSIC_GAME;

            pAudioManager.init();

            //Load the sound file config
            ELVEVIO.elvevioInputStream pInput = ELVEVIO.elvevioInputStream.createInstance(iFileHash, pszArchiveFilename);
            if (pInput != null)
            {
                int iFileSize = pInput.size();
                byte[] pData = pInput.transferBuffer();
                FileIO pFile = FileIO.createInstance((uint)iFileSize, pData);
                if (pFile != null)
                {
                    // Config layout: a byte giving the number of groups, then for each group a
                    // byte giving its item count, then for each item a type byte, a filename
                    // string, a loop bool and a level-specific bool. All groups go into one list,
                    // so with groups of 3 and 2 items the second group's items get ids 3 and 4.
                    pAudioManager.m_lAudioObjects = new System.Collections.Generic.List<AudioObject>(30);
                    AudioObject pNewObj = null;

                    //Read number of types of audio
                    int iAudioTypes = pFile.readByte();
                    //For each of the audio types process the number of items
                    for (int i = 0; i < iAudioTypes; i++)
                    {
                        //Read the number of items in this type of audio
                        int iTypeItems = pFile.readByte();
                        //For each of the items read them into an audio object
                        for (int j = 0; j < iTypeItems; j++)
                        {
                            pNewObj = AudioObject.createInstance();
                            // loadSoundEffect and loadGlobalSounds act only on WAV entries; music
                            // goes through loadMusic without a type check.
                            pNewObj.m_iType = (AudioObject.AudioType)pFile.readByte();
                            pNewObj.setFilename(pFile.readString(false));
                            pNewObj.m_bLoop = pFile.readBool();
                            pNewObj.m_bLevelSpecific = pFile.readBool();

                            //Push item onto list
                            pAudioManager.m_lAudioObjects.Add(pNewObj);
                        }
                    }

                    FileIO.close(pFile);
                }

                //Load any global sounds
                pAudioManager.loadGlobalSounds();
            }

            //Create level specific audio object list
            pAudioManager.m_pLevelSoundsToLoad = new List<short>();

            return pAudioManager;
        }

        private void init()
        {
            // Called again when switching to game or iPod mode, after AUDIO_NONE has cleared the
            // flag.
            m_bSoundActive = true;
        }

        //Music needs to be played using a livetime length instance
        private void loadMusic(string pFilename)
        {
            // Skips when music is already flagged active, so callers must clear m_bMusicActive
            // first. The entry filled is m_lAudioObjects[m_iCurrentMusicId], not one found by
            // pFilename, so the id must be set before this call.
            if (!m_bMusicActive && pFilename != null && pFilename.Length > 0)
            {
                AudioObject newSoundObject = m_lAudioObjects[m_iCurrentMusicId];

                try
                {
                    // Content asset names carry no extension, so the last four characters are
                    // dropped, e.g. "theme.wav" becomes "theme".
                    newSoundObject.m_pSoundEffect = MainApp.getInstance.Content.Load<SoundEffect>(pFilename.Substring(0, pFilename.Length - 4));
                    if (newSoundObject.m_pSoundEffect != null)
                    {
                        //Create instance of it so we can play it
                        newSoundObject.m_pSoundEffectInstance = newSoundObject.m_pSoundEffect.CreateInstance();
                        newSoundObject.m_pSoundEffectInstance.IsLooped = newSoundObject.m_bLoop;
                        // Starts at the current fade percentage; PlayMusic(int) resets that
                        // percentage to 1 only after this returns.
                        newSoundObject.m_pSoundEffectInstance.Volume = m_fMusicVolume * m_fFadePercent;
                        newSoundObject.m_bActive = true;

                        newSoundObject.m_pSoundEffectInstance.Play();
                        // Set only on success; a load that throws is caught here and leaves both
                        // the entry's and the manager's flags false.
                        m_bMusicActive = true;
                    }
                }
                catch (Exception e)
                {
                }
            }
        }

        /// <summary>
        /// Loads every WAV entry not marked level-specific; level-specific entries wait for
        /// LoadSounds.
        /// </summary>
        private void loadGlobalSounds()
        {
            int iTotalSounds = m_lAudioObjects.Count;
            AudioObject pObject = null;
            for (int i = 0; i < iTotalSounds; i++)
            {
                pObject = m_lAudioObjects[i];
                if (!pObject.m_bLevelSpecific && pObject.m_iType == AudioObject.AudioType.WAV)
                    loadSoundEffect(i);
            }
        }

        /// <summary>
        /// Loads the given ids for a level, or queues them when m_bSoundsNeedLoaded is set; the
        /// queue is cleared first, so each call replaces the previous level's queue.
        /// </summary>
        public void LoadSounds(List<short> lSoundsToLoad)
        {
            m_pLevelSoundsToLoad.Clear();
            for (short i = (short)lSoundsToLoad.Count, j = 0; j < i; j++)
            {
                if (m_bSoundsNeedLoaded)
                    m_pLevelSoundsToLoad.Add(lSoundsToLoad[j]);
                else
                    loadSoundEffect(lSoundsToLoad[j]);
            }
        }

        /// <summary>
        /// Entries already active are skipped, so repeated calls for one id load it once; non-WAV
        /// ids are ignored.
        /// </summary>
        public void loadSoundEffect(int pSound)
        {
            AudioObject pSoundObject = m_lAudioObjects[pSound];
            if (pSoundObject.m_iType == AudioObject.AudioType.WAV)
            {
                if (!pSoundObject.m_bActive)
                {
                    try
                    {
                        pSoundObject.m_pSoundEffect = MainApp.getInstance.Content.Load<SoundEffect>(pSoundObject.getFilename().Substring(0, pSoundObject.getFilename().Length - 4));

                        pSoundObject.m_pSoundEffect.Name = pSoundObject.getFilename();

                        if (pSoundObject.m_pSoundEffect != null)
                        {
                            //Create instance of it so we can play it
                            pSoundObject.m_pSoundEffectInstance = pSoundObject.m_pSoundEffect.CreateInstance();
                            pSoundObject.m_pSoundEffectInstance.IsLooped = pSoundObject.m_bLoop;
                            // Effect instances get the plain effects volume, with no fade factor.
                            pSoundObject.m_pSoundEffectInstance.Volume = m_fSoundEffectVolume;
                            pSoundObject.m_bActive = true;
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Out-of-range ids and AUDIO_NONE mode return without playing; an entry that never loaded
        /// is also skipped.
        /// </summary>
        public void PlaySound(int iSound)
        {
            if (iSound < 0 || iSound >= m_lAudioObjects.Count)
                return;
            if (m_iSoundType == eSoundOption.AUDIO_NONE)
                return;

            AudioObject pSoundObject = m_lAudioObjects[iSound];
            if (pSoundObject.m_bActive && pSoundObject.m_pSoundEffectInstance != null)
            {
                pSoundObject.m_pSoundEffectInstance.Play();
                pSoundObject.m_pSoundEffectInstance.Volume = m_fSoundEffectVolume;
            }
        }

        /// <summary>
        /// Stopping a sound that never loaded does nothing.
        /// </summary>
        public void StopSound(int iSound)
        {
            if (iSound < 0 || iSound >= m_lAudioObjects.Count)
                return;

            AudioObject pSoundObject = m_lAudioObjects[iSound];
            if (pSoundObject.m_pSoundEffectInstance != null)
                pSoundObject.m_pSoundEffectInstance.Stop();
        }

        public void StopAllSounds()
        {
            StopAllSounds(false);
        }

        /// <summary>
        /// With bLoopingOnly, one-shot effects are left to finish and only looping entries stop;
        /// the current music entry is skipped so music keeps playing.
        /// </summary>
        public void StopAllSounds(bool bLoopingOnly)
        {
            //Stop all sound
            AudioObject pSoundObject = null;
            int iNumObjects = m_lAudioObjects.Count;
            for (int i = 0; i < iNumObjects; i++)
            {
                //Skip music which should not be killed off
                if (m_iCurrentMusicId > 0 && m_iCurrentMusicId == i)
                    continue;

                pSoundObject = m_lAudioObjects[i];
                if (pSoundObject.m_bActive)
                {
                    //Skip any objects that are not looping if looping only flag is set
                    if (bLoopingOnly && !pSoundObject.m_bLoop)
                        continue;

                    if (pSoundObject.m_pSoundEffectInstance != null)
                        pSoundObject.m_pSoundEffectInstance.Stop();
                }
            }
        }

        /// <summary>
        /// Resumes the current music only in game mode, and only if it is loaded and not already
        /// playing. The fade reset to full and the clearing of the manual-fade flag also happen
        /// only when the mode check passes.
        /// </summary>
        public void PlayMusic()
        {
            if (m_iSoundType != eSoundOption.AUDIO_MUSIC_GAME)
                return;

            if (m_iCurrentMusicId > 0 && m_iCurrentMusicId < m_lAudioObjects.Count)
            {
                AudioObject pSoundObject = m_lAudioObjects[m_iCurrentMusicId];
                // Requires m_bMusicActive, so music halted by StopMusic, which leaves that flag
                // set, can resume here.
                if (m_bMusicActive && pSoundObject.m_pSoundEffectInstance != null && pSoundObject.m_pSoundEffectInstance.State != SoundState.Playing)
                    pSoundObject.m_pSoundEffectInstance.Play();
            }

            m_fFadePercent = 1.0f;
            m_bManuallyFadedMusic = false;
        }

        /// <summary>
        /// Outside game mode the id is only recorded with music marked inactive, so a later
        /// initFadeInMusic, for example from setSoundOption(AUDIO_MUSIC_GAME), loads and starts it.
        /// </summary>
        public void PlayMusic(int iSound)
        {
            if (iSound < 0 || iSound >= m_lAudioObjects.Count)
                return;

            if (m_iSoundType != eSoundOption.AUDIO_MUSIC_GAME)
            {
                m_bMusicActive = false;
                m_iCurrentMusicId = iSound;
                return;
            }

            //Is this the same as we have active if not unload current and load the next one
            if (m_iCurrentMusicId != iSound)
            {
                //Stop current music
                m_bMusicActive = false;

                //Unload current music
                UnloadMusic(m_iCurrentMusicId);

                //Load the new music
                AudioObject pSoundObject = m_lAudioObjects[iSound];
                // The id is set before loadMusic because loadMusic reads its entry through
                // m_iCurrentMusicId; m_bMusicActive was cleared above so loadMusic does not skip.
                m_iCurrentMusicId = iSound;
                loadMusic(pSoundObject.getFilename());
                if (m_iCurrentMusicId > 0 && m_iCurrentMusicId < m_lAudioObjects.Count)
                {
                    AudioObject pObject = m_lAudioObjects[m_iCurrentMusicId];
                    if (pObject.m_pSoundEffectInstance != null)
                        pObject.m_pSoundEffectInstance.Play();
                }

                //Reset fade percentage since this is a new song
                m_fFadePercent = 1.0f;
                m_bManuallyFadedMusic = false;
            }
            else
            {
                //It's the same, only play the music.
                m_bMusicActive = true;
                // For the same id the flag is set before this call because this overload resumes
                // only active music.
                PlayMusic();
            }
        }

        /// <summary>
        /// Stops the instance but keeps it loaded and m_bMusicActive set, so PlayMusic() can
        /// restart it.
        /// </summary>
        public void StopMusic()
        {
            if (!m_bMusicActive)
                return;

            if (m_iCurrentMusicId > 0 && m_iCurrentMusicId < m_lAudioObjects.Count)
            {
                AudioObject pSoundObject = m_lAudioObjects[m_iCurrentMusicId];
                if (pSoundObject.m_pSoundEffectInstance != null)
                    pSoundObject.m_pSoundEffectInstance.Stop();
            }
        }

        /// <summary>
        /// Starts a fade that updateFadeMusic advances once per Update call; a negative fFadeChange
        /// fades down to fFinalFadePercent, a positive one fades up.
        /// </summary>
        public void FadeMusic(float fFadeChange, float fFinalFadePercent)
        {
            m_bFadeBackgroundMusic = true;
            m_fFadeChange = fFadeChange;
            m_fFadeFinalPercent = fFinalFadePercent;
        }

        /// <summary>
        /// Acts only on active music and keeps m_iCurrentMusicId unchanged.
        /// </summary>
        public void UnloadMusic()
        {
            if (!m_bMusicActive)
                return;

            //Unload music and mark music as in-active
            UnloadMusic(m_iCurrentMusicId);
            m_bMusicActive = false;
        }

        /// <summary>
        /// Pauses every loaded instance, music included, whatever state it is in.
        /// </summary>
        public void PauseSounds()
        {
            int iNumSounds = m_lAudioObjects.Count;
            for (int i = 0; i < iNumSounds; i++)
            {
                AudioObject newSoundObject = m_lAudioObjects[i];
                
                if (newSoundObject.m_bActive && newSoundObject.m_pSoundEffectInstance != null)
                    newSoundObject.m_pSoundEffectInstance.Pause();
            }
        }

        public void UnPauseSounds()
        {
            int iNumSounds = m_lAudioObjects.Count;
            for (int i = 0; i < iNumSounds; i++)
            {
                AudioObject newSoundObject = m_lAudioObjects[i];

                // Only instances in the Paused state resume, so a sound that had stopped before
                // PauseSounds does not restart.
                if (newSoundObject.m_bActive && newSoundObject.m_pSoundEffectInstance != null && newSoundObject.m_pSoundEffectInstance.State == SoundState.Paused)
                    newSoundObject.m_pSoundEffectInstance.Resume();
            }
        }

        /// <summary>
        /// Reports false outside game mode, even for effects.
        /// </summary>
        public bool IsSoundPlaying(int iSound)
        {
            if (m_iSoundType != eSoundOption.AUDIO_MUSIC_GAME)
                return false;

            AudioObject newSoundObject = m_lAudioObjects[iSound];
            return newSoundObject.m_bActive && newSoundObject.m_pSoundEffectInstance != null && newSoundObject.m_pSoundEffectInstance.State == SoundState.Playing ? true : false;
        }

        /// <summary>
        /// Each call advances the music fade by one step unless sound is off.
        /// </summary>
        public void Update(itlCamera pCamera)
        {
            if (m_iSoundType == eSoundOption.AUDIO_NONE)
                return;

            //Update background music
            updateFadeMusic();
        }

        /// <summary>
        /// Sets up a fade toward full volume in steps of 0.1; the music is started or resumed
        /// first, then its volume is set at once from the current fade percentage.
        /// </summary>
        public void initFadeInMusic()
        {
            //Only allow the music fade in if not manually fading it
            if (m_bManuallyFadedMusic)
                return;

            //Check to see if music is playing if not start the game music
            if (!m_bMusicActive)
                PlayMusic(m_iCurrentMusicId);
            else
                PlayMusic();

            m_bFadeBackgroundMusic = true;
            m_fFadeChange = 0.1f;
            m_fFadeFinalPercent = 1.0f;

            if (m_iCurrentMusicId > 0 && m_iCurrentMusicId < m_lAudioObjects.Count)
            {
                AudioObject pSoundObject = m_lAudioObjects[m_iCurrentMusicId];
                if (pSoundObject.m_pSoundEffectInstance != null)
                    pSoundObject.m_pSoundEffectInstance.Volume = m_fMusicVolume * m_fFadePercent;
            }
        }

        /// <summary>
        /// Fades from the current level down to 20 percent in steps of 0.1. From 1.0 this takes
        /// about eight or nine updates, after which a music volume of 0.3 plays at 0.3 × 0.2 =
        /// 0.06.
        /// </summary>
        public void initFadeOutMusic()
        {
            m_bFadeBackgroundMusic = true;
            m_fFadeChange = -0.1f;
            m_fFadeFinalPercent = 0.2f;
        }

        /// <summary>
        /// The target is checked before each step, so the percentage may pass the target by up to
        /// one step for one update before it is clamped: fading out from 0.25 by -0.1 gives 0.15,
        /// then the next update sets 0.2 and ends the fade.
        /// </summary>
        public void updateFadeMusic()
        {
            if (m_iSoundType != eSoundOption.AUDIO_MUSIC_GAME)
                return;

            // No fade progresses while music is inactive; the pending fade resumes once music
            // becomes active.
            if (m_bFadeBackgroundMusic && m_bMusicActive)
            {
                //Is the fading out?
                if (m_fFadeChange < 0 && m_fFadePercent <= m_fFadeFinalPercent)
                {
                    m_bFadeBackgroundMusic = false;
                    m_fFadePercent = m_fFadeFinalPercent;
                }
                else if (m_fFadeChange > 0 && m_fFadePercent >= m_fFadeFinalPercent)
                {
                    m_bFadeBackgroundMusic = false;
                    m_fFadePercent = m_fFadeFinalPercent;
                }
                else
                {
                    m_fFadePercent += m_fFadeChange;
                }

                if (m_iCurrentMusicId > 0 && m_iCurrentMusicId < m_lAudioObjects.Count)
                {
                    AudioObject pSoundObject = m_lAudioObjects[m_iCurrentMusicId];
                    if (pSoundObject.m_pSoundEffectInstance != null)
                        pSoundObject.m_pSoundEffectInstance.Volume = m_fMusicVolume * m_fFadePercent;
                }
            }
        }

        /// <summary>
        /// Writes in the order loadSoundOptions reads: version, music volume, effects volume, mode
        /// byte, vibration flag; changing one side alone breaks loading.
        /// </summary>
        public void saveSoundOptions()
        {
            // Length in bytes of the write buffer FileIO makes for the options below.
            uint iLength = 18;

            //Create temporary file object
            FileIO pFile = FileIO.createInstance(iLength, "itl_audio.dat");

            //Write out our cookie which contains version information
            pFile.writeShort(saveAudioVersion);

            //Write out of the setting
            pFile.writeFloat(m_fMusicVolume);
            pFile.writeFloat(m_fSoundEffectVolume);
            pFile.writeByte((byte)m_iSoundType);
            pFile.writeBool(m_bEnableVibration);

            FileIO.close(pFile);
        }

        /// <summary>
        /// Defaults are applied first, so a missing, empty or version-mismatched file leaves them
        /// in effect; a matching file overwrites the four stored settings.
        /// </summary>
        public void loadSoundOptions()
        {
            //Set some defaults
            initSoundDefaults();

            //Try to load the hash file
            FileIO pFile = FileIO.createInstance("itl_audio.dat");
            if (pFile != null && pFile.getLength() != 0)
            {
                //Read cookie to see if we saved a correct file
                if (pFile.readShort() == saveAudioVersion)
                {
                    //Read float values
                    m_fMusicVolume = pFile.readFloat();
                    m_fSoundEffectVolume = pFile.readFloat();
                    m_iSoundType = (eSoundOption)pFile.readByte();
                    m_bEnableVibration = pFile.readBool();
                }

                FileIO.close(pFile);
            }
        }

        /// <summary>
        /// Also resets all fade state to full volume with no fade pending.
        /// </summary>
        public void initSoundDefaults()
        {
            m_fMusicVolume = 0.3f;
            m_fSoundEffectVolume = 0.7f;
            m_bEnableVibration = true;

            m_bFadeBackgroundMusic = false;
            m_fFadePercent = 1.0f;
            m_fFadeFinalPercent = 1.0f;
            m_fFadeChange = 0.0f;
            m_bManuallyFadedMusic = false;

            m_iSoundType = eSoundOption.AUDIO_MUSIC_GAME;

            m_bSoundsNeedLoaded = false;
        }

        /// <summary>
        /// Switches mode and applies its side effects: AUDIO_NONE stops music and every playing
        /// effect; AUDIO_MUSIC_GAME stops user music, reactivates sound, loads deferred sounds and
        /// fades music in; AUDIO_MUSIC_IPOD stops game music.
        /// </summary>
        public void setSoundOption(eSoundOption iOption)
        {
            eSoundOption iLastOption = m_iSoundType;
            m_iSoundType = iOption;
            switch (m_iSoundType)
            {
                case eSoundOption.AUDIO_NONE:
                    {
                        m_bSoundActive = false;

                        StopMusic();

                        bool bIsPlaying = false;
                        AudioObject pObject = null;
                        int iSoundObjects = m_lAudioObjects.Count;
                        for (int i = 0; i < iSoundObjects; i++)
                        {
                            pObject = m_lAudioObjects[i];
                            if (pObject.m_bActive)
                            {
                                // Only instances currently in the Playing state are stopped;
                                // paused ones are left as they are.
                                bIsPlaying = pObject.m_pSoundEffectInstance != null && pObject.m_pSoundEffectInstance.State == SoundState.Playing;
                                if (bIsPlaying)
                                    StopSound(i);
                            }
                        }
                    }
                    break;
                case eSoundOption.AUDIO_MUSIC_GAME:
                    {
                        // Stops the user's song so game music does not play over it.
                        if (IsIpodMusicPlaying())
                            MediaPlayer.Stop();

                        init();
                        
                        //Load in any sounds that were excluded when the iPod is playing and new game sound are requested
                        if (m_bSoundsNeedLoaded)
                        {
                            loadGlobalSounds();
                            LoadSounds(m_pLevelSoundsToLoad);

                            m_pLevelSoundsToLoad.Clear();
                            m_bSoundsNeedLoaded = false;
                        }

                        // Subject to m_bManuallyFadedMusic, which makes initFadeInMusic return
                        // without starting music.
                        initFadeInMusic();
                    }
                    break;
                case eSoundOption.AUDIO_MUSIC_IPOD:
                    {
                        StopMusic();
                        init();
                    }
                    break;
                default:
                    break;
            }
        }

        public eSoundOption getSoundOption()
        {
            return m_iSoundType;
        }

        /// <summary>
        /// An out-of-range id unloads the current music and resets the id to -1; outside game mode
        /// a new id is only recorded; the same id changes nothing but the active flag.
        /// </summary>
        public void LoadMusic(int iSound)
        {
            m_bMusicActive = false;

            if (iSound < 0 || iSound >= m_lAudioObjects.Count)
            {
                UnloadMusic(m_iCurrentMusicId);
                m_iCurrentMusicId = -1;
                return;
            }

            //Is this the same as we have active if not unload current and load the next one
            if (m_iCurrentMusicId != iSound)
            {
                int iLastSoundId = m_iCurrentMusicId;
                m_iCurrentMusicId = iSound;

                if (m_iSoundType != eSoundOption.AUDIO_MUSIC_GAME)
                    return;

                //Unload current music
                UnloadMusic(iLastSoundId);

                //Load the new music
                AudioObject pSoundObject = m_lAudioObjects[iSound];
                // loadMusic also starts playback when the load succeeds.
                loadMusic(pSoundObject.getFilename());

                m_bManuallyFadedMusic = false;
            }
        }

        /// <summary>
        /// Stops and disposes both the instance and the effect, then nulls them, so later volume or
        /// play calls find a null instance and skip it.
        /// </summary>
        private void UnloadMusic(int iSoundId)
        {
            if (iSoundId > 0 && iSoundId < m_lAudioObjects.Count)
            {
                //Release current song
                AudioObject pLastSoundObject = m_lAudioObjects[iSoundId];
                if (pLastSoundObject.m_pSoundEffectInstance != null)
                {
                    pLastSoundObject.m_pSoundEffectInstance.Stop();
                    pLastSoundObject.m_pSoundEffectInstance.Dispose();
                }
                pLastSoundObject.m_pSoundEffectInstance = null;
                if (pLastSoundObject.m_pSoundEffect != null)
                    pLastSoundObject.m_pSoundEffect.Dispose();
                pLastSoundObject.m_pSoundEffect = null;
            }
        }

        public float GetMusicVolumeLevel()
        {
            return m_fMusicVolume;
        }

        /// <summary>
        /// Applied through the fade factor, e.g. volume 0.3 with fade 0.5 sets the instance to
        /// 0.15.
        /// </summary>
        public void SetMusicVolumeLevel(float fVolume)
        {
            m_fMusicVolume = fVolume;

            //If music is playing update its volume
            if (m_iCurrentMusicId > 0 && m_iCurrentMusicId < m_lAudioObjects.Count)
            {
                AudioObject pSoundObject = m_lAudioObjects[m_iCurrentMusicId];
                if (pSoundObject.m_pSoundEffectInstance != null)
                    pSoundObject.m_pSoundEffectInstance.Volume = m_fMusicVolume * m_fFadePercent;
            }
        }

        public float GetEffectsVolumeLevel()
        {
            return m_fSoundEffectVolume;
        }

        /// <summary>
        /// Updates every loaded instance except the current music entry, which follows the music
        /// volume instead.
        /// </summary>
        public void SetEffectsVolumeLevel(float fVolume)
        {
            m_fSoundEffectVolume = fVolume;

            //Update all clone sound if playing
            int iTotalSound = m_lAudioObjects.Count;
            AudioObject pSoundObject = null;
            for (int i = 0; i < iTotalSound; i++)
            {
                if (i == m_iCurrentMusicId)
                    continue;

                pSoundObject = m_lAudioObjects[i];
                if (pSoundObject != null && pSoundObject.m_pSoundEffectInstance != null)
                    pSoundObject.m_pSoundEffectInstance.Volume = m_fSoundEffectVolume;
            }
        }

        /// <summary>
        /// MediaPlayer.GameHasControl is false while the user's own music is playing, so true here
        /// means user music holds playback.
        /// </summary>
        public static bool IsIpodMusicPlaying()
        {
            return !MediaPlayer.GameHasControl;
        }

        //Used to get number of sounds in system
        public int getNumSounds()
        {
            return m_lAudioObjects.Count;
        }

        //Method set only to set if the manually have managed music themselves using fade
        public void setFadeManual(bool bManualFade)
        {
            // True blocks initFadeInMusic; PlayMusic in game mode and LoadMusic with a new id
            // clear it again.
            m_bManuallyFadedMusic = bManualFade;
        }
    }
}
