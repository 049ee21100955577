/*
 * Gives each sound effect and the gameplay music track a short identifier. The values run from 0
 * to 29 with no gaps, with the effects first and the single music entry last.
 */
namespace Implode
{
    /// <summary>
    /// The class holds only constants. Because the values are contiguous, the highest value plus
    /// one, 30, is the total number of identifiers.
    /// </summary>
    class AudioConstants
    {
        public const short AUDIO_EFFECTS_FANFARE_FAIL = 0;
        public const short AUDIO_EFFECTS_BOMB_MISS = 1;
        public const short AUDIO_EFFECTS_CONFIRM_CLICK1 = 2;
        public const short AUDIO_EFFECTS_CONFIRM_CLICK2 = 3;
        public const short AUDIO_EFFECTS_DETONATE_BLAST = 4;
        public const short AUDIO_EFFECTS_DETONATE_NONE = 5;
        public const short AUDIO_EFFECTS_DETONATE_NORMAL = 6;
        public const short AUDIO_EFFECTS_RETRY = 7;
        public const short AUDIO_EFFECTS_MENU_LOAD = 8;
        public const short AUDIO_EFFECTS_SUCCEED_NORMAL = 9;
        public const short AUDIO_EFFECTS_SUCCEED_EXTRA = 10;
        public const short AUDIO_EFFECTS_BUILDING_HIT = 11;
        public const short AUDIO_EFFECTS_WATER_SPLASH = 12;
        /// <summary>
        /// The block-hit identifiers follow declaration order, not the number in their names.
        /// </summary>
        public const short AUDIO_EFFECTS_BLOCK_HIT_1 = 13;
        public const short AUDIO_EFFECTS_BLOCK_HIT_2 = 14;
        public const short AUDIO_EFFECTS_BLOCK_HIT_3 = 15;
        public const short AUDIO_EFFECTS_BLOCK_HIT_4 = 16;
        public const short AUDIO_EFFECTS_BLOCK_HIT_5 = 17;
        public const short AUDIO_EFFECTS_BLOCK_HIT_6 = 18;
        /// <summary>
        /// BLOCK_HIT_16 has the value 19 and comes before BLOCK_HIT_07 at 20, so select these by
        /// name rather than computing a value from the suffix.
        /// </summary>
        public const short AUDIO_EFFECTS_BLOCK_HIT_16 = 19;
        public const short AUDIO_EFFECTS_BLOCK_HIT_07 = 20;
        public const short AUDIO_EFFECTS_BLOCK_HIT_08 = 21;
        public const short AUDIO_EFFECTS_BLOCK_HIT_09 = 22;
        public const short AUDIO_EFFECTS_BLOCK_HIT_10 = 23;
        public const short AUDIO_EFFECTS_BLOCK_HIT_11 = 24;
        public const short AUDIO_EFFECTS_BLOCK_HIT_12 = 25;
        public const short AUDIO_EFFECTS_BLOCK_HIT_13 = 26;
        public const short AUDIO_EFFECTS_BLOCK_HIT_14 = 27;
        public const short AUDIO_EFFECTS_BLOCK_HIT_15 = 28;
        /// <summary>
        /// Music uses the same numbering as the effects and takes the next value after the last
        /// block-hit entry, 28.
        /// </summary>
        public const short AUDIO_MUSIC_BGM_GAMEPLAY = 29;
    }
}
