/*
 * Keeps a player's progress in memory and moves it to and from a binary save file. Per-level
 * records live in a dictionary keyed by a uint level hash, and three parallel per-zone caches are
 * indexed by zone number minus one. UnlockLevel creates a record the first time a key is asked for
 * and fills its table fields from GetLevelName, and the grade and completion getters also go
 * through it. UnlockZone opens the next zone from counts of completed records, and
 * calculateScoreInfo rebuilds the totals and caches from the records. Save sizes a SecureFileIO
 * buffer and then writes a "VER"-tagged stream, and Load reads versions 2 to 6 of that stream
 * back. Both read and write shared settings on the dcCommon object held by syveTiaManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELVEVIO;
// This is the Save file controller, saving and loading data.
namespace Implode {
    // <summary>
    // The save game class ...
    // </summary>
    public class dcSaveGame {
        /// <summary>
        /// Save writes this value as the single version byte after "VER". Load compares that byte
        /// with the literal values 2 to 6, not with this constant. If the constant is raised, Load
        /// needs a matching branch, or files in the new format fall through to the InitSave
        /// defaults.
        /// </summary>
        private const ushort versionNum=6;
        /// <summary>
        /// These values are stored as an int in dcSaveLevel.levelState, so LEVEL_UNLOCKED is 0,
        /// LEVEL_COMPLETE is 1 and LEVEL_FULLCOMPLETE is 2. A new record keeps the int default 0,
        /// so it reads as LEVEL_UNLOCKED. calculateScoreInfo, UnlockZone and isLevelCompleted only
        /// test for LEVEL_COMPLETE. A level in LEVEL_FULLCOMPLETE therefore adds no payout, no
        /// completed count and no progress toward a zone unlock.
        /// </summary>
        public enum eLevelStates {
            LEVEL_UNLOCKED,
            LEVEL_COMPLETE,
            LEVEL_FULLCOMPLETE,
        }

        /// <summary>
        /// Per-level record, keyed in m_hashLevels by the level hash. zoneId, levelId, levelName and
        /// nextLevelHash come from GetLevelName when the record is first created.
        /// </summary>
        public class dcSaveLevel {
            /// Score and Statistics Stuff
            public int highestScoreAchieved;
            /// <summary>
            /// Stays at -1 until something else sets it. Save and Load cast it through uint and
            /// back, which keeps the same bits, so -1 is stored as 4294967295 and comes back as -1.
            /// getLowestGrade starts its running maximum at 0, so -1 never wins there.
            /// </summary>
            public int levelGrade = -1;
            /// Unlocking and Visibility
            // Unlocked , Completed , Fully Completed
            public int levelState;
            /// Additional
            // so that when we 're looking up for hash value , we can quickly grab the nessearry information
            public int zoneId;
            public int levelId;
            public string levelName;
            /// <summary>
            /// Holds the key of the following level in GetLevelName's chain, and a zone's tenth
            /// level points at the first level of the next zone. The class stores and saves this
            /// link but never follows it.
            /// </summary>
            public uint nextLevelHash;

            #region constructor/destructor/Copy/Operator =
            // Constructor
            public dcSaveLevel () {

			}
            ~dcSaveLevel () {
            
            }
            #endregion
            #region LOAD/SAVE Pure virtual methods
            /// <summary>
            /// Adds this record's byte count to a total that the caller owns, and dcSaveGame.Save
            /// starts that total before the first record. The count must stay in step with Save
            /// below: a field added there needs its bytes added here. Example: the name
            /// "project_1_01.phys" has 17 characters, so this adds 20 + 18 + 4 = 42.
            /// </summary>
            public void SaveSize(ref uint iCount) {
                // (4x5) + (1 + len) + (4)
                iCount+=20;
                // Reads levelName.Length, so levelName must be non-null when the file is sized.
                // The string is counted as one byte per character plus one more byte.
                iCount+=1+(uint)(levelName.Length);
                iCount+=4;
            }
            /// <summary>
            /// Writes the seven fields in a fixed order, and Load reads them back in the same
            /// order. dcSaveGame.Save writes the dictionary key just before calling this. The
            /// signed fields are cast to uint, which keeps their bits, so a negative value such as
            /// -1 round-trips unchanged.
            /// </summary>
            public void Save(SecureFileIO pFile) {

                pFile.writeInt((uint)highestScoreAchieved);
                pFile.writeInt((uint)levelGrade);
                pFile.writeInt((uint)levelState);
                pFile.writeInt((uint)zoneId);
                pFile.writeInt((uint)levelId);
                pFile.writeString(levelName);
                pFile.writeInt(nextLevelHash);
            }

            /// <summary>
            /// Reads the fields in the order Save wrote them. Changing one order without the other
            /// shifts every later field in the file. dcSaveGame.Load has already read this record's
            /// key.
            /// </summary>
            public void Load(SecureFileIO pFile) {

                highestScoreAchieved = (int)pFile.readInt();
                levelGrade = (int)pFile.readInt(); ;
                levelState = (int)pFile.readInt();
                zoneId = (int)pFile.readInt();
                levelId = (int)pFile.readInt();
                levelName = pFile.readString(false);
                nextLevelHash = pFile.readInt();
            }
            #endregion

        }
        #region Private Members
        // offsets into the save game data
        //HashStorage
        public int m_iTotalPayout;
        /// <summary>
        /// Along with m_iTotalPayout, these totals are zeroed by ClearAll and rebuilt from scratch
        /// by calculateScoreInfo. They are public, but any value written from elsewhere is replaced
        /// at the next recalculation.
        /// </summary>
        public int m_iSuccessfulDemos;
        public int m_iGrade_S_Demos;
        /// <summary>
        /// Trial flag, stored in the file from version 6 on. InitSave takes it from MainApp, and
        /// Load can clear it. ClearAll does not reset it, so loading an older file leaves the value
        /// the object already had.
        /// </summary>
        public bool m_bTrialVersion;

        /// <summary>
        /// Holds every per-level record, keyed by level hash. Entries are added by UnlockLevel,
        /// which the grade and completion getters call, and by Load. Single entries are never
        /// removed; only ClearAll empties the dictionary.
        /// </summary>
        private Dictionary<uint,dcSaveLevel>m_hashLevels;

        /// <summary>
        /// Holds zone numbers, not indices. InitSave seeds zone 1, and UnlockZone and
        /// DebugUnlockZone add further zones without duplicates. Save writes each zone as one byte.
        /// </summary>
        private List<uint>m_vZonesUnlocked;

        //Zone Caches
        private List<int>m_vZoneScores;
        /// <summary>
        /// m_vZoneScores, m_vZoneSGradeCounts and m_vZoneCompletedLevels are parallel lists indexed
        /// by zone number minus one. Each path that adds a zone appends a zero to all three, and
        /// Load sizes all three from the stored score count, so they stay the same length. The
        /// getters return 0 for any zone outside 1..Count.
        /// </summary>
        private List<int>m_vZoneSGradeCounts;
        private List<int>m_vZoneCompletedLevels;
        // Cache Temp variable
        private string m_pTempString;
        #endregion

        // Construction
        private dcSaveGame() {

        }
        // Destruction
        ~dcSaveGame() {
            // ClearAll reads the lists and the dictionary, so it must run before the references
            // are set to null.
            ClearAll();
            m_hashLevels=null;
            m_vZoneScores=null;
            m_vZonesUnlocked=null;
            m_vZoneSGradeCounts=null;
            m_vZoneCompletedLevels=null;
            m_pTempString=null;
        }
        // Method used to create
        public static  dcSaveGame createInstance() {
            // The constructor is private, so this is the only way to get an instance. It allocates
            // the dictionary, the lists and the scratch string, and every other method assumes
            // they exist.
            dcSaveGame ret= new dcSaveGame();
            if ( ret == null ) {
                return null;
            }
            ret.m_hashLevels= new Dictionary<uint, dcSaveLevel>();
            ret.m_vZonesUnlocked = new List<uint>();
            //Zone Caches
            ret.m_vZoneScores= new  List<int>();
            ret.m_vZoneSGradeCounts= new  List<int>();
            ret.m_vZoneCompletedLevels= new  List<int>();
            // Scratch string that getLowestGrade rebuilds on each pass of its loop.
            ret.m_pTempString = "";
            return ret;
        }


        /// <summary>
        /// Rebuilds the three totals and the per-zone caches from the level records. The caches are
        /// zeroed but not resized. A record whose zoneId has no slot adds nothing, not even to the
        /// totals; that covers a zone not yet cached, or zone 0 for a key the table lacks. Load
        /// calls this after reading, so the zone scores stored in the file are replaced by values
        /// derived from the records.
        /// </summary>
        public void calculateScoreInfo () 
        {
            m_iSuccessfulDemos=0;
		    m_iGrade_S_Demos=0;
		    m_iTotalPayout=0;

		    // The loop bound comes from m_vZoneScores alone. The other two caches must be at least
		    // this long.
		    int vZoneCount = m_vZoneScores.Count;

		    // reset all cached data
		    for ( int vCounter=0; vCounter < vZoneCount; vCounter++) {
			    m_vZoneScores[vCounter]=0;
			    m_vZoneSGradeCounts[vCounter]=0;
                m_vZoneCompletedLevels[vCounter]=0;
		    }

		    // iterate (in no order) the hash
            int vDictCount = m_hashLevels.Values.Count;
		    // ElementAt walks the value collection from its start on each call. The dictionary
		    // does not change inside this loop, so each record is visited exactly once.
		    for ( int vCounter=0; vCounter < vDictCount; vCounter++) {
			    dcSaveLevel pSaveLevel = m_hashLevels.Values.ElementAt (vCounter);
				
			    for ( int sCounter=0; sCounter < vZoneCount; sCounter++) { 
				    // Looks for the slot of this record's zone; for example, zoneId 3 matches
				    // sCounter 2. Only one slot can match, so the breaks below just end the
				    // search.
				    if (sCounter+1 == pSaveLevel.zoneId) {
					    // found it, so now we accumulate stuff

					    if (pSaveLevel.levelState == (int)dcSaveGame.eLevelStates.LEVEL_COMPLETE) {
						    // add it to the total payout
						    m_vZoneScores[sCounter] += pSaveLevel.highestScoreAchieved;
						    // Example: a LEVEL_COMPLETE record in zone 2 with highestScoreAchieved
						    // 500 adds 500 to m_vZoneScores[1] and to m_iTotalPayout, and 1 to
						    // m_iSuccessfulDemos.
						    m_iTotalPayout += pSaveLevel.highestScoreAchieved;
						    m_iSuccessfulDemos++;
					    }

					    // The S-grade count does not check levelState, so a level can be counted
					    // here without being LEVEL_COMPLETE.
					    if (pSaveLevel.levelGrade == (int)dcCommon.eDemolitionGrade.DEMOLITION_GRADE_S) {
						    m_vZoneSGradeCounts[sCounter]++;
						    m_iGrade_S_Demos++;
					    }

					    // Only LEVEL_COMPLETE records go on to the completed-levels counter. Any
					    // other state stops after the grade check.
					    if (pSaveLevel.levelState != (int)dcSaveGame.eLevelStates.LEVEL_COMPLETE) {
						    break;
					    }

					    m_vZoneCompletedLevels[sCounter]++;

					    break;
				    }
			    }
		    }
        }
        // Return Trophy level
        public int getLowestGrade (int iZone) {
            // Running maximum that starts at 0, so if all ten grades are -1 the result is 0.
            int vHighestLowest = 0;


            // Covers levels 1 to 10 of the given zone.
            for ( int i= 1; i < 11 ; ++i ) {
                // Builds the level name with a two-digit level number. For zone 3, level 7 gives
                // "project_3_07.phys" and level 10 gives "project_3_10.phys", the same form
                // GetLevelName returns.
                m_pTempString = "project_"+iZone+"_";
                if (i<10) {
                    m_pTempString += "0";
                }
                m_pTempString += i+".phys";

                // The dictionary key comes from hashing that name with elvevioHash.hashValue, the
                // same way the level table is keyed.
                uint vHash = elvevioHash.hashValue(m_pTempString);
                // getLevelGrade goes through UnlockLevel, so a level with no record gets one added
                // with state 0 and grade -1. Calling this method can therefore grow the dictionary
                // and the next Save.
                int vLowest = getLevelGrade(vHash);
                // Keeps the largest numeric grade of the ten. For example, grades -1, 2 and 1 give
                // 2.
                if (vLowest > vHighestLowest) {
                    vHighestLowest = vLowest;
                }
            }
            return vHighestLowest;
        }

        // get the complete zone unlock count based upon the hashtable
        public int getZoneUnlockCount () {
            // Counts the entries in m_vZonesUnlocked, not the zone caches.
            return m_vZonesUnlocked.Count;
        }
        
        public int getZoneScore(int iZone) {
            // Valid zones are 1 to Count. With three cached zones, iZone 3 reads index 2, while
            // iZone 4 or 0 returns 0.
            if (iZone < (m_vZoneScores.Count + 1) && iZone > 0) {
                return m_vZoneScores[iZone-1];
            }
            return 0;
        }

        public int getZoneSGradeCount(int iZone) {
            // Uses the same 1..Count range rule as getZoneScore. The value is only as current as
            // the last calculateScoreInfo call.
            if (iZone < (m_vZoneSGradeCounts.Count + 1) && iZone > 0) {
                return m_vZoneSGradeCounts[iZone-1];
            }
            return 0;
        }

        public int getTotalSGradeCount() {
            int sCounter = 0;
            // Always sums zones 1 to 15. Zones without a cache slot add 0 through the range check
            // in getZoneSGradeCount.
            for (int vCounter=0; vCounter<15; vCounter++) {
                sCounter += getZoneSGradeCount(vCounter+1);
            }
            return sCounter;
        }
        public int getZoneLevelsCompleted (int iZone) {
		    if (iZone < (m_vZoneCompletedLevels.Count + 1) && iZone > 0) {
			    return m_vZoneCompletedLevels[iZone - 1];
		    }

		    return 0;
	    }
        public int getTotalLevelsCompleted () {
            int vCount = 0;
		    // The loop bound is the unlocked-zone count, while each term reads the
		    // completed-levels cache. A zone number past that cache's length adds 0.
		    for (int vCounter=0; vCounter < getZoneUnlockCount(); vCounter++) {
			    vCount += getZoneLevelsCompleted(vCounter+1);
		    }
		    return vCount;
	    }
        public bool getAllLevelsGradeS() {
            // Returns true only when each of the 15 zones has exactly ten S grades. A zone without
            // a cache slot reports 0, so fewer than 15 cached zones always gives false.
            for (int vCounter = 0; vCounter < 15; vCounter++) {
                if (getZoneSGradeCount(vCounter+1) != 10) {
                    return false;
                }
            }
            return true;
        }

#region Get/Set Level Status
//should calculate it by zone
        public bool isLevelCompleted(uint iLevelHash) {
            // Goes through UnlockLevel, so asking about an unknown hash adds a record.
            // LEVEL_FULLCOMPLETE counts as not completed here.
            return UnlockLevel(iLevelHash).levelState == (int)eLevelStates.LEVEL_COMPLETE;
        }
        public int getLevelGrade(uint iLevelHash) {
		    // Has the same side effect of creating a record. A level that has never been graded
		    // reports -1.
		    return UnlockLevel(iLevelHash).levelGrade;
	    }

        /// <summary>
        /// Get-or-create: returns the stored record, or builds one with state 0 (LEVEL_UNLOCKED),
        /// grade -1 and score 0, fills its table fields and stores it. An existing record's state
        /// is never changed here. The object returned is the stored one, so a caller that writes to
        /// it changes the save data directly.
        /// </summary>
        public dcSaveLevel UnlockLevel ( uint iLevelHash ) {
            dcSaveLevel ret=null;

            if (!m_hashLevels.ContainsKey(iLevelHash)) {
                // it doesn't exist then add it to the hashTable
                ret=new dcSaveLevel();
                // For a hash not listed in the table, levelName stays null and zoneId, levelId and
                // nextLevelHash stay 0.
                ret.levelName=GetLevelName(iLevelHash, ref ret.zoneId, ref ret.nextLevelHash, ref ret.levelId);
			    m_hashLevels.Add(iLevelHash, ret);
            }
            else {
                // exists so resume it
                ret=m_hashLevels[iLevelHash];
            }

            return ret;
        }
        /// <summary>
        /// For each zone from 1 to 15, counts the LEVEL_COMPLETE records in that zone and opens the
        /// next zone once the count reaches seven. Every call scans all zones, so one call can open
        /// several zones, and calling it again adds nothing already present. iZoneUnlocked keeps
        /// the value passed in unless a new zone is found; after that it holds the highest such
        /// zone number.
        /// </summary>
        public void UnlockZone ( ref int iZoneUnlocked ) {
		    // Gets the maximum unlock zone count
		    // lookups to see how many zones to unlock.
		    for ( int vCounter=1; vCounter <= 15; vCounter++) {
			    int vLevelCounter=0;
                // The record count is taken again for each zone, so the whole dictionary is walked
                // once per zone.
                int vCount=m_hashLevels.Values.Count;
                for ( int i=0; i < vCount; i++) { 
                    dcSaveLevel pLevel = m_hashLevels.Values.ElementAt(i);
				    if ( pLevel.zoneId == vCounter && pLevel.levelState == (int)eLevelStates.LEVEL_COMPLETE) {
					    vLevelCounter++;
				    }
			    }

			    // Zone 15 has no next zone, so its completions never unlock anything. Example:
			    // seven of zone 1's ten levels at LEVEL_COMPLETE make zone 2 a candidate, while
			    // six do not.
			    if (vLevelCounter >= 7 && vCounter < 15 ) { // at least 7 of that 10 demo unlock
                    bool isAlreadyAdded = false;
                    for ( int j=0; j < m_vZonesUnlocked.Count; j++) {
                        // Zones are matched by number. The list holds uint, and vCounter+1 is
                        // widened for the comparison.
                        if ( vCounter+1 == m_vZonesUnlocked[j]) {
                            isAlreadyAdded = true;
                            break;
                        }
                    }
                    if(!isAlreadyAdded) {
                        // In trial mode only zones up to 2 are added. iZoneUnlocked is set after
                        // this check whether or not the zone was added, so in trial mode
                        // completing zone 2 reports 3 while zone 3 stays out of the list.
                        if ( MainApp.getInstance.IsTrialMode() == false 
						    || ( MainApp.getInstance.IsTrialMode() && (vCounter+1) <= 2 ) ) {
                                // The zone number and its three zero cache slots are appended
                                // together so the caches stay parallel. The next
                                // calculateScoreInfo fills in the real values.
                                m_vZonesUnlocked.Add((uint)(vCounter+1));
						        // yup and the cached score.
						        m_vZoneScores.Add(0);

						        m_vZoneSGradeCounts.Add(0);

						        m_vZoneCompletedLevels.Add(0);
					    }

				        // keep track of which zone got unlocked so that we can send
				        // it back to the app
                        iZoneUnlocked = vCounter+1;
                    }
			    }
		    }
	    }

#endregion
        // Initialise Saving Part
        // Initialise the unlock state menu media such as unlocked menu vid 
        // and zones.
        public void InitSave () {
            // ClearAll runs first, so any loaded records and zones are dropped before zone 1 and
            // its zeroed cache slots are seeded.
            ClearAll();
            // unlock the demo zone
            m_vZonesUnlocked.Add(1);
            m_vZoneScores.Add(0);
            m_vZoneSGradeCounts.Add(0);
            m_vZoneCompletedLevels.Add(0);
            // Resets only the difficulty and the official zone on the shared dcCommon object. Its
            // other settings keep their current values.
            syveTiaManager.getInstance().GetCommon().Difficulty=dcCommon.eDifficulty.DIFFICULTY_CASUAL;
            syveTiaManager.getInstance().GetCommon().CurrentOfficialZone=1;
            m_bTrialVersion=MainApp.getInstance.IsTrialMode();
        }

        /// <summary>
        /// Computes the exact byte count first, because SecureFileIO.createInstance takes the size
        /// up front. It then writes the header, the common settings, the zone lists and the level
        /// records, in the order Load reads them. Example: one unlocked zone, one cached zone and
        /// two records named like "project_1_01.phys" give 4 + 31 + 2 + 5 + 9 + 2 × 42 = 135. If
        /// the file cannot be created, nothing is written.
        /// </summary>
        public void Save(string pFilename) {
            // Get the Number of calculate bytes used to determine memory allocation from a file stream
            uint iSize = 0;
            // Version Information
            iSize += 4;

            // Common
            // (4x7)+1+1+1 => 31
            iSize+=31;
            // Unlocked zones
            iSize+=(uint)m_vZonesUnlocked.Count+1;
            // One count byte plus four bytes for each cached zone score.
            iSize+=(uint)(m_vZoneScores.Count*4+1);
            // Count of how many levels
            iSize+=(uint)(m_hashLevels.Count*4)+1;
            // Level information
            int vCountLevels=(int)m_hashLevels.Values.Count;
            // Adds each record's size through SaveSize; the four-byte keys and the count byte were
            // already counted above.
            for ( int vCounter=0; vCounter < vCountLevels; vCounter++){
                dcSaveLevel pLevel=m_hashLevels.Values.ElementAt(vCounter);
                pLevel.SaveSize ( ref iSize);
            }
            SecureFileIO pFile = SecureFileIO.createInstance ( iSize, pFilename );

            if ( pFile == null) {
                return;//Failed to open or create a player profile
            }

            // The settings written below live on the dcCommon object shared through
            // syveTiaManager. Load writes them back to that same object.
            dcCommon pCommon = syveTiaManager.getInstance().GetCommon();
            // first of all we must write "Version"
            // "VER"
            pFile.writeByte((byte)'V');
            pFile.writeByte((byte)'E');
            pFile.writeByte((byte)'R');

            // "Version Number"
            pFile.writeByte((byte)versionNum);

            // Ok lets write numeric data
            // Common
            pFile.writeInt((uint)pCommon.Difficulty);
            pFile.writeInt ((uint)pCommon.CurrentOfficialZone);
            pFile.writeInt ((uint)pCommon.CurrentOfficialLevelId);

            pFile.writeInt ((uint)pCommon.CurrentCustomZone);
            pFile.writeInt ((uint)pCommon.CurrentCustomLevelId);
                
            // The custom level type takes one byte here and one byte on Load, so its values must
            // fit in 0 to 255.
            pFile.writeByte ((byte)pCommon.CustomLevelType);

            pFile.writeInt ((uint)pCommon.CurrentDownloadZone);
            pFile.writeInt ((uint)pCommon.CurrentDownloadLevelId);

            // These two one-byte flags complete the 31-byte common block: seven four-byte ints,
            // one type byte and the two flags.
            pFile.writeBool ( pCommon.CheatModeUnlocked );
            pFile.writeBool ( m_bTrialVersion );

            // Zone Loops
            // explicit conversion to byte, just so we 're all aware of the potential side affect
            pFile.writeByte ((byte)m_vZonesUnlocked.Count);
            // Each zone number takes one byte, which limits the values that round-trip to 0 to
            // 255.
            for ( int vCounter=0; vCounter < m_vZonesUnlocked.Count; vCounter++) {
                pFile.writeByte ( (byte)m_vZonesUnlocked[vCounter] );
            }

            // Load uses only the count of these scores to size its three caches.
            // calculateScoreInfo then replaces the values with ones rebuilt from the records.
            pFile.writeByte((byte)m_vZoneScores.Count);
            for ( int vCounter=0; vCounter < m_vZoneScores.Count; vCounter++ ) {
                pFile.writeInt ( (uint)m_vZoneScores[vCounter] );
            }

            // Level Loops
            // iterate through
            pFile.writeByte((byte)m_hashLevels.Count);
            // Each record follows its four-byte key. The order comes from dictionary enumeration,
            // and Load does not depend on it.
            foreach (KeyValuePair<uint, dcSaveLevel> item in m_hashLevels) {
                pFile.writeInt(item.Key);
                item.Value.Save(pFile);
            }

            // The file is closed last, and pFile is not used afterward.
            SecureFileIO.close(pFile);
            pFile = null;

        }
        /// <summary>
        /// Returns false only when the file cannot be opened. The current state is left untouched
        /// in that case, because ClearAll runs after the check. A wrong header or an unrecognised
        /// version resets everything to the InitSave defaults and still returns true. On every
        /// opened path the current custom and download zone settings are checked against
        /// ZoneManager at the end.
        /// </summary>
        public bool Load(string pFilename) {
            // Open the file with memory management
            SecureFileIO pFile = SecureFileIO.createInstance ( pFilename );

            if ( pFile == null ) {
                return false;
            }

            // From here on the previous records, zones, caches and totals are gone, whether or not
            // the rest of the file can be used.
            ClearAll();

            // Get pointer references so we can update content

            dcCommon pCommon = syveTiaManager.getInstance().GetCommon();




            // "VER" header
            if ( pFile.readByte () == (byte)'V' &&  
			    pFile.readByte () == (byte)'E' && 
			    pFile.readByte () == (byte)'R'  ) 
            {
                // Versions 2 to 6 are accepted. Each later version adds fields, which are read
                // below under version checks.
                byte iVersion = pFile.readByte ();
                if ( iVersion == 6
				    || iVersion == 2
                    || iVersion == 3
                    || iVersion == 4
                    || iVersion == 5
				   ) {
                        // Common
                        pCommon.Difficulty = (dcCommon.eDifficulty)pFile.readInt ();
                        // A version 2 file holds only the difficulty and the official zone before
                        // its zone lists. Any field the file lacks keeps the value dcCommon
                        // already has.
                        pCommon.CurrentOfficialZone = (int)pFile.readInt ();


                        if (MainApp.getInstance.IsTrialMode()) {
                            // In trial mode the stored official zone is capped at 2, so for
                            // example 5 becomes 2.
                            pCommon.CurrentOfficialZone = Math.Min(pCommon.CurrentOfficialZone, 2);
                        }

                        if (iVersion>=4) {
                            // Version 4 adds the official level id and the custom zone and level.
                            pCommon.CurrentOfficialLevelId = (int)pFile.readInt ();
                            pCommon.CurrentCustomZone = (int)pFile.readInt ();
                            pCommon.CurrentCustomLevelId = (int)pFile.readInt ();
                        }
                        if (iVersion>4) {
                            // Version 5 and later add the custom level type and the download zone
                            // and level.
                            pCommon.CustomLevelType = (dcCommon.eLevelType)pFile.readByte ();
                            pCommon.CurrentDownloadZone = (int)pFile.readInt ();
                            pCommon.CurrentDownloadLevelId = (int)pFile.readInt ();
                        }
                        if (iVersion!=2) {
                            // The cheat flag exists from version 3 on, so version 2 files skip it.
                            pCommon.CheatModeUnlocked = pFile.readBool ();
                        }
                        if (iVersion>5) {
                            // Only version 6 stores the trial flag.
                            m_bTrialVersion=pFile.readBool();
                        }

                        // Unlocked zones

                        int nCount = pFile.readByte ();
                        // Zone numbers are read one byte each, in stored order.
                        for ( int i=0; i < nCount; i ++) {
                            m_vZonesUnlocked.Add ( pFile.readByte() );
                        }
                        // Zone Scores
                        nCount = pFile.readByte ();
                        // Each stored score also opens a zero slot in the S-grade and completed
                        // caches. This keeps the three lists the same length, which
                        // calculateScoreInfo needs.
                        for ( int i=0; i < nCount; i ++) {
                            m_vZoneScores.Add ( (int)pFile.readInt ());
                            m_vZoneSGradeCounts.Add(0);
                            m_vZoneCompletedLevels.Add(0);
                        }

                        dcSaveLevel pSaveLevel = null;
                        // Levels
                        nCount =(int) pFile.readByte();
                        uint vHash;
                        // Reads the key, then the record, in the order Save wrote them.
                        // Dictionary.Add throws on a repeated key, but a file written by Save has
                        // unique keys because they came from a dictionary.
                        for ( int i=0; i < nCount; i ++) {
                            vHash = pFile.readInt ();
                            pSaveLevel = new dcSaveLevel();
                            pSaveLevel.Load(pFile);
                            m_hashLevels.Add(vHash,pSaveLevel);
                        }
                        //Calculate the accumulative info
                        calculateScoreInfo();

                    // A save written in trial mode and loaded outside it clears the trial flag,
                    // runs UnlockZone so zones held back by the trial limit can open, and awards
                    // the trial achievements. The zone number UnlockZone reports is thrown away.
                    // Because the flag is cleared, this happens once per file, provided the save
                    // is written again.
                    if (m_bTrialVersion==true && !MainApp.getInstance.IsTrialMode()) {
                        m_bTrialVersion=false;
                        int dInt=0;
                        UnlockZone(ref dInt);
                        syveTiaManager.getInstance().getAchievementMgr().AwardTrialAchievements();
                    }

                    } else {

                        //We could not recognise the version so just pump in some
                        //defaults
                        InitSave ();
                }
            } else {
                //Corupt file so just pump in some defaults
                InitSave ();
            }

            // Reached on every path that opened the file, including both fallbacks to the
            // defaults.
            SecureFileIO.close ( pFile );

            // Resolve Cache Checks
            // custom zone
            dcCustomZone pCustomZone = syveTiaManager.getInstance().ZoneManager.getCustomZone ( pCommon.CurrentCustomZone-1,  dcCustomZone.eZoneType.ZONE_TYPE_CUSTOM );
            if ( pCustomZone == null ) 
            {
                pCommon.CurrentCustomZone = 1;
                pCommon.CurrentCustomLevelId = 1;
            }
  
            // download zone
            pCustomZone = syveTiaManager.getInstance().ZoneManager.getCustomZone ( pCommon.CurrentDownloadZone , dcCustomZone.eZoneType.ZONE_TYPE_DOWNLOADED );
            if ( pCustomZone == null ) 
            {
                pCommon.CurrentDownloadZone = 0;
                pCommon.CurrentDownloadLevelId = 1;
            }

            // Also reached after the InitSave fallbacks, so true means the file was opened, not
            // that its data was used.
            return true;

        }
        /// <summary>
        /// A fixed table that maps a level key to its file name, zone number and level id, and to
        /// the key of the following level. The ref values are written only when a case matches;
        /// otherwise they keep the caller's values and null is returned. The cases are grouped zone
        /// by zone, ten per zone, from zone 1 to zone 15.
        /// </summary>
        private string GetLevelName ( uint iLevelHash , ref int iZoneId , ref uint nextLevelHash , ref int levelId ) {
            string pRet=null;

            switch (iLevelHash){
                // << Zone 1 >>
                case 3808411833U:{
                    // Example: this key gives "project_1_01.phys", zone 1, level 1, and next
                    // points at the case for "project_1_02.phys".
                    pRet = "project_1_01.phys";
                    iZoneId = 1;
                    nextLevelHash = 570409082U;
                    levelId = 1;
                    break;
                }
                case 570409082U:{
                    pRet = "project_1_02.phys";
                    iZoneId = 1;
                    nextLevelHash = 1627373627U;
                    levelId = 2;
                    break;
                }
                case 1627373627U:{
                    pRet = "project_1_03.phys";
                    iZoneId = 1;
                    nextLevelHash = 2818556412U;
                    levelId = 3;
                    break;
                }
                case 2818556412U:{
                    pRet = "project_1_04.phys";
                    iZoneId = 1;
                    nextLevelHash = 3875520957U;
                    levelId = 4;
                    break;
                }
                case 3875520957U:{
                    pRet = "project_1_05.phys";
                    iZoneId = 1;
                    nextLevelHash = 637518206U;
                    levelId = 5;
                    break;
                }
                case 637518206U:{
                    pRet = "project_1_06.phys";
                    iZoneId = 1;
                    nextLevelHash = 1694482751U;
                    levelId = 6;
                    break;
                }
                case 1694482751U:{
                    pRet = "project_1_07.phys";
                    iZoneId = 1;
                    nextLevelHash = 2885665520U;
                    levelId = 7;
                    break;
                }
                case 2885665520U:{
                    pRet = "project_1_08.phys";
                    iZoneId = 1;
                    nextLevelHash = 3942630065U;
                    levelId = 8;
                    break;
                }
                case 3942630065U:{
                    pRet = "project_1_09.phys";
                    iZoneId = 1;
                    nextLevelHash = 2734674169U;
                    levelId = 9;
                    break;
                }
                case 2734674169U:{
                    pRet = "project_1_10.phys";
                    iZoneId = 1;
                    // The tenth level's next key is the first case of zone 2, so the chain crosses
                    // from one zone into the next.
                    nextLevelHash = 3808411834U;
                    levelId = 10;
                    break;
                }
                // << Zone 2 >>
                case 3808411834U:{
                    // Zone 2 follows the same pattern: levels 1 to 10 in order, each linked to the
                    // next.
                    pRet = "project_2_01.phys";
                    iZoneId = 2;
                    nextLevelHash = 570409081U;
                    levelId = 1;
                    break;
                }
                case 570409081U:{
                    pRet = "project_2_02.phys";
                    iZoneId = 2;
                    nextLevelHash = 1627373624U;
                    levelId = 2;
                    break;
                }
                case 1627373624U:{
                    pRet = "project_2_03.phys";
                    iZoneId = 2;
                    nextLevelHash = 2818556415U;
                    levelId = 3;
                    break;
                }
                case 2818556415U:{
                    pRet = "project_2_04.phys";
                    iZoneId = 2;
                    nextLevelHash = 3875520958U;
                    levelId = 4;
                    break;
                }
                case 3875520958U:{
                    pRet = "project_2_05.phys";
                    iZoneId = 2;
                    nextLevelHash = 637518205U;
                    levelId = 5;
                    break;
                }
                case 637518205U:{
                    pRet = "project_2_06.phys";
                    iZoneId = 2;
                    nextLevelHash = 1694482748U;
                    levelId = 6;
                    break;
                }
                case 1694482748U:{
                    pRet = "project_2_07.phys";
                    iZoneId = 2;
                    nextLevelHash = 2885665523U;
                    levelId = 7;
                    break;
                }
                case 2885665523U:{
                    pRet = "project_2_08.phys";
                    iZoneId = 2;
                    nextLevelHash = 3942630066U;
                    levelId = 8;
                    break;
                }
                case 3942630066U:{
                    pRet = "project_2_09.phys";
                    iZoneId = 2;
                    nextLevelHash = 2734674170U;
                    levelId = 9;
                    break;
                }
                case 2734674170U:{
                    pRet = "project_2_10.phys";
                    iZoneId = 2;
                    nextLevelHash = 3808411835U;
                    levelId = 10;
                    break;
                }
                // << Zone 3 >>
                case 3808411835U:{
                    pRet = "project_3_01.phys";
                    iZoneId = 3;
                    nextLevelHash = 570409080U;
                    levelId = 1;
                    break;
                }
                case 570409080U:{
                    pRet = "project_3_02.phys";
                    iZoneId = 3;
                    nextLevelHash = 1627373625U;
                    levelId = 2;
                    break;
                }
                case 1627373625U:{
                    pRet = "project_3_03.phys";
                    iZoneId = 3;
                    nextLevelHash = 2818556414U;
                    levelId = 3;
                    break;
                }
                case 2818556414U:{
                    pRet = "project_3_04.phys";
                    iZoneId = 3;
                    nextLevelHash = 3875520959U;
                    levelId = 4;
                    break;
                }
                case 3875520959U:{
                    pRet = "project_3_05.phys";
                    iZoneId = 3;
                    nextLevelHash = 637518204U;
                    levelId = 5;
                    break;
                }
                case 637518204U:{
                    pRet = "project_3_06.phys";
                    iZoneId = 3;
                    nextLevelHash = 1694482749U;
                    levelId = 6;
                    break;
                }
                case 1694482749U:{
                    pRet = "project_3_07.phys";
                    iZoneId = 3;
                    nextLevelHash = 2885665522U;
                    levelId = 7;
                    break;
                }
                case 2885665522U:{
                    pRet = "project_3_08.phys";
                    iZoneId = 3;
                    nextLevelHash = 3942630067U;
                    levelId = 8;
                    break;
                }
                case 3942630067U:{
                    pRet = "project_3_09.phys";
                    iZoneId = 3;
                    nextLevelHash = 2734674171U;
                    levelId = 9;
                    break;
                }
                case 2734674171U:{
                    pRet = "project_3_10.phys";
                    iZoneId = 3;
                    nextLevelHash = 3808411836U;
                    levelId = 10;
                    break;
                }
                // << Zone 4 >>
                case 3808411836U:{
                    pRet = "project_4_01.phys";
                    iZoneId = 4;
                    nextLevelHash = 570409087U;
                    levelId = 1;
                    break;
                }
                case 570409087U:{
                    pRet = "project_4_02.phys";
                    iZoneId = 4;
                    nextLevelHash = 1627373630U;
                    levelId = 2;
                    break;
                }
                case 1627373630U:{
                    pRet = "project_4_03.phys";
                    iZoneId = 4;
                    nextLevelHash = 2818556409U;
                    levelId = 3;
                    break;
                }
                case 2818556409U:{
                    pRet = "project_4_04.phys";
                    iZoneId = 4;
                    nextLevelHash = 3875520952U;
                    levelId = 4;
                    break;
                }
                case 3875520952U:{
                    pRet = "project_4_05.phys";
                    iZoneId = 4;
                    nextLevelHash = 637518203U;
                    levelId = 5;
                    break;
                }
                case 637518203U:{
                    pRet = "project_4_06.phys";
                    iZoneId = 4;
                    nextLevelHash = 1694482746U;
                    levelId = 6;
                    break;
                }
                case 1694482746U:{
                    pRet = "project_4_07.phys";
                    iZoneId = 4;
                    nextLevelHash = 2885665525U;
                    levelId = 7;
                    break;
                }
                case 2885665525U:{
                    pRet = "project_4_08.phys";
                    iZoneId = 4;
                    nextLevelHash = 3942630068U;
                    levelId = 8;
                    break;
                }
                case 3942630068U:{
                    pRet = "project_4_09.phys";
                    iZoneId = 4;
                    nextLevelHash = 2734674172U;
                    levelId = 9;
                    break;
                }
                case 2734674172U:{
                    pRet = "project_4_10.phys";
                    iZoneId = 4;
                    nextLevelHash = 3808411837U;
                    levelId = 10;
                    break;
                }
                // << Zone 5 >>
                case 3808411837U:{
                    pRet = "project_5_01.phys";
                    iZoneId = 5;
                    nextLevelHash = 570409086U;
                    levelId = 1;
                    break;
                }
                case 570409086U:{
                    pRet = "project_5_02.phys";
                    iZoneId = 5;
                    nextLevelHash = 1627373631U;
                    levelId = 2;
                    break;
                }
                case 1627373631U:{
                    pRet = "project_5_03.phys";
                    iZoneId = 5;
                    nextLevelHash = 2818556408U;
                    levelId = 3;
                    break;
                }
                case 2818556408U:{
                    pRet = "project_5_04.phys";
                    iZoneId = 5;
                    nextLevelHash = 3875520953U;
                    levelId = 4;
                    break;
                }
                case 3875520953U:{
                    pRet = "project_5_05.phys";
                    iZoneId = 5;
                    nextLevelHash = 637518202U;
                    levelId = 5;
                    break;
                }
                case 637518202U:{
                    pRet = "project_5_06.phys";
                    iZoneId = 5;
                    nextLevelHash = 1694482747U;
                    levelId = 6;
                    break;
                }
                case 1694482747U:{
                    pRet = "project_5_07.phys";
                    iZoneId = 5;
                    nextLevelHash = 2885665524U;
                    levelId = 7;
                    break;
                }
                case 2885665524U:{
                    pRet = "project_5_08.phys";
                    iZoneId = 5;
                    nextLevelHash = 3942630069U;
                    levelId = 8;
                    break;
                }
                case 3942630069U:{
                    pRet = "project_5_09.phys";
                    iZoneId = 5;
                    nextLevelHash = 2734674173U;
                    levelId = 9;
                    break;
                }
                case 2734674173U:{
                    pRet = "project_5_10.phys";
                    iZoneId = 5;
                    nextLevelHash = 3808411838U;
                    levelId = 10;
                    break;
                }
                // << Zone 6 >>
                case 3808411838U:{
                    pRet = "project_6_01.phys";
                    iZoneId = 6;
                    nextLevelHash = 570409085U;
                    levelId = 1;
                    break;
                }
                case 570409085U:{
                    pRet = "project_6_02.phys";
                    iZoneId = 6;
                    nextLevelHash = 1627373628U;
                    levelId = 2;
                    break;
                }
                case 1627373628U:{
                    pRet = "project_6_03.phys";
                    iZoneId = 6;
                    nextLevelHash = 2818556411U;
                    levelId = 3;
                    break;
                }
                case 2818556411U:{
                    pRet = "project_6_04.phys";
                    iZoneId = 6;
                    nextLevelHash = 3875520954U;
                    levelId = 4;
                    break;
                }
                case 3875520954U:{
                    pRet = "project_6_05.phys";
                    iZoneId = 6;
                    nextLevelHash = 637518201U;
                    levelId = 5;
                    break;
                }
                case 637518201U:{
                    pRet = "project_6_06.phys";
                    iZoneId = 6;
                    nextLevelHash = 1694482744U;
                    levelId = 6;
                    break;
                }
                case 1694482744U:{
                    pRet = "project_6_07.phys";
                    iZoneId = 6;
                    nextLevelHash = 2885665527U;
                    levelId = 7;
                    break;
                }
                case 2885665527U:{
                    pRet = "project_6_08.phys";
                    iZoneId = 6;
                    nextLevelHash = 3942630070U;
                    levelId = 8;
                    break;
                }
                case 3942630070U:{
                    pRet = "project_6_09.phys";
                    iZoneId = 6;
                    nextLevelHash = 2734674174U;
                    levelId = 9;
                    break;
                }
                case 2734674174U:{
                    pRet = "project_6_10.phys";
                    iZoneId = 6;
                    nextLevelHash = 3808411839U;
                    levelId = 10;
                    break;
                }
                // << Zone 7 >>
                case 3808411839U:{
                    pRet = "project_7_01.phys";
                    iZoneId = 7;
                    nextLevelHash = 570409084U;
                    levelId = 1;
                    break;
                }
                case 570409084U:{
                    pRet = "project_7_02.phys";
                    iZoneId = 7;
                    nextLevelHash = 1627373629U;
                    levelId = 2;
                    break;
                }
                case 1627373629U:{
                    pRet = "project_7_03.phys";
                    iZoneId = 7;
                    nextLevelHash = 2818556410U;
                    levelId = 3;
                    break;
                }
                case 2818556410U:{
                    pRet = "project_7_04.phys";
                    iZoneId = 7;
                    nextLevelHash = 3875520955U;
                    levelId = 4;
                    break;
                }
                case 3875520955U:{
                    pRet = "project_7_05.phys";
                    iZoneId = 7;
                    nextLevelHash = 637518200U;
                    levelId = 5;
                    break;
                }
                case 637518200U:{
                    pRet = "project_7_06.phys";
                    iZoneId = 7;
                    nextLevelHash = 1694482745U;
                    levelId = 6;
                    break;
                }
                case 1694482745U:{
                    pRet = "project_7_07.phys";
                    iZoneId = 7;
                    nextLevelHash = 2885665526U;
                    levelId = 7;
                    break;
                }
                case 2885665526U:{
                    pRet = "project_7_08.phys";
                    iZoneId = 7;
                    nextLevelHash = 3942630071U;
                    levelId = 8;
                    break;
                }
                case 3942630071U:{
                    pRet = "project_7_09.phys";
                    iZoneId = 7;
                    nextLevelHash = 2734674175U;
                    levelId = 9;
                    break;
                }
                case 2734674175U:{
                    pRet = "project_7_10.phys";
                    iZoneId = 7;
                    nextLevelHash = 3808411824U;
                    levelId = 10;
                    break;
                }
                // << Zone 8 >>
                case 3808411824U:{
                    pRet = "project_8_01.phys";
                    iZoneId = 8;
                    nextLevelHash = 570409075U;
                    levelId = 1;
                    break;
                }
                case 570409075U:{
                    pRet = "project_8_02.phys";
                    iZoneId = 8;
                    nextLevelHash = 1627373618U;
                    levelId = 2;
                    break;
                }
                case 1627373618U:{
                    pRet = "project_8_03.phys";
                    iZoneId = 8;
                    nextLevelHash = 2818556405U;
                    levelId = 3;
                    break;
                }
                case 2818556405U:{
                    pRet = "project_8_04.phys";
                    iZoneId = 8;
                    nextLevelHash = 3875520948U;
                    levelId = 4;
                    break;
                }
                case 3875520948U:{
                    pRet = "project_8_05.phys";
                    iZoneId = 8;
                    nextLevelHash = 637518199U;
                    levelId = 5;
                    break;
                }
                case 637518199U:{
                    pRet = "project_8_06.phys";
                    iZoneId = 8;
                    nextLevelHash = 1694482742U;
                    levelId = 6;
                    break;
                }
                case 1694482742U:{
                    pRet = "project_8_07.phys";
                    iZoneId = 8;
                    nextLevelHash = 2885665529U;
                    levelId = 7;
                    break;
                }
                case 2885665529U:{
                    pRet = "project_8_08.phys";
                    iZoneId = 8;
                    nextLevelHash = 3942630072U;
                    levelId = 8;
                    break;
                }
                case 3942630072U:{
                    pRet = "project_8_09.phys";
                    iZoneId = 8;
                    nextLevelHash = 2734674160U;
                    levelId = 9;
                    break;
                }
                case 2734674160U:{
                    pRet = "project_8_10.phys";
                    iZoneId = 8;
                    nextLevelHash = 3808411825U;
                    levelId = 10;
                    break;
                }
                // << Zone 9 >>
                case 3808411825U:{
                    pRet = "project_9_01.phys";
                    iZoneId = 9;
                    nextLevelHash = 570409074U;
                    levelId = 1;
                    break;
                }
                case 570409074U:{
                    pRet = "project_9_02.phys";
                    iZoneId = 9;
                    nextLevelHash = 1627373619U;
                    levelId = 2;
                    break;
                }
                case 1627373619U:{
                    pRet = "project_9_03.phys";
                    iZoneId = 9;
                    nextLevelHash = 2818556404U;
                    levelId = 3;
                    break;
                }
                case 2818556404U:{
                    pRet = "project_9_04.phys";
                    iZoneId = 9;
                    nextLevelHash = 3875520949U;
                    levelId = 4;
                    break;
                }
                case 3875520949U:{
                    pRet = "project_9_05.phys";
                    iZoneId = 9;
                    nextLevelHash = 637518198U;
                    levelId = 5;
                    break;
                }
                case 637518198U:{
                    pRet = "project_9_06.phys";
                    iZoneId = 9;
                    nextLevelHash = 1694482743U;
                    levelId = 6;
                    break;
                }
                case 1694482743U:{
                    pRet = "project_9_07.phys";
                    iZoneId = 9;
                    nextLevelHash = 2885665528U;
                    levelId = 7;
                    break;
                }
                case 2885665528U:{
                    pRet = "project_9_08.phys";
                    iZoneId = 9;
                    nextLevelHash = 3942630073U;
                    levelId = 8;
                    break;
                }
                case 3942630073U:{
                    pRet = "project_9_09.phys";
                    iZoneId = 9;
                    nextLevelHash = 2734674161U;
                    levelId = 9;
                    break;
                }
                case 2734674161U:{
                    pRet = "project_9_10.phys";
                    iZoneId = 9;
                    // Zone 9's tenth level links to the first case of zone 10, which continues the
                    // chain.
                    nextLevelHash = 1943373385U;
                    levelId = 10;
                    break;
                }
                // << Zone 10 >>
                case 1943373385U:{
                    // From zone 10 on, names use a two-digit zone number, such as
                    // "project_10_01.phys".
                    pRet = "project_10_01.phys";
                    iZoneId = 10;
                    nextLevelHash = 2966783626U;
                    levelId = 1;
                    break;
                }
                case 2966783626U:{
                    pRet = "project_10_02.phys";
                    iZoneId = 10;
                    nextLevelHash = 4057302731U;
                    levelId = 2;
                    break;
                }
                case 4057302731U:{
                    pRet = "project_10_03.phys";
                    iZoneId = 10;
                    nextLevelHash = 919963404U;
                    levelId = 3;
                    break;
                }
                case 919963404U:{
                    pRet = "project_10_04.phys";
                    iZoneId = 10;
                    nextLevelHash = 2010482509U;
                    levelId = 4;
                    break;
                }
                case 2010482509U:{
                    pRet = "project_10_05.phys";
                    iZoneId = 10;
                    nextLevelHash = 3033892750U;
                    levelId = 5;
                    break;
                }
                case 3033892750U:{
                    pRet = "project_10_06.phys";
                    iZoneId = 10;
                    nextLevelHash = 4124411855U;
                    levelId = 6;
                    break;
                }
                case 4124411855U:{
                    pRet = "project_10_07.phys";
                    iZoneId = 10;
                    nextLevelHash = 987071488U;
                    levelId = 7;
                    break;
                }
                case 987071488U:{
                    pRet = "project_10_08.phys";
                    iZoneId = 10;
                    nextLevelHash = 2077590593U;
                    levelId = 8;
                    break;
                }
                case 2077590593U:{
                    pRet = "project_10_09.phys";
                    iZoneId = 10;
                    nextLevelHash = 869635593U;
                    levelId = 9;
                    break;
                }
                case 869635593U:{
                    pRet = "project_10_10.phys";
                    iZoneId = 10;
                    nextLevelHash = 1943373384U;
                    levelId = 10;
                    break;
                }
                // << Zone 11 >>
                case 1943373384U:{
                    pRet = "project_11_01.phys";
                    iZoneId = 11;
                    nextLevelHash = 2966783627U;
                    levelId = 1;
                    break;
                }
                case 2966783627U:{
                    pRet = "project_11_02.phys";
                    iZoneId = 11;
                    nextLevelHash = 4057302730U;
                    levelId = 2;
                    break;
                }
                case 4057302730U:{
                    pRet = "project_11_03.phys";
                    iZoneId = 11;
                    nextLevelHash = 919963405U;
                    levelId = 3;
                    break;
                }
                case 919963405U:{
                    pRet = "project_11_04.phys";
                    iZoneId = 11;
                    nextLevelHash = 2010482508U;
                    levelId = 4;
                    break;
                }
                case 2010482508U:{
                    pRet = "project_11_05.phys";
                    iZoneId = 11;
                    nextLevelHash = 3033892751U;
                    levelId = 5;
                    break;
                }
                case 3033892751U:{
                    pRet = "project_11_06.phys";
                    iZoneId = 11;
                    nextLevelHash = 4124411854U;
                    levelId = 6;
                    break;
                }
                case 4124411854U:{
                    pRet = "project_11_07.phys";
                    iZoneId = 11;
                    nextLevelHash = 987071489U;
                    levelId = 7;
                    break;
                }
                case 987071489U:{
                    pRet = "project_11_08.phys";
                    iZoneId = 11;
                    nextLevelHash = 2077590592U;
                    levelId = 8;
                    break;
                }
                case 2077590592U:{
                    pRet = "project_11_09.phys";
                    iZoneId = 11;
                    nextLevelHash = 869635592U;
                    levelId = 9;
                    break;
                }
                case 869635592U:{
                    pRet = "project_11_10.phys";
                    iZoneId = 11;
                    nextLevelHash = 1943373387U;
                    levelId = 10;
                    break;
                }
                // << Zone 12 >>
                case 1943373387U:{
                    pRet = "project_12_01.phys";
                    iZoneId = 12;
                    nextLevelHash = 2966783624U;
                    levelId = 1;
                    break;
                }
                case 2966783624U:{
                    pRet = "project_12_02.phys";
                    iZoneId = 12;
                    nextLevelHash = 4057302729U;
                    levelId = 2;
                    break;
                }
                case 4057302729U:{
                    pRet = "project_12_03.phys";
                    iZoneId = 12;
                    nextLevelHash = 919963406U;
                    levelId = 3;
                    break;
                }
                case 919963406U:{
                    pRet = "project_12_04.phys";
                    iZoneId = 12;
                    nextLevelHash = 2010482511U;
                    levelId = 4;
                    break;
                }
                case 2010482511U:{
                    pRet = "project_12_05.phys";
                    iZoneId = 12;
                    nextLevelHash = 3033892748U;
                    levelId = 5;
                    break;
                }
                case 3033892748U:{
                    pRet = "project_12_06.phys";
                    iZoneId = 12;
                    nextLevelHash = 4124411853U;
                    levelId = 6;
                    break;
                }
                case 4124411853U:{
                    pRet = "project_12_07.phys";
                    iZoneId = 12;
                    nextLevelHash = 987071490U;
                    levelId = 7;
                    break;
                }
                case 987071490U:{
                    pRet = "project_12_08.phys";
                    iZoneId = 12;
                    nextLevelHash = 2077590595U;
                    levelId = 8;
                    break;
                }
                case 2077590595U:{
                    pRet = "project_12_09.phys";
                    iZoneId = 12;
                    nextLevelHash = 869635595U;
                    levelId = 9;
                    break;
                }
                case 869635595U:{
                    pRet = "project_12_10.phys";
                    iZoneId = 12;
                    nextLevelHash = 1943373386U;
                    levelId = 10;
                    break;
                }
                // << Zone 13 >>
                case 1943373386U:{
                    pRet = "project_13_01.phys";
                    iZoneId = 13;
                    nextLevelHash = 2966783625U;
                    levelId = 1;
                    break;
                }
                case 2966783625U:{
                    pRet = "project_13_02.phys";
                    iZoneId = 13;
                    nextLevelHash = 4057302728U;
                    levelId = 2;
                    break;
                }
                case 4057302728U:{
                    pRet = "project_13_03.phys";
                    iZoneId = 13;
                    nextLevelHash = 919963407U;
                    levelId = 3;
                    break;
                }
                case 919963407U:{
                    pRet = "project_13_04.phys";
                    iZoneId = 13;
                    nextLevelHash = 2010482510U;
                    levelId = 4;
                    break;
                }
                case 2010482510U:{
                    pRet = "project_13_05.phys";
                    iZoneId = 13;
                    nextLevelHash = 3033892749U;
                    levelId = 5;
                    break;
                }
                case 3033892749U:{
                    pRet = "project_13_06.phys";
                    iZoneId = 13;
                    nextLevelHash = 4124411852U;
                    levelId = 6;
                    break;
                }
                case 4124411852U:{
                    pRet = "project_13_07.phys";
                    iZoneId = 13;
                    nextLevelHash = 987071491U;
                    levelId = 7;
                    break;
                }
                case 987071491U:{
                    pRet = "project_13_08.phys";
                    iZoneId = 13;
                    nextLevelHash = 2077590594U;
                    levelId = 8;
                    break;
                }
                case 2077590594U:{
                    pRet = "project_13_09.phys";
                    iZoneId = 13;
                    nextLevelHash = 869635594U;
                    levelId = 9;
                    break;
                }
                case 869635594U:{
                    pRet = "project_13_10.phys";
                    iZoneId = 13;
                    nextLevelHash = 1943373389U;
                    levelId = 10;
                    break;
                }
                // << Zone 14 >>
                case 1943373389U:{
                    pRet = "project_14_01.phys";
                    iZoneId = 14;
                    nextLevelHash = 2966783630U;
                    levelId = 1;
                    break;
                }
                case 2966783630U:{
                    pRet = "project_14_02.phys";
                    iZoneId = 14;
                    nextLevelHash = 4057302735U;
                    levelId = 2;
                    break;
                }
                case 4057302735U:{
                    pRet = "project_14_03.phys";
                    iZoneId = 14;
                    nextLevelHash = 919963400U;
                    levelId = 3;
                    break;
                }
                case 919963400U:{
                    pRet = "project_14_04.phys";
                    iZoneId = 14;
                    nextLevelHash = 2010482505U;
                    levelId = 4;
                    break;
                }
                case 2010482505U:{
                    pRet = "project_14_05.phys";
                    iZoneId = 14;
                    nextLevelHash = 3033892746U;
                    levelId = 5;
                    break;
                }
                case 3033892746U:{
                    pRet = "project_14_06.phys";
                    iZoneId = 14;
                    nextLevelHash = 4124411851U;
                    levelId = 6;
                    break;
                }
                case 4124411851U:{
                    pRet = "project_14_07.phys";
                    iZoneId = 14;
                    nextLevelHash = 987071492U;
                    levelId = 7;
                    break;
                }
                case 987071492U:{
                    pRet = "project_14_08.phys";
                    iZoneId = 14;
                    nextLevelHash = 2077590597U;
                    levelId = 8;
                    break;
                }
                case 2077590597U:{
                    pRet = "project_14_09.phys";
                    iZoneId = 14;
                    nextLevelHash = 869635597U;
                    levelId = 9;
                    break;
                }
                case 869635597U:{
                    pRet = "project_14_10.phys";
                    iZoneId = 14;
                    nextLevelHash = 1943373388U;
                    levelId = 10;
                    break;
                }
                // << Zone 15 >>
                case 1943373388U:{
                    pRet = "project_15_01.phys";
                    iZoneId = 15;
                    nextLevelHash = 2966783631U;
                    levelId = 1;
                    break;
                }
                case 2966783631U:{
                    pRet = "project_15_02.phys";
                    iZoneId = 15;
                    nextLevelHash = 4057302734U;
                    levelId = 2;
                    break;
                }
                case 4057302734U:{
                    pRet = "project_15_03.phys";
                    iZoneId = 15;
                    nextLevelHash = 919963401U;
                    levelId = 3;
                    break;
                }
                case 919963401U:{
                    pRet = "project_15_04.phys";
                    iZoneId = 15;
                    nextLevelHash = 2010482504U;
                    levelId = 4;
                    break;
                }
                case 2010482504U:{
                    pRet = "project_15_05.phys";
                    iZoneId = 15;
                    nextLevelHash = 3033892747U;
                    levelId = 5;
                    break;
                }
                case 3033892747U:{
                    pRet = "project_15_06.phys";
                    iZoneId = 15;
                    nextLevelHash = 4124411850U;
                    levelId = 6;
                    break;
                }
                case 4124411850U:{
                    pRet = "project_15_07.phys";
                    iZoneId = 15;
                    nextLevelHash = 987071493U;
                    levelId = 7;
                    break;
                }
                case 987071493U:{
                    pRet = "project_15_08.phys";
                    iZoneId = 15;
                    nextLevelHash = 2077590596U;
                    levelId = 8;
                    break;
                }
                case 2077590596U:{
                    pRet = "project_15_09.phys";
                    iZoneId = 15;
                    nextLevelHash = 869635596U;
                    levelId = 9;
                    break;
                }
                case 869635596U:{
                    pRet = "project_15_10.phys";
                    iZoneId = 15;
                    // This next key matches no case in the table, so UnlockLevel on it would
                    // create a record with a null name and zone 0.
                    nextLevelHash = 1943373391U;
                    levelId = 10;
                    break;
                }
            }
            // Null when no case matched.
            return pRet;
        }
        /// <summary>
        /// Goes through every record. Once a level has left LEVEL_UNLOCKED it hides the graphics
        /// found for name + ".unlock", and it shows the ".complete" or ".fullComplete" set that
        /// matches the state. rGraphics is a buffer owned by the caller that GetGraphicObjects
        /// fills and each record reuses. The graphics come from PhysicsView's m_pCurrentLevel,
        /// which must be set.
        /// </summary>
        private void LevelUnlockLevels( List<itlRenderObject> rGraphics ) 
        {
            int HashCount = m_hashLevels.Values.Count;

		    itlPhysicsLevel pCurrentObject = PhysicsView.getInstance().m_pCurrentLevel;

            dcSaveGame.dcSaveLevel pLevel=null;

		    for ( int vI = 0; vI != HashCount; vI++ ) 
            {
                pLevel=m_hashLevels.Values.ElementAt (vI);
			    // The buffer is emptied at the start of each record.
			    rGraphics.Clear();

                string str=pLevel.levelName;
			    // Any state other than 0 passes this test, so both completed states hide the
			    // unlock graphics. A null levelName concatenates as empty, which leaves just the
			    // suffix.
			    if ( pLevel.levelState != (int)dcSaveGame.eLevelStates.LEVEL_UNLOCKED ) { //// Additional unlock stuff ////

				    // Unlocked
				    str+=".unlock";

                    // Graphics are looked up by hashing the suffixed name with the same hash used
                    // for level keys.
                    uint vHash=elvevioHash.hashValue ( str );
                    pCurrentObject.GetGraphicObjects (vHash, ref rGraphics);
				    for ( int vCounter=0; vCounter < rGraphics.Count; vCounter++){
                        rGraphics[vCounter].CommandNotVisible ();
				    }
			    }
                str=null;
                str=pLevel.levelName;
                // LEVEL_COMPLETE and LEVEL_FULLCOMPLETE each show their own suffixed set, and a
                // level still at state 0 shows neither.
                if ( pLevel.levelState == (int)dcSaveGame.eLevelStates.LEVEL_COMPLETE )
                {
                    //// Additional complete stuff ////

                    // Completed
                    str +=".complete";
                    uint vHash = elvevioHash.hashValue ( str );
                    pCurrentObject.GetGraphicObjects ( vHash, ref rGraphics );
                    for ( int vCounter = 0; vCounter < rGraphics.Count; vCounter++ ) {
                        rGraphics[vCounter].CommandVisible ();
                    }

                }
                else if ( pLevel.levelState == (int)dcSaveGame.eLevelStates.LEVEL_FULLCOMPLETE )
                {
                    //// Additional complete stuff ////

                    // Completed
                    str += ".fullComplete";
                    uint vHash =  elvevioHash.hashValue (str );
                    pCurrentObject.GetGraphicObjects (vHash, ref rGraphics );
                    for ( int vCounter = 0; vCounter < rGraphics.Count; vCounter++ ) {
                        rGraphics[vCounter].CommandVisible ();
                    }
                }
                
                str=null;
            }
            
        }
        // then we kill any memory allocated to this class
        private void ClearAll () {
            // clear ext caches
            m_vZoneScores.Clear();
            // The unlocked-zone list and all three caches are emptied together, so no cache slot
            // outlives its zone.
            m_vZoneSGradeCounts.Clear();
            m_vZonesUnlocked.Clear();
            m_vZoneCompletedLevels.Clear();

            // and clear mem
		    // destroy each level save file element
            int vCount=m_hashLevels.Values.Count;
            for ( int vCounter=0; vCounter < vCount; vCounter++) {
                dcSaveLevel pLevel=m_hashLevels.Values.ElementAt(vCounter);
                // Each record is passed to itlUtil.SAFE_DELETE before the dictionary itself is
                // emptied.
                itlUtil.SAFE_DELETE(pLevel);
            }
            m_hashLevels.Clear();

            // The totals are zeroed, so the getters report 0 until calculateScoreInfo runs.
            // m_bTrialVersion and the dcCommon settings are left as they are.
            m_iTotalPayout = 0;
            m_iGrade_S_Demos = 0;
            m_iSuccessfulDemos = 0;
        }
        /// <summary>
        /// Adds a zone straight to the unlocked list with zeroed cache slots. It skips the
        /// seven-completion rule and the trial limit that UnlockZone applies. A zone that is
        /// already present changes nothing.
        /// </summary>
        public void DebugUnlockZone( int iZone ) {
            // nasty bit of nessesary repetition
            // Dont add if it already exists
            bool bFound = false;
            for (int sCounter=0; sCounter < m_vZonesUnlocked.Count; sCounter++) {
                // The int zone number is compared with the stored uint values by widening both
                // sides.
                if (iZone == m_vZonesUnlocked[sCounter]) {
                    bFound = true;
                    break;
                }
            }
            
            if(!bFound) {
                // The cache slots are appended right after the zone so the lists stay the same
                // length. Their values stay 0 until the next calculateScoreInfo.
                m_vZonesUnlocked.Add((uint)iZone);
		        // yup and the cached score.
		        m_vZoneScores.Add(0);

		        m_vZoneSGradeCounts.Add(0);

		        m_vZoneCompletedLevels.Add(0);
            }
        }
    }
}
