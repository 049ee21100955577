/*
 * Builds a fixed catalogue of 30 level templates split into 14 groups, and answers lookups on it
 * by group and position, by flat position, or by level hash. createInstance walks the groups in
 * enum order and sizes each group's list from m_iTemplateCounts. For each slot it asks
 * GetTemplateInfo for a size and a hashed physics file name, using a running flat index, and
 * fetches the group's string from EngineManager through m_sTemplateGroupIds. That flat index is
 * also cast to eTemplateType, so the group order, the per-group counts and the order of
 * eTemplateType must all agree. getFilterFlag reverses the lookup: it finds a template's flat
 * index from its hash and maps that type to dcCustomZone filter flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Implode
{

    /// <summary>
    /// Holds the template catalogue built by createInstance. The getters return the shared
    /// dcLevelTemplate objects themselves, so a caller that changes their public fields changes
    /// what every later lookup sees.
    /// </summary>
    public class dcTemplateManager
    {

        /// <summary>
        /// Indexes both the outer template list and the parallel arrays m_sTemplateGroupIds and
        /// m_iTemplateCounts. TEMPLATE_GROUP_COUNT (14) is the loop bound everywhere, so a new
        /// group needs one more entry in both arrays, at the same position.
        /// </summary>
        public enum eTemplateGroupType
        {
            TEMPLATE_GROUP_FLAT_GROUND,
            TEMPLATE_GROUP_BUILDING,
            TEMPLATE_GROUP_2_BUILDINGS,
            TEMPLATE_GROUP_BOULDER,
            TEMPLATE_GROUP_2_BOULDERS,
            TEMPLATE_GROUP_SIDE_HILL,
            TEMPLATE_GROUP_MIDDLE_HILL,
            TEMPLATE_GROUP_RIVER,
            TEMPLATE_GROUP_2_RIVERS,
            TEMPLATE_GROUP_WINDY,
            TEMPLATE_GROUP_LOW_GRAVITY,
            TEMPLATE_GROUP_RIVER_SIDE_HILL,
            TEMPLATE_GROUP_BUILDING_WINDY,
            TEMPLATE_GROUP_RIVER_BOULDER,
            TEMPLATE_GROUP_COUNT
        }

        /// <summary>
        /// Stored as an int in dcLevelTemplate.m_iSize; GetTemplateInfo picks SM, MED or LG for
        /// each template.
        /// </summary>
        public enum eTemplateSize
        {
            TEMPLATE_SIZE_SM,
            TEMPLATE_SIZE_MED,
            TEMPLATE_SIZE_LG,
            TEMPLATE_SIZE_COUNT
        }

        /// <summary>
        /// Flat template index across all groups. Values run group by group in eTemplateGroupType
        /// order, and each group adds as many entries as its m_iTemplateCounts value, so
        /// TEMPLATE_COUNT is their sum, 30. For example, group 2 starts at 3 + 3 = 6, which is
        /// TEMPLATE_L_R_BLD_SM. Inserting or reordering an entry shifts every later value, so the
        /// counts, GetTemplateInfo and getFilterFlag must change with it.
        /// </summary>
        public enum eTemplateType
        {
            TEMPLATE_PLAIN_SM,
            TEMPLATE_PLAIN_MED,
            TEMPLATE_PLAIN_LG,
            TEMPLATE_RGT_BLD_SM,
            TEMPLATE_RGT_BLD_MED,
            TEMPLATE_RGT_BLD_LG,
            TEMPLATE_L_R_BLD_SM,
            TEMPLATE_L_R_BLD_MED,
            TEMPLATE_SNGL_BLDR_SM,
            TEMPLATE_SNGL_BLDR_MED,
            TEMPLATE_TWO_BLDR_SM,
            TEMPLATE_TWO_BLDR_MED,
            TEMPLATE_HILL_LEFT_SM,
            TEMPLATE_HILL_LEFT_MED,
            TEMPLATE_HILL_MID_SM,
            TEMPLATE_HILL_MID_MED,
            TEMPLATE_RIVER_L_SM,
            TEMPLATE_RIVER_L_MED,
            TEMPLATE_RIVER_L_R_MED,
            TEMPLATE_WIND_R_SM,
            TEMPLATE_WIND_R_MED,
            TEMPLATE_WIND_R_LG,
            TEMPLATE_LOW_GRAVITY_SM,
            TEMPLATE_LOW_GRAVITY_MED,
            TEMPLATE_LOW_GRAVITY_LG,
            TEMPLATE_RVR_HILL_MED,
            TEMPLATE_RVR_HILL_LG,
            TEMPLATE_WIND_BLD_MED,
            TEMPLATE_WIND_BLD_LG,
            TEMPLATE_RVR_BLDR_MED,
            TEMPLATE_COUNT
        }


        /// <summary>
        /// One catalogue entry; createInstance fills all three fields.
        /// </summary>
        public class dcLevelTemplate
        {
            /// <summary>
            /// Hash of the template's physics file name from elvevioHash.hashValue; getFilterFlag
            /// compares against it to find a template.
            /// </summary>
            public uint m_uiLevelHash;
            /// <summary>
            /// An eTemplateSize value cast to int.
            /// </summary>
            public int m_iSize;
            /// <summary>
            /// Display string for the template's group.
            /// </summary>
            public string m_sGroupId;


            public dcLevelTemplate()
            {

            }

        }


        /// <summary>
        /// The outer index is the group (eTemplateGroupType) and the inner index is the position
        /// inside that group. It stays null until createInstance fills it.
        /// </summary>
        private List<List<dcLevelTemplate>> m_pTemplateList;

        /// <summary>
        /// One id per group, parallel to eTemplateGroupType. Each id is passed to
        /// EngineManager.Instance.GetString and returned raw by getTemplateGroupId. The values are
        /// not in ascending order, so an id belongs to its group by position, not by value.
        /// </summary>
        private int[] m_sTemplateGroupIds =
        {
            346, 347, 348, 358, 359, 349, 350, 351, 352, 353, 354, 355, 356, 357
        };

        /// <summary>
        /// Number of templates in each group, parallel to eTemplateGroupType. createInstance uses
        /// it to size each list and advance the flat index; getTemplate and getFilterFlag use it to
        /// bound their walks over the lists.
        /// </summary>
        private int[] m_iTemplateCounts =
        {
            // Plain
            3,
            // Right Building
            3,
            // Left Right Building
            2,
            // Single Boulder
            2,
            // 2 Boulders
            2,
            // Left Hill
            2,
            // Middle Hill
            2,
            // Left River
            2,
            // L-R River
            1,
            // Wind
            3,
            // Low Gravity
            3,
            // River Hill
            2,
            // Wind Building
            2,
            // River Boulder
            1
        };

        /// <summary>
        /// Private, so createInstance, which also fills the lists, is the only way to get an
        /// instance.
        /// </summary>
        private dcTemplateManager()
        {

        }

        /// <summary>
        /// Runs on finalization and drops the references to each template, then each group list,
        /// then the outer list. It reads m_pTemplateList.Count, so it expects createInstance to
        /// have built the list.
        /// </summary>
        ~dcTemplateManager()
        {

            int iSize = m_pTemplateList.Count;
            for( int i = 0; i < iSize; i++ )
            {
                List<dcLevelTemplate> pList = m_pTemplateList[i];
                int iTemplateSize = pList.Count;
                for( int j = 0; j < iTemplateSize; j++ )
                {
                    pList[j] = null;
                }
                m_pTemplateList[i] = null;
            }
            m_pTemplateList = null;
        }

        /// <summary>
        /// Builds the whole catalogue in one pass. EngineManager.Instance must be usable before
        /// this is called, since each template's group string is fetched here.
        /// </summary>
        public static dcTemplateManager createInstance()
        {
            dcTemplateManager pTemplateManager = new dcTemplateManager();
            if( pTemplateManager == null )
            {
                return null;
            }

            pTemplateManager.m_pTemplateList = new List<List<dcLevelTemplate>>();

            // Running flat index that is never reset between groups. It must pass through 0 to 29
            // in eTemplateType order so GetTemplateInfo returns the right file for each slot. For
            // example, the first template of group 3 gets 3 + 3 + 2 = 8, which is
            // TEMPLATE_SNGL_BLDR_SM.
            int iDataIndex = 0;

            // Groups are visited in eTemplateGroupType order, so the outer list index ends up
            // equal to the group value.
            for( int i = 0; i < (int)eTemplateGroupType.TEMPLATE_GROUP_COUNT; i++ )
            {
                // Capacity is preset from the group's count, but the list still starts empty and
                // is filled by Add below.
                List<dcLevelTemplate> pTempList = new List<dcLevelTemplate>( pTemplateManager.m_iTemplateCounts[ i ] );
                for( int j = 0; j < pTemplateManager.m_iTemplateCounts[ i ]; j++ )
                {
                    dcLevelTemplate pTemplate = new dcLevelTemplate();
                    // The same string is fetched again for each template of a group, so every
                    // entry in a group holds an equal group string.
                    pTemplate.m_sGroupId = EngineManager.Instance.GetString( pTemplateManager.m_sTemplateGroupIds[ i ] );
                    // Size and hash are written through ref straight into the new template's
                    // fields. For an index with no case in GetTemplateInfo they stay at their
                    // default of 0.
                    pTemplateManager.GetTemplateInfo( iDataIndex, ref pTemplate.m_iSize, ref pTemplate.m_uiLevelHash );
                    pTempList.Add( pTemplate );
                    iDataIndex++;
                }
                pTemplateManager.m_pTemplateList.Add( pTempList );
            }

            return pTemplateManager;
        }

        /// <summary>
        /// Returns null, rather than throwing, when either the group or the position inside it is
        /// out of range, including negative values.
        /// </summary>
        public dcLevelTemplate getTemplate( int iGroup, int iIndex )
        {
            dcLevelTemplate pTemplate = null;
            if( iGroup >= 0 && iGroup < m_pTemplateList.Count )
            {
                List<dcLevelTemplate> pList = m_pTemplateList[ iGroup ];
                if( iIndex >= 0 && iIndex < pList.Count )
                {
                    pTemplate = pList[ iIndex ];
                }
            }
            return pTemplate;
        }

        /// <summary>
        /// Looks up a template by its flat index, an eTemplateType value, by counting through the
        /// groups in order. For example, iIndex 7 skips group 0 (3 entries) and group 1 (3
        /// entries), then matches at j = 1 of group 2, giving TEMPLATE_L_R_BLD_MED. An index below
        /// 0 or at or above 30 never matches and returns null.
        /// </summary>
        public dcLevelTemplate getTemplate( int iIndex )
        {
            dcLevelTemplate pTemplate = null ;
            int iTempIndex = 0;

            for( int i = 0; i < (int)eTemplateGroupType.TEMPLATE_GROUP_COUNT; i++ )
            {
                List<dcLevelTemplate> pTempList = m_pTemplateList[ i ];
                // Bounded by m_iTemplateCounts rather than pTempList.Count, so the two must agree
                // for every group.
                for( int j = 0; j < m_iTemplateCounts[ i ]; j++ )
                {
                    if( iTempIndex == iIndex )
                    {
                        pTemplate = pTempList[ j ];
                    }
                    iTempIndex++;
                }
                // The inner loop keeps counting after a match; this check stops the outer loop
                // only once the group holding the match is finished.
                if( pTemplate != null )
                {
                    break;
                }
            }

            return pTemplate;
        }

        /// <summary>
        /// Returns 0 for an out-of-range group, so a caller can loop up to this count without a
        /// separate bounds check.
        /// </summary>
        public int getTemplateCount( int iGroup )
        {
            if( iGroup >= 0 && iGroup < m_pTemplateList.Count )
            {
                return m_pTemplateList[ iGroup ].Count;
            }
            return 0;
        }

        /// <summary>
        /// Returns the raw id, not the looked-up string, and -1 for any group outside 0 to 13.
        /// </summary>
        public int getTemplateGroupId( int iGroup )
        {
            if( iGroup >= 0 && iGroup < (int)eTemplateGroupType.TEMPLATE_GROUP_COUNT)
            {
                return m_sTemplateGroupIds[ iGroup ];
            }
            return -1;
        }

        /// <summary>
        /// Maps a level hash to the dcCustomZone filter flags of the template that carries it. The
        /// search first finds the flat index, then the switch turns that index into flags.
        /// Templates from the mixed groups get two flags joined with bitwise OR. If two templates
        /// shared a hash, the first in flat order would decide.
        /// </summary>
        public uint getFilterFlag( uint iTemplateFile )
        {
            int iTempIndex = -1;
            int iFullIndex = 0;
            dcLevelTemplate pTemp = null;

            for( int i = 0; i < (int)eTemplateGroupType.TEMPLATE_GROUP_COUNT; i++ )
            {
                List<dcLevelTemplate> pTempList = m_pTemplateList[ i ];
                for( int j = 0; j < m_iTemplateCounts[ i ]; j++ )
                {
                    pTemp = pTempList[ j ];
                    if( pTemp.m_uiLevelHash == iTemplateFile )
                    {
                        // The break comes before iFullIndex is incremented, so iFullIndex still
                        // equals the matching template's flat index.
                        iTempIndex = iFullIndex;
                        break;
                    }
                    iFullIndex++;
                }
                // Stays -1 when no template has the hash. No case below matches -1, so the method
                // falls through to LSF_NONE.
                if( iTempIndex != -1 )
                {
                    break;
                }
            }

            // Casting the flat index to eTemplateType ties this switch to the enum order. Each
            // single-feature group maps to one flag, and plain templates map to LSF_NONE.
            switch( (eTemplateType)iTempIndex )
            {
                case eTemplateType.TEMPLATE_PLAIN_SM:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_NONE;
                case eTemplateType.TEMPLATE_PLAIN_MED:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_NONE;
                case eTemplateType.TEMPLATE_PLAIN_LG:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_NONE;
                case eTemplateType.TEMPLATE_RGT_BLD_SM:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_NEARBY_BUILDINGS;
                case eTemplateType.TEMPLATE_RGT_BLD_MED:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_NEARBY_BUILDINGS;
                case eTemplateType.TEMPLATE_RGT_BLD_LG:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_NEARBY_BUILDINGS;
                case eTemplateType.TEMPLATE_L_R_BLD_SM:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_NEARBY_BUILDINGS;
                case eTemplateType.TEMPLATE_L_R_BLD_MED:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_NEARBY_BUILDINGS;
                case eTemplateType.TEMPLATE_SNGL_BLDR_SM:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_BOULDERS;
                case eTemplateType.TEMPLATE_SNGL_BLDR_MED:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_BOULDERS;
                case eTemplateType.TEMPLATE_TWO_BLDR_SM:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_BOULDERS;
                case eTemplateType.TEMPLATE_TWO_BLDR_MED:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_BOULDERS;
                case eTemplateType.TEMPLATE_HILL_LEFT_SM:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_HILLS;
                case eTemplateType.TEMPLATE_HILL_LEFT_MED:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_HILLS;
                case eTemplateType.TEMPLATE_HILL_MID_SM:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_HILLS;
                case eTemplateType.TEMPLATE_HILL_MID_MED:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_HILLS;
                case eTemplateType.TEMPLATE_RIVER_L_SM:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_RIVERS;
                case eTemplateType.TEMPLATE_RIVER_L_MED:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_RIVERS;
                case eTemplateType.TEMPLATE_RIVER_L_R_MED:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_RIVERS;
                case eTemplateType.TEMPLATE_WIND_R_SM:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_WINDY;
                case eTemplateType.TEMPLATE_WIND_R_MED:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_WINDY;
                case eTemplateType.TEMPLATE_WIND_R_LG:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_WINDY;
                case eTemplateType.TEMPLATE_LOW_GRAVITY_SM:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_LOW_GRAVITY;
                case eTemplateType.TEMPLATE_LOW_GRAVITY_MED:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_LOW_GRAVITY;
                case eTemplateType.TEMPLATE_LOW_GRAVITY_LG:
                    return (uint)dcCustomZone.eLS_FilterFlags.LSF_LOW_GRAVITY;
                case eTemplateType.TEMPLATE_RVR_HILL_MED:
                    return (uint)(dcCustomZone.eLS_FilterFlags.LSF_RIVERS | dcCustomZone.eLS_FilterFlags.LSF_HILLS);
                case eTemplateType.TEMPLATE_RVR_HILL_LG:
                    return (uint)(dcCustomZone.eLS_FilterFlags.LSF_RIVERS | dcCustomZone.eLS_FilterFlags.LSF_HILLS);
                case eTemplateType.TEMPLATE_WIND_BLD_MED:
                    return (uint)(dcCustomZone.eLS_FilterFlags.LSF_WINDY | dcCustomZone.eLS_FilterFlags.LSF_NEARBY_BUILDINGS);
                case eTemplateType.TEMPLATE_WIND_BLD_LG:
                    return (uint)(dcCustomZone.eLS_FilterFlags.LSF_WINDY | dcCustomZone.eLS_FilterFlags.LSF_NEARBY_BUILDINGS);
                case eTemplateType.TEMPLATE_RVR_BLDR_MED:
                    return (uint)(dcCustomZone.eLS_FilterFlags.LSF_RIVERS | dcCustomZone.eLS_FilterFlags.LSF_BOULDERS);
            }

            return (uint)dcCustomZone.eLS_FilterFlags.LSF_NONE;
        }

        /// <summary>
        /// Gives the size and hashed physics file name for a flat template index; called only from
        /// createInstance. File names use one letter per group, in group order, and a digit one
        /// above the eTemplateSize value. For example, TEMPLATE_HILL_MID_MED (14) is in group 6, so
        /// it gets size MED and "template_g_2.phys". An index with no case leaves both ref values
        /// as they were.
        /// </summary>
        private void GetTemplateInfo( int iTemplateIndex, ref int iSize, ref uint uiLevelHash )
        {
            switch( (eTemplateType)iTemplateIndex )
            {
                case eTemplateType.TEMPLATE_PLAIN_SM:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_SM;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_a_1.phys" );
                    break;
                case eTemplateType.TEMPLATE_PLAIN_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_a_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_PLAIN_LG:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_LG;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_a_3.phys" );
                    break;
                case eTemplateType.TEMPLATE_RGT_BLD_SM:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_SM;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_b_1.phys" );
                    break;
                case eTemplateType.TEMPLATE_RGT_BLD_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_b_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_RGT_BLD_LG:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_LG;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_b_3.phys" );
                    break;
                case eTemplateType.TEMPLATE_L_R_BLD_SM:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_SM;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_c_1.phys" );
                    break;
                case eTemplateType.TEMPLATE_L_R_BLD_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_c_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_SNGL_BLDR_SM:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_SM;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_d_1.phys" );
                    break;
                case eTemplateType.TEMPLATE_SNGL_BLDR_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_d_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_TWO_BLDR_SM:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_SM;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_e_1.phys" );
                    break;
                case eTemplateType.TEMPLATE_TWO_BLDR_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_e_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_HILL_LEFT_SM:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_SM;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_f_1.phys" );
                    break;
                case eTemplateType.TEMPLATE_HILL_LEFT_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_f_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_HILL_MID_SM:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_SM;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_g_1.phys" );
                    break;
                case eTemplateType.TEMPLATE_HILL_MID_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_g_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_RIVER_L_SM:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_SM;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_h_1.phys" );
                    break;
                case eTemplateType.TEMPLATE_RIVER_L_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_h_2.phys" );
                    break;
                // The one-entry L-R river group has only a medium template, so its file takes the
                // next group letter with digit 2 and no digit 1.
                case eTemplateType.TEMPLATE_RIVER_L_R_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_i_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_WIND_R_SM:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_SM;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_j_1.phys" );
                    break;
                case eTemplateType.TEMPLATE_WIND_R_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_j_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_WIND_R_LG:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_LG;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_j_3.phys" );
                    break;
                case eTemplateType.TEMPLATE_LOW_GRAVITY_SM:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_SM;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_k_1.phys" );
                    break;
                case eTemplateType.TEMPLATE_LOW_GRAVITY_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_k_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_LOW_GRAVITY_LG:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_LG;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_k_3.phys" );
                    break;
                case eTemplateType.TEMPLATE_RVR_HILL_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_l_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_RVR_HILL_LG:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_LG;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_l_3.phys" );
                    break;
                case eTemplateType.TEMPLATE_WIND_BLD_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_m_2.phys" );
                    break;
                case eTemplateType.TEMPLATE_WIND_BLD_LG:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_LG;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_m_3.phys" );
                    break;
                case eTemplateType.TEMPLATE_RVR_BLDR_MED:
                    iSize = (int)eTemplateSize.TEMPLATE_SIZE_MED;
                    uiLevelHash = ELVEVIO.elvevioHash.hashValue( "template_n_2.phys" );
                    break;
            }
        }

    }
}
