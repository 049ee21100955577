/*
 * Enumerates the kinds of zone table view, section and cell, each numbered from zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Implode
{
    public enum eZoneTableViewType
    {
        ZONE_TABLEVIEW_TYPE_OFFICIAL = 0,
        ZONE_TABLEVIEW_TYPE_CUSTOM = 1,
        ZONE_TABLEVIEW_TYPE_BROWSE = 2,
    };

    public enum eZoneSectionType
    {
        ZONE_SECTION_CUSTOM = 0,
        ZONE_SECTION_DOWNLOAD = 1,
    };

    public enum eZoneCellType
    {
        ZONE_CELLTYPE_OFFICIAL = 0,
        ZONE_CELLTYPE_CUSTOM = 1,
        /// <summary>
        /// Downloaded zones have two cell kinds, one for play and one for browse.
        /// </summary>
        ZONE_CELLTYPE_DOWNLOAD_PLAY = 2,
        ZONE_CELLTYPE_DOWNLOAD_BROWSE = 3,
    };
}
