namespace Implode
{
    /// <summary>
    /// Sprite identifiers (set * 256 + index) of whole texture atlases, read with
    /// SpriteConstants.SP_SETID.
    /// </summary>
    public enum TextureConstants
    {
        /// <summary>
        /// Set 30, the menu atlas loaded by syveTiaManager.loadImages; OptionsView draws its audio
        /// buttons from it.
        /// </summary>
        SP_Menu = 7680,
    }
}
