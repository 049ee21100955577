namespace Implode
{
    /// <summary>
    /// A bunch of constants relating to which screen to pop up when trying to access
    /// any of the menus.
    /// </summary>
    class ShowScreenConstants
    {
        /// <summary>
        /// Codes start at 1, so a zero value can mean that no menu screen was requested.
        /// </summary>
        public const short SHOWSCREEN_OPTIONS = 1;
        public const short SHOWSCREEN_MOREGAMES = 2;
        public const short SHOWSCREEN_IUGOVIP = 3;
        public const short SHOWSCREEN_BUY = 4;
        public const short SHOWSCREEN_CREATELEVEL = 5;
        public const short SHOWSCREEN_DOWNLOADS = 6;
    }
}
