using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentBuilder
{
    /// <summary>
    /// gameaudio.dat, read by itlAudioManager: u8 group count; per group u8 item count; per item
    /// u8 type (1 = WAV), str8 file name, u8 loop, u8 level-specific. The sound id is the position
    /// in that flattened list, so the items follow AudioConstants' values. Each WAV is loaded with
    /// Content.Load&lt;SoundEffect&gt;(name without its last 4 characters), so every item also
    /// gets a silent SoundEffect XNB at Content/&lt;name&gt;.xnb.
    /// </summary>
    public static class Audio
    {
        private const byte AUDIO_TYPE_WAV = 1;
        private const string SOUND_FOLDER = "sounds/";
        private const int SAMPLE_RATE = 22050;
        private const int SILENT_SAMPLES = 2205;    // 100 ms

        public class Sound
        {
            public int m_iId;
            public string m_szFilename;
            public bool m_bLoop;
        }

        /// <summary>
        /// One sound per AudioConstants value: AUDIO_EFFECTS_FANFARE_FAIL gives
        /// "sounds/fanfare_fail.wav"; music (AUDIO_MUSIC_*) loops.
        /// </summary>
        public static List<Sound> getSounds()
        {
            SortedDictionary<string, int> constants = DataFiles.getConstants(typeof(Implode.AudioConstants));
            Sound[] sounds = new Sound[constants.Count];
            foreach (KeyValuePair<string, int> constant in constants)
            {
                if (constant.Value < 0 || constant.Value >= sounds.Length || sounds[constant.Value] != null)
                {
                    throw new InvalidDataException("AudioConstants ids must run from 0 without gaps: " + constant.Key);
                }
                string name = constant.Key;
                bool bMusic = name.StartsWith("AUDIO_MUSIC_");
                name = name.Substring(bMusic ? "AUDIO_MUSIC_".Length : "AUDIO_EFFECTS_".Length).ToLowerInvariant();
                Sound sound = new Sound();
                sound.m_iId = constant.Value;
                sound.m_szFilename = SOUND_FOLDER + name + ".wav";
                sound.m_bLoop = bMusic;
                sounds[constant.Value] = sound;
            }
            return new List<Sound>(sounds);
        }

        public static byte[] buildList(List<Sound> sounds)
        {
            ContentFile pFile = ContentFile.createInstance();
            pFile.writeByte(1);
            pFile.writeByte((byte)sounds.Count);
            foreach (Sound sound in sounds)
            {
                pFile.writeByte(AUDIO_TYPE_WAV);
                pFile.writeString(sound.m_szFilename, false);
                pFile.writeBool(sound.m_bLoop);
                pFile.writeBool(false);
            }
            return pFile.getBytes();
        }

        /// <summary>
        /// The XNB ContentManager reads for a SoundEffect: "XNB", platform 'd' (DesktopGL), format
        /// version 5, no flags, the file size, one type reader (SoundEffectReader, version 0), no
        /// shared resources, then the object: the WAVEFORMATEX header, the PCM data, loop start,
        /// loop length and duration in ms. XNB is little-endian, unlike FileIO, so BinaryWriter
        /// writes it.
        /// </summary>
        public static byte[] buildSilentXnb()
        {
            MemoryStream pBody = new MemoryStream();
            BinaryWriter body = new BinaryWriter(pBody, Encoding.UTF8);
            body.Write7BitEncodedInt(1);
            body.Write("Microsoft.Xna.Framework.Content.SoundEffectReader");
            body.Write(0);
            body.Write7BitEncodedInt(0);
            body.Write7BitEncodedInt(1);

            // WAVEFORMATEX: PCM, mono, 16 bits.
            body.Write(18);
            body.Write((short)1);
            body.Write((short)1);
            body.Write(SAMPLE_RATE);
            body.Write(SAMPLE_RATE * 2);
            body.Write((short)2);
            body.Write((short)16);
            body.Write((short)0);

            body.Write(SILENT_SAMPLES * 2);
            body.Write(new byte[SILENT_SAMPLES * 2]);
            body.Write(0);
            body.Write(SILENT_SAMPLES);
            body.Write(SILENT_SAMPLES * 1000 / SAMPLE_RATE);
            body.Flush();

            MemoryStream pOut = new MemoryStream();
            BinaryWriter xnb = new BinaryWriter(pOut);
            xnb.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', 5, 0 });
            xnb.Write((int)(10 + pBody.Length));
            xnb.Write(pBody.ToArray());
            xnb.Flush();
            return pOut.ToArray();
        }
    }
}
