/*
 * Gives every animation a numeric ID made of two parts: the high byte says which animation set it
 * belongs to, and the low byte gives its position within that set. ANI_SETID and ANI_ANIMID take
 * an ID apart again into those two parts. Because a group's first ID is its set number times 256,
 * both halves come back with one shift and mask, without any lookup table.
 */
namespace Implode
{
    class AnimationConstants
    {
        /// <summary>
        /// Set 0 starts here at 0 and then counts up by one for each entry, in the order listed.
        /// The low bytes of this set run from 0 to 28.
        /// </summary>
        public const short ANIM_1_NOTILE_1_B_BOMB_PLACED = 0;
		public const short ANIM_1_NOTILE_1_BCAP_90 = 1;
		public const short ANIM_1_NOTILE_1_BCAP_90_RED = 2;
		public const short ANIM_1_NOTILE_1_BLAST_BOMB = 3;
		public const short ANIM_1_NOTILE_1_BLOCKER = 4;
		public const short ANIM_1_NOTILE_1_BUTTON_HIGHLIGHT = 5;
		public const short ANIM_1_NOTILE_1_DYNAMITE = 6;
		public const short ANIM_1_NOTILE_1_DYNAMITE_PLACED = 7;
		public const short ANIM_1_NOTILE_1_EXPLOSION = 8;
		public const short ANIM_1_NOTILE_1_IND_90_CAP = 9;
		public const short ANIM_1_NOTILE_1_IND_90_CAP_2 = 10;
		public const short ANIM_1_NOTILE_1_IND_90_CAP_3 = 11;
		public const short ANIM_1_NOTILE_1_IND_CAP = 12;
		public const short ANIM_1_NOTILE_1_IND_CAP_2 = 13;
		public const short ANIM_1_NOTILE_1_IND_CAP_3 = 14;
		public const short ANIM_1_NOTILE_1_IND_WEDGE_CAP = 15;
		public const short ANIM_1_NOTILE_1_IND_WEDGE_CAP_2 = 16;
		public const short ANIM_1_NOTILE_1_IND_WEDGE_CAP_3 = 17;
		public const short ANIM_1_NOTILE_1_NORM_CAP = 18;
		public const short ANIM_1_NOTILE_1_NORM_CAP_2 = 19;
		public const short ANIM_1_NOTILE_1_NORM_CAP_3 = 20;
		public const short ANIM_1_NOTILE_1_NORM_CAP_90 = 21;
		public const short ANIM_1_NOTILE_1_NORM_CAP_90_2 = 22;
		public const short ANIM_1_NOTILE_1_NORM_CAP_90_3 = 23;
		public const short ANIM_1_NOTILE_1_PLUNGER = 24;
		public const short ANIM_1_NOTILE_1_PLUNGER_PUSH = 25;
		public const short ANIM_1_NOTILE_1_WEDGE_CAP = 26;
		public const short ANIM_1_NOTILE_1_WEDGE_CAP_2 = 27;
		public const short ANIM_1_NOTILE_1_WEDGE_CAP_3 = 28;
		/// <summary>
		/// A new set begins at the next multiple of 256, so this ID is set 1, index 0. When adding
		/// an entry to a set, give it the next low byte of that set. A set can hold at most 256
		/// entries before the IDs would run into the next set's range.
		/// </summary>
		public const short ANIM_1_NOTILE_10_BH_EXPL = 256;
		public const short ANIM_1_NOTILE_10_BHB = 257;
		public const short ANIM_1_NOTILE_10_BHB_PLACED = 258;
		public const short ANIM_1_NOTILE_2_BB_EXP = 512;
		public const short ANIM_1_NOTILE_6_ARROW_D = 768;
		public const short ANIM_1_NOTILE_6_ARROW_L = 769;
		public const short ANIM_1_NOTILE_6_ARROW_R = 770;
		public const short ANIM_1_NOTILE_6_ARROW_UP = 771;
		public const short ANIM_1_NOTILE_6_DB_DOWN_B = 772;
		public const short ANIM_1_NOTILE_6_DB_EXPLOSION = 773;
		public const short ANIM_1_NOTILE_6_DB_LEFT_B = 774;
		public const short ANIM_1_NOTILE_6_DB_PLACED = 775;
		public const short ANIM_1_NOTILE_6_DB_RIGHT_B = 776;
		public const short ANIM_1_NOTILE_6_DB_UP_B = 777;
		public const short ANIM_1_NOTILE_7_BOULDER1 = 1024;
		public const short ANIM_1_NOTILE_7_BOULDER2 = 1025;
		public const short ANIM_1_NOTILE_7_BOULDER3 = 1026;
		public const short ANIM_1_NOTILE_7_BOULDER4 = 1027;
		public const short ANIM_1_NOTILE_7_WIND = 1028;
		public const short ANIM_1_NOTILE_7_WIND2 = 1029;
		public const short ANIM_1_NOTILE_7_WIND3 = 1030;
		public const short ANIM_1_NOTILE_7_WIND4 = 1031;
		/// <summary>
		/// 1280 is 5 × 256, so this group is set 5. ANIM_1_NOTILE_8_DELAY_TIME_1 at 1282 therefore
		/// decodes to set 5, index 2.
		/// </summary>
		public const short ANIM_1_NOTILE_8_DELAY_BOMB = 1280;
		public const short ANIM_1_NOTILE_8_DELAY_BOMB_PLACED = 1281;
		public const short ANIM_1_NOTILE_8_DELAY_TIME_1 = 1282;
		public const short ANIM_1_NOTILE_8_DELAY_TIME_3 = 1283;
		public const short ANIM_1_NOTILE_8_DELAY_TIME_5 = 1284;
		public const short ANIM_1_NOTILE_9_STARS_1 = 1536;
		public const short ANIM_1_NOTILE_9_STARS_2 = 1537;
		public const short ANIM_1_NOTILE_9_STARS_3 = 1538;
		public const short ANIM_1_NOTILE_9_STARS_4 = 1539;
		public const short ANIM_1_XTILE_1_HEIGHT_MARKER = 1792;
		public const short ANIM_1_XTILE_1_IND_WALL = 1793;
		public const short ANIM_1_XTILE_1_IND_WALL_2 = 1794;
		public const short ANIM_1_XTILE_1_IND_WALL_3 = 1795;
		public const short ANIM_1_XTILE_1_NORM_WALL = 1796;
		public const short ANIM_1_XTILE_1_NORM_WALL_2 = 1797;
		public const short ANIM_1_XTILE_1_NORM_WALL_3 = 1798;
		public const short ANIM_1_XTILE_2_GOAL_HEIGHT = 2048;
		public const short ANIM_1_XTILE_3_HEIGHT_M_DOTTED = 2304;
		public const short ANIM_1_YTILE_2_BARRIER_EDGE = 2560;
		public const short ANIM_1_YTILE_2_BARRIER_EDGE_R = 2561;
		public const short ANIM_1_YTILE_3_R_BARRIER = 2816;
		public const short ANIM_1_YTILE_3_W_BARRIER = 2817;
		/// <summary>
		/// The set numbers go up by one without gaps, from 0 at the top of the list to 20 at the
		/// bottom. A new set added after ANIM_Z_PLAY_Z_PLAY would start at 21 × 256 = 5376.
		/// </summary>
		public const short ANIM_2_MM_NOTILE_TELTEVEL_ACCOUNT = 3072;
		public const short ANIM_2_MM_NOTILE_MORE_GAMES = 3073;
		public const short ANIM_2_MM_NOTILE_OPTIONS = 3074;
		public const short ANIM_2_MM_NOTILE_PLAY = 3075;
		public const short ANIM_2_MM_NOTILE_PLAY_CUSTOM = 3076;
		public const short ANIM_2_MM_NOTILE2_DOWNLOAD = 3328;
		public const short ANIM_2_MM_NOTILE2_TITLE = 3329;
		public const short ANIM_ACTIVITY_INDICATOR_ACTIVITY = 3584;
		public const short ANIM_Z_ACHIEVEMENTS_Z_ACHIEVEMENTS = 3840;
		public const short ANIM_Z_CREATE_Z_CREATE = 4096;
		public const short ANIM_Z_DOWNLOAD_Z_DOWNLOAD = 4352;
		public const short ANIM_Z_LEADERBOARDS_Z_LEADERBOARDS = 4608;
		public const short ANIM_Z_OPTIONS_Z_OPTIONS = 4864;
		public const short ANIM_Z_PLAY_Z_PLAY = 5120;

        /// <summary>
        /// Shifts out the low byte and then masks, so only bits 8 to 15 are kept. For example, 1282
        /// &gt;&gt; 8 = 5 and 5 &amp; 0xff = 5. ANIM_Z_PLAY_Z_PLAY at 5120 gives 20.
        /// </summary>
        public static byte ANI_SETID(int i) { return (byte)(i >> 8 & 0xff); }
        /// <summary>
        /// Keeps only the low 8 bits, which is the index within the set. For example, 1282 &amp;
        /// 0xff = 2, and any ID that starts a set, such as 3840, gives 0.
        /// </summary>
        public static byte ANI_ANIMID(int i) { return (byte)(i & 0xff); }
    }
}
