/*
 * Holds one sound's record for the audio code: its format kind, filename, loaded SoundEffect and
 * playing instance, a reference count, an ID, and active, looping and level-specific flags.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Implode
{
    public class AudioObject
    {
        public enum AudioType
        {
            UNKNOWN = 0,
            WAV,
            MP3,
            MIDI,
            OGG
        };

        private String m_pFilename = null;
        public AudioType m_iType;
        public SoundEffect m_pSoundEffect;
        public SoundEffectInstance m_pSoundEffectInstance;
        public int m_iSoundRefCount;
        public UInt32 m_iSoundID;
        public bool m_bActive;
        public bool m_bLoop;
        public bool m_bLevelSpecific;

        private AudioObject() { }
        public static AudioObject createInstance()
        {
            AudioObject pObj = new AudioObject();
            if (pObj == null)
            {
                return null;
            }
            return pObj;
        }

        /// <summary>
        /// Copies only the type and filename, so the copy starts with no loaded sound or instance,
        /// a zero count and ID, and all flags false.
        /// </summary>
        public AudioObject(AudioObject copy)
        {
            this.m_iType = copy.m_iType;
            setFilename(copy.m_pFilename);
        }

        public String getFilename()
        {
            return m_pFilename;
        }

        public void setFilename(String value)
        {
            m_pFilename = value;
        }
    };
}
