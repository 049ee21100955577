namespace Implode
{
    /// <summary>
    /// Sprite identifiers, set * 256 + index, in the manner of AnimationConstants: the high byte
    /// is the sprite set of gamesprite.dat, the low byte the sprite within that set.
    /// </summary>
    class SpriteConstants
    {
        /// <summary>
        /// Set 11, sprite 0: background of the in-game help, points and height texts.
        /// </summary>
        public const short SP_UIGENERIC = 2816;
        /// <summary>
        /// Set 21, sprite 0: the level editor's rotation rings, loaded as an engine image.
        /// </summary>
        public const short SP_I_CIRCLERINGS = 5376;
        /// <summary>
        /// Set 23, sprite 0: the level editor's bars and grid pieces (5902 is sprite 14 of this
        /// set); syveTiaManager keeps set 23 loaded while editing.
        /// </summary>
        public const short SP_MISC_EDITORBAR = 5888;
        /// <summary>
        /// Set 24, sprite 0: the full-screen loading image; set 24 is in syveTiaManager's list of
        /// textures never unloaded.
        /// </summary>
        public const short SP_MISC_LOADING_SCREEN = 6144;

        /// <summary>
        /// Set ID is the high byte: 6144 &gt;&gt; 8 = 24.
        /// </summary>
        public static byte SP_SETID(int i) { return (byte)(i >> 8 & 0xff); }
        /// <summary>
        /// Sprite ID is the low byte: 3078 &amp; 0xff = 6.
        /// </summary>
        public static byte SP_SPRITEID(int i) { return (byte)(i & 0xff); }
    }
}
