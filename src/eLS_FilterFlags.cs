/*
 * Filter bits for zone searches; each is its own power of two, so any set of them can be ORed into
 * one mask.
 */
namespace Implode
{
    public enum eLS_FilterFlags
    {
        // New DB Tables - Levels Adjusted
        LSF_NONE = 0x00,
        LSF_EASY_ZONES = 0x01,      // This should correspond to the number in itrbZone
        LSF_MEDIUM_ZONES = 0x02,    // "   -----------------------------"
        LSF_HARD_ZONES = 0x04,      // "   -----------------------------"

        /// <summary>
        /// Bomb bits start at 0x08, right after the difficulty bits; for example, easy plus delay
        /// bombs is 0x41.
        /// </summary>
        LSF_NORMAL_BOMBS = 0x08,
        LSF_BLAST_BOMBS = 0x10,
        LSF_DIRECTIONAL_BOMBS = 0x20,
        LSF_DELAY_BOMBS = 0x40,
        LSF_BLACK_HOLE_BOMBS = 0x80,

        LSF_NEARBY_BUILDINGS = 0x100,
        LSF_BOULDERS = 0x200,
        LSF_HILLS = 0x400,
        LSF_RIVERS = 0x800,
        LSF_WINDY = 0x1000,
        LSF_LOW_GRAVITY = 0x2000,
    }
}
