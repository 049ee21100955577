using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using System.IO.IsolatedStorage;

namespace Implode
{
    /// <summary>
    /// One level collection (zone): its names, ratings, level file names and the per-level score
    /// and A+ score lists, which are kept index-aligned.
    /// </summary>
    public class dcCustomZone
    {

        /// <summary>
        /// Load accepts this version and version 1; raising it means Load needs a branch for the
        /// new layout, or older saves are skipped.
        /// </summary>
        public const ushort saveCustomZoneVersion = 2;                      // Custom Zone File Version

        public enum eDifficultyRating  : int
        {
            DIFFICULTY_RATING_NONE = 0,
            DIFFICULTY_RATING_NORMAL,
            DIFFICULTY_RATING_DESIGN,
            DIFFICULTY_RATING_CHALLENGING
        }

        public enum eZoneType  : int
        {
            /// <summary>
            /// Stored as a single byte by Save, so -1 comes back as 255 unless the cast restores
            /// the sign.
            /// </summary>
            ZONE_TYPE_OFFICIAL = -1,
            ZONE_TYPE_CUSTOM = 0,
            ZONE_TYPE_DOWNLOADED
        }
        
        string m_sDisplayName;                  // Zone Name
        string m_sCreatorName;                  // Username
        string m_sDirectoryName;                // This is used to store in/out data of the zone

        /// <summary>
        /// Stored and loaded as raw bytes; nothing here limits the range.
        /// </summary>
        byte m_iRating;			                // The rating that the zone received from the community
        byte m_iDiffRating;			            // Based off of the bomb count of each stage (easy/medium/hard/crazy)
        List<string> m_pLevelList;              // List of all of the levels for this zone
        /// <summary>
        /// A score of 0 marks the level as not completed, and the grade and completion checks
        /// depend on that.
        /// </summary>
        List<int> m_pLevelScoreList;            // Used to track which levels are complete, those that are = 0 are not completed
        List<int> m_pLevelAPlusScoreList;       // The A+ score 
        eZoneType m_iZoneType;                  // ZONE_TYPE_OFFICIAL / ZONE_TYPE_CUSTOM / ZONE_TYPE_DOWNLOADED

        private dcCustomZone()
        {
        }

        /// <summary>
        /// Runs on the finalizer thread; it assumes m_pLevelList was set, which every
        /// createInstance path does before returning.
        /// </summary>
        ~dcCustomZone()
        {
            m_sDisplayName = null;
            m_sCreatorName = null;
            m_sDirectoryName = null;

            int iSize = m_pLevelList.Count;
            for (int i = 0; i < iSize; ++i) { m_pLevelList[i] = null; }
            m_pLevelList = null;

            m_pLevelScoreList = null;
            m_pLevelAPlusScoreList = null;
        }

        /*
        static dcCustomZone createInstance(string pZoneName, string pUserName)
         * This creates a single custom zone
         
        static dcCustomZone createInstance(FileIO pFile)
         * This creates a single custom zone which loads the data required from
         * the input data file

        static dcCustomZone createInstance(string pZoneName, string pCustomName, eZoneType iZoneType)
         * This creates a single custom zone which should be new, i.e. designing
         * a new map within the level editor and needing a new custom zone to
         * store that map inside of
         */

        public static dcCustomZone createInstance(FileIO pFile)
        {
            // new never returns null in C#, so the null check below never fires.
            dcCustomZone pInst = new dcCustomZone();

            if (pInst == null) return null;

            // The lists must exist before Load, because Load appends to them instead of assigning
            // them.
            pInst.m_pLevelList = new List<string>(10);
            pInst.m_pLevelScoreList = new List<int>(10);
            pInst.m_pLevelAPlusScoreList = new List<int>(10);
            pInst.Load(pFile);
            return pInst;
        }

        public static dcCustomZone createInstance(string pZoneName, string pUserName)
        {
            return createInstance(pZoneName, pUserName, eZoneType.ZONE_TYPE_CUSTOM);
        }

        // pZoneName        - The display name of this custom zone
        // pUserName        - The name of the user that created this zone
        public static dcCustomZone createInstance(string pZoneName, string pUserName, eZoneType iZoneType)
        {
            dcCustomZone pInst = new dcCustomZone();

            if (pInst == null) return null;

            pInst.m_pLevelList = new List<string>(10);
            pInst.m_pLevelScoreList = new List<int>(10);
            pInst.m_pLevelAPlusScoreList = new List<int>(10);

            pInst.m_sDisplayName = pZoneName;
            pInst.m_sCreatorName = pUserName;
            // The directory name is always creator + "_" + zone name, so "bob" and "Towers" give
            // "bob_Towers"; changeCreatorName and changeZoneName rebuild it the same way.
            pInst.m_sDirectoryName = pUserName + "_" + pZoneName;
            pInst.m_iZoneType = iZoneType;

            return pInst;
        }

        /*
        public void SaveSize(ref uint iSize)
         * This should be called before save is called, this data is needed to
         * be able to save out the currect custom zone sizes to be able to back
         * up all of the data to the cloud save system
         */
        public void SaveSize( ref uint iSize )
        {
            // This must add up the same bytes that Save writes, field by field and in the same
            // order, or the size sent to the cloud backup will not match.
            iSize += 2;                         // unsigned short _FileVersion
            // Each string is counted as a one-byte length plus one byte per char, so names are
            // expected to be under 256 single-byte chars.
            iSize += 1;                         // m_sDisplayName.Length
            iSize += (uint)m_sDisplayName.Length;     // m_sDisplayName

            iSize += 1;                               // m_sCreatorName.Length
            iSize += (uint)m_sCreatorName.Length;     // m_sCreatorName

            iSize += 1;                               // m_sDirectoryName.Length
            iSize += (uint)m_sDirectoryName.Length;   // m_sDirectoryName

            iSize += 1 + 1 + 1;                       // m_iZoneType, m_iRating, m_iDiffRating

            // Must stay in step with the early return in Save; in trial mode only the header
            // fields get counted.
            if (MainApp.getInstance.IsTrialMode() == true)
            {
                return;     // trial mode does not save active puzzle data
            }

            iSize += 2;                                     // m_pLevelList.Count

            int iLevelCount = m_pLevelList.Count;
            for (short i = 0; i < iLevelCount; ++i)
            {
                iSize += 1;                                 // length of level name
                iSize += (uint)m_pLevelList[i].Length;     // level name
            }

            iSize += 2;                                     // m_pLevelScoreList.Count
            // sizeof(int) is 4, so 3 scores add 2 + 12 bytes.
            iSize += (uint)(sizeof(int) * m_pLevelScoreList.Count); // m_pLevelScoreList

            iSize += 2;                                     // m_pLevelAPlusScoreList.Count
            iSize += (uint)(sizeof(int) * m_pLevelAPlusScoreList.Count); // m_pLevelAPlusScoreList 

        }

        /*
        public void Save(FileIO pFile)
         * Saves out the custom zone to the target file io

        public void Load(FileIO pFile)
         * Loads in the custom zone from the target file io
         */

        public void Save(FileIO pFile)
        {
            if (pFile == null)
                return;

            // The field order here is the file format and has to match Load and SaveSize exactly.
            pFile.writeShort(saveCustomZoneVersion);    

            pFile.writeString(m_sDisplayName);
            pFile.writeString(m_sCreatorName);
            pFile.writeString(m_sDirectoryName);

            // The zone type goes out as one byte, so OFFICIAL (-1) is written as 255.
            pFile.writeByte((byte)m_iZoneType);
            pFile.writeByte(m_iRating);
            pFile.writeByte(m_iDiffRating);

            // In trial mode the file stops after the header, and Load stops at the same point.
            if (MainApp.getInstance.IsTrialMode() == true)
            {
                return;     // trial mode does not save active puzzle data
            }

            int iCount = m_pLevelList.Count;
            // Counts are written as ushort, so more than 65535 entries would wrap around.
            pFile.writeShort((ushort)iCount);
            for (short i = 0; i < iCount; ++i)
            {
                pFile.writeString(m_pLevelList[i]);
            }

            iCount = m_pLevelScoreList.Count;
            pFile.writeShort((ushort)iCount);
            for (short i = 0; i < iCount; ++i)
            {
                pFile.writeInt((uint)m_pLevelScoreList[i]);
            }

            iCount = m_pLevelAPlusScoreList.Count;
            pFile.writeShort((ushort)iCount);
            for (short i = 0; i < iCount; ++i)
            {
                pFile.writeInt((uint)m_pLevelAPlusScoreList[i]);
            }

        }

        public void Load(FileIO pFile)
        {
            if( pFile == null ) 
                return; 

            // An unknown version leaves the zone with no names and no levels rather than failing.
            ushort iVersion = pFile.readShort(); 
            if ( iVersion != dcCustomZone.saveCustomZoneVersion && iVersion != 1) 
                return;

            m_sDisplayName = pFile.readString(false); 
            // Version 1 files have no creator name, zone type, rating or A+ list, so those get
            // defaults.
            if ( iVersion > 1 )
            {
                m_sCreatorName = pFile.readString(false); 
            }
            else
            {
                m_sCreatorName = "custom"; 
            }
            m_sDirectoryName = pFile.readString(false);

            if ( iVersion > 1 )
            {
                m_iZoneType = (eZoneType) pFile.readByte(); 
            }
            else
            {
                m_iZoneType = eZoneType.ZONE_TYPE_CUSTOM; 
            }

            if (iVersion > 1)
            {
                m_iRating = pFile.readByte();
                m_iDiffRating = pFile.readByte();
            }

            // Must match the trial-mode early return in Save, or the file would be misread.
            if (MainApp.getInstance.IsTrialMode() == true)
            {
                return;
            }
            
            ushort iCount = pFile.readShort(); 

            for ( ushort i = 0; i < iCount; ++i )
            {
                m_pLevelList.Add(pFile.readString(false));
            }
            
            iCount = pFile.readShort(); 
            for ( ushort i = 0; i < iCount; ++i )
            {
                m_pLevelScoreList.Add((int)pFile.readInt());
            }


            // Pads the A+ list up to the score count so both lists stay index-aligned; a longer A+
            // list is kept as read.
            if ( iVersion > 1 )
            {
                ushort iOriginalCount = iCount; 
                iCount = pFile.readShort(); 
                for ( ushort i = 0; i < iCount; ++i )
                {
                    m_pLevelAPlusScoreList.Add((int)pFile.readInt());
                }
                if (iCount < iOriginalCount)
                {
                    for (ushort i = iCount; i < iOriginalCount; ++i)
                    {
                        m_pLevelAPlusScoreList.Add(0);
                    }
                }
            }
            else
	        {
                // Version 1 has no A+ data, so there is one zero per score entry.
                for ( ushort i = 0; i < iCount; ++i )
                {
                    m_pLevelAPlusScoreList.Add(0);
                }
	        }
        }

        /*
        public string getDisplayName()
         * Retusn the display name of this custom zone
         
        public string getCreatorName()
         * Returns the name of the person who created this custom zone

        public string getDirectoryName()
         * Returns directory name
         */

        public string getDisplayName()  { return m_sDisplayName; }
        public string getCreatorName()  { return m_sCreatorName; }
        public string getDirectoryName() { return m_sDirectoryName; }

        /*
        public int getLevelCount()
         * Returns the number of levels within this custom zone
         */

        public int getLevelCount()
        {
            return m_pLevelList.Count;
        }

        /*
        public bool getLevelExists(int iIndex)
         * Returns true/false depending on if this level index exists or not
         */

        public bool getLevelExists(int iIndex)
        {
            if (iIndex < 0) return false;
            if (iIndex >= m_pLevelList.Count) return false;
            return true;
        }

        /*
        public string getLevelName( int iIndex )
         * This returns the level name of the target index
         */

        public string getLevelName( int iIndex )
        {
            if ( iIndex < 0 ) return null;
            if ( iIndex >= m_pLevelList.Count ) return null;
            return m_pLevelList[iIndex];
        }

        /*
        public void addNewLevel()
         * Adds a new level to the custom zone
         
        public void addNewLevel(int iAPlusScore)
         * aPlusScore         This is the A+ score that is needed to beat the 
                              created level.
         */

        public void addNewLevel() 
        { 
            addNewLevel(0); 
        }

        public void addNewLevel( int iAPlusScore )
        {
            // Stays 0 if all ten slots 0..9 already have files, and then project_0 is reused as
            // the name.
            int iNextLevelNumber = 0; 

            string sFileName; 
            string sLevelName; 

	        switch ( m_iZoneType )
	        {
                case eZoneType.ZONE_TYPE_CUSTOM:
		            {
                        // Looks for the first unused project slot on disk, so names freed by
                        // removeLevel are reused; at most ten slots are checked.
                        for (int i = 0; i < 10; ++i)
                        {
                            sFileName = "EditorLevels\\" + m_sDirectoryName + "\\" + m_sDisplayName + "_project_" + i + ".phys";
                            if (FileIO.fileExists(sFileName) == false)
                            {
                                iNextLevelNumber = i;
                                break;
                            }
                        }

                        sLevelName = m_sDisplayName + "_project_" + iNextLevelNumber + ".phys";
			            m_pLevelList.Add( sLevelName); 
			            m_pLevelScoreList.Add(0);
                        m_pLevelAPlusScoreList.Add(0);
                        // Set to the new count, which is the new level's index plus one.
                        syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId = m_pLevelList.Count;
                        break; 
		            }

            case eZoneType.ZONE_TYPE_DOWNLOADED:
		            {
			            // Downloaded levels are numbered from 1, by list position; with 2 levels
			            // the next is "_project_3".
			            iNextLevelNumber = m_pLevelList.Count+1; 
			            sLevelName = m_sDisplayName + "_project_" + iNextLevelNumber + ".phys"; 
			            m_pLevelList.Add( sLevelName); 
			            m_pLevelScoreList.Add(0);
                        m_pLevelAPlusScoreList.Add(iAPlusScore);
			            break;
		            }
	        }
        }

        /*
        public void removeLevel( int iIndex )
         * Removes the target level index from this custom zone
         */

        public void removeLevel( int iIndex )
        {
            if (iIndex < 0) return; 
            if (iIndex >= m_pLevelList.Count) return;

            switch (m_iZoneType)
	        {
                 case eZoneType.ZONE_TYPE_CUSTOM:
		        {
			        string sFileName = "EditorLevels\\" + m_sDirectoryName + "\\" + m_pLevelList[iIndex];
			        FileIO.remove( sFileName ); 

			        // Replaces the last 4 characters, which removes "phys" and leaves the dot, so
			        // "x.phys" becomes "x.png" for the preview image.
			        sFileName = sFileName.Substring( 0, sFileName.Length-4); 
			        sFileName += "png";
			        FileIO.remove( sFileName );
			        
			        // RemoveAt is applied to all the lists at the same index so they stay aligned;
			        // the A+ list is checked because it can be shorter.
			        m_pLevelList[iIndex] = null; 
			        m_pLevelList.RemoveAt(iIndex);
			        m_pLevelScoreList.RemoveAt(iIndex);
                    if (iIndex < m_pLevelAPlusScoreList.Count) m_pLevelAPlusScoreList.RemoveAt(iIndex);
                    // Saves right away so the stored zone list matches the files that were just
                    // deleted.
                    syveTiaManager.getInstance().ZoneManager.Save(); 

			        // remove editorTemp so the editor doesn't try to load in a wrong level file
			        FileIO.remove("editorTemp.phys");

			        break; 
		        }

                default:
		        {
			        string sFileName = "DownloadLevels\\"+ m_sDirectoryName + "\\" + m_pLevelList[iIndex]; 
			        FileIO.remove( sFileName ); 

			        sFileName = sFileName.Substring( 0, sFileName.Length-4); 
			        sFileName += "png";
			        FileIO.remove( sFileName );
			        
			        m_pLevelList[iIndex] = null; 
			        m_pLevelList.RemoveAt(iIndex);
			        m_pLevelScoreList.RemoveAt(iIndex);
                    if (iIndex < m_pLevelAPlusScoreList.Count) m_pLevelAPlusScoreList.RemoveAt(iIndex);
                    syveTiaManager.getInstance().ZoneManager.Save(); 

			        break; 
		        }
	        }
        }

        /*
        public int getLevelScore( int iIndex )
         * Returns the level score for the target index

        public void setLevelScore( int iIndex, int iScore)
         * Sets the level score of the target index to the input score
         */

        public int getLevelScore( int iIndex )
        { 
            if ( iIndex < 0 ) return 0; 
            if ( iIndex >= m_pLevelScoreList.Count ) return 0; 
            return m_pLevelScoreList[iIndex]; 
        }

        public void setLevelScore( int iIndex, int iScore)
        {
            if ( iIndex >= 0 && iIndex < m_pLevelScoreList.Count ) 
            { 
                m_pLevelScoreList[iIndex] = iScore; 
            }
            // Saves even when the index is out of range and nothing changed.
            syveTiaManager.getInstance().ZoneManager.Save();
        }

        // This returns true if the zone has been completed or not
        public bool isZoneComplete()
        { 
	        int iLevelCount = m_pLevelScoreList.Count; 
	        for( int i = 0; i < iLevelCount;++i ) 
	        { 
		        if( getLevelScore(i) == 0 ) return false; 
	        }

	        // Checked after the loop so an empty zone never counts as complete.
	        if( iLevelCount == 0 ) return false; 
	        return true; 
        }

        /*
        public int getCompletedLevelCount()
         * Returms a count of the number of completed levels inside this zone
         */
        public int getCompletedLevelCount() 
        { 
	        int iCompleted = 0; 
	        int iCount = m_pLevelScoreList.Count; 
	        for ( int i = 0; i < iCount; ++i )
	        { 
		        if( getLevelScore( i ) > 0 ) { iCompleted++; } 
	        } 
	        return iCompleted;
        } 

        /*
        public int getLowestGrade()
         * Returns the lowest grade that has been achieved in any of the levels
         * within this zone
         */
        public int getLowestGrade()
        {
            // Although the name says lowest, this keeps the largest grade value; unplayed levels
            // give -1 and never win over the starting 0.
            int iFinalGrade = 0;
            int iLevelGrade = -1;
            for (int i = 0, iMax = this.m_pLevelScoreList.Count; i < iMax; i++)
            {
                iLevelGrade = this.getLevelGrade(i);

                if( iLevelGrade > iFinalGrade )
                {
                    iFinalGrade = iLevelGrade;
                }
            }
            return iFinalGrade;
        }

        public int getLevelGrade(int iLevelIndex)
        {
            dcCommon.eDemolitionGrade eLevelGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_NONE;

            if (iLevelIndex >= 0 && iLevelIndex < m_pLevelScoreList.Count)
            {
                int iLevelScore = m_pLevelScoreList[iLevelIndex];

                // An unplayed level gives -1, which is different from GRADE_NONE.
                if (iLevelScore == 0) return -1;

                if (iLevelIndex >= 0 && iLevelIndex < m_pLevelAPlusScoreList.Count)
                {
                    int iLevelAPlus = m_pLevelAPlusScoreList[iLevelIndex];

                    // The ratio of score to A+ score: 900 out of 1000 gives 0.9, which is A. An A+
                    // of 0 divides by zero and gives infinity, which is S.
                    float fScorePercent = (float)(iLevelScore) / (float)(iLevelAPlus);

                    if (fScorePercent >= 1.0f)
                    {
                        eLevelGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_S;
                    }
                    else if (fScorePercent >= 0.9f)
                    {
                        eLevelGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_A;
                    }
                    else if (fScorePercent >= 0.75f)
                    {
                        eLevelGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_B;
                    }
                    else if (fScorePercent >= 0.50f)
                    {
                        eLevelGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_C;
                    }
                    else
                    {
                        eLevelGrade = dcCommon.eDemolitionGrade.DEMOLITION_GRADE_D;
                    }
                }
            }

            return (int)eLevelGrade;
        }


        /*
        public byte getRating()
         * Returne the 5 star rating of this zone
         
        public byte getDifficultyRating()
         * Returms the 5 star difficulty rating of this zone
         */

        public byte getRating() 
        {
            return m_iRating;
        }

        public byte getDifficultyRating() 
        {
            return m_iDiffRating;
        }

        /*
        public void setRating(byte iRating, byte iDiffRating)
         * Sets the rating and the difficulty rating for this zone 
         */

        public void setRating( byte iRating, byte iDiffRating )
        {
            m_iRating = iRating; 
            m_iDiffRating = iDiffRating;
            syveTiaManager.getInstance().ZoneManager.Save(); 
        }

        /*
        public int getAPlusScore( int iIndex )
         * Returns the A+ score for the target level index
         */

        public int getAPlusScore(int iIndex)
        {
            int iAPlusScore = 0;
	        switch( m_iZoneType )
	        {
                case eZoneType.ZONE_TYPE_CUSTOM:
		            {
			            if ( iIndex >= 0 && iIndex < m_pLevelScoreList.Count )
			            {
				            int iScore = (int)m_pLevelScoreList[iIndex]; 
				            // Custom zones derive A+ from the player's own score: 1000 gives
				            // floor(950) = 950. Other zone types return 0.
				            iAPlusScore = (int)Math.Floor( iScore * 0.95f ); 
			            }
			            break;
		            }

                case eZoneType.ZONE_TYPE_DOWNLOADED:
		            {
			            if ( iIndex >= 0 && iIndex < m_pLevelAPlusScoreList.Count )
			            {
				            iAPlusScore = m_pLevelAPlusScoreList[iIndex]; 
			            }
			            break; 
		            }
	        }
	        return iAPlusScore; 
        }

        /// <summary>
        /// Bit flags that are OR-ed together over every level in the zone, so one level with a
        /// feature is enough to set its flag.
        /// </summary>
        public enum eLS_FilterFlags
        {
	        LSF_NONE = 0 ,

	        // ZONE SETTINGS!
	        LSF_EASY_ZONES = 0x1 ,
	        LSF_MEDIUM_ZONES = 0x2 ,
	        LSF_HARD_ZONES = 0x4 ,

	        // BOMB SETTINGS
	        LSF_NORMAL_BOMBS = 0x8 ,			
	        LSF_BLAST_BOMBS = 0x10 ,
	        LSF_DIRECTIONAL_BOMBS = 0x20 ,		// Will return TRUE if at least one directional bomb exists within the level
	        LSF_DELAY_BOMBS = 0x40 ,			
	        LSF_BLACK_HOLE_BOMBS = 0x80 ,		

	        // OBJECT SETTTINGS
	        LSF_NEARBY_BUILDINGS = 0x100 ,
	        LSF_BOULDERS = 0x200 ,
	        LSF_HILLS = 0x400 ,
	        LSF_RIVERS = 0x800 ,
	        LSF_WINDY = 0x1000 ,
	        LSF_LOW_GRAVITY = 0x2000 ,
        }

        /*
        public uint getFilterFlag()
         * Returns the filter flag that describes the levels contained within this
         * custom zone
         */

        public uint getFilterFlag()
        {
            // Reads only from EditorLevels, so levels in a downloaded zone's folder are not found
            // there.
            uint iFilterFlag = (uint)eLS_FilterFlags.LSF_NONE;

            string sLevelPath = null;
            uint iObjectFlag = 0x0;

            dcAiBomb.eBombType iStartBombType = dcAiBomb.eBombType.BOMB_TYPE_NONE;
            dcAiBomb.eBombType iFinishBombType = dcAiBomb.eBombType.BOMB_TYPE_NONE;

            int iSize = m_pLevelList.Count;
            for (int i = 0; i < iSize; ++i)
            {
                sLevelPath = "EditorLevels\\" + m_sDirectoryName + "\\" + m_pLevelList[i];

                FileIO f = FileIO.createInstance( sLevelPath ); 
                if (f != null)
                {
                    // Only version-1 level headers are parsed; otherwise the previous level's
                    // values are still in use.
                    if (f.readShort() == 1)
                    {
                        // A missing file or an unknown header carries the object and bomb types
                        // over from the last level that was read.
                        iObjectFlag = f.readInt();
                        f.readInt(); 
                        iStartBombType = (dcAiBomb.eBombType)f.readInt();
                        f.readInt();
                        iFinishBombType = (dcAiBomb.eBombType)f.readInt();
                    }
                    FileIO.close(f); 
                }

                iFilterFlag |= syveTiaManager.getInstance().LevelEditor.GetTemplateManager().getFilterFlag(iObjectFlag);
                switch (iStartBombType)
                {
                    case dcAiBomb.eBombType.BOMB_TYPE_NORMAL: iFilterFlag |= (uint)eLS_FilterFlags.LSF_NORMAL_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_BLAST: iFilterFlag |= (uint)eLS_FilterFlags.LSF_BLAST_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DIR_UP: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DIRECTIONAL_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DIRECTIONAL_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DIRECTIONAL_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DIRECTIONAL_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DELAY_1: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DELAY_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DELAY_3: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DELAY_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DELAY_5: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DELAY_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE: iFilterFlag |= (uint)eLS_FilterFlags.LSF_BLACK_HOLE_BOMBS; break;
                }

                switch (iFinishBombType)
                {
                    case dcAiBomb.eBombType.BOMB_TYPE_NORMAL: iFilterFlag |= (uint)eLS_FilterFlags.LSF_NORMAL_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_BLAST: iFilterFlag |= (uint)eLS_FilterFlags.LSF_BLAST_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DIR_UP: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DIRECTIONAL_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DIR_DOWN: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DIRECTIONAL_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DIR_LEFT: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DIRECTIONAL_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DIR_RIGHT: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DIRECTIONAL_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DELAY_1: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DELAY_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DELAY_3: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DELAY_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_DELAY_5: iFilterFlag |= (uint)eLS_FilterFlags.LSF_DELAY_BOMBS; break;
                    case dcAiBomb.eBombType.BOMB_TYPE_BLACKHOLE: iFilterFlag |= (uint)eLS_FilterFlags.LSF_BLACK_HOLE_BOMBS; break;
                }
            }

            return iFilterFlag;
        }
        
        public void changeCreatorName(string sNewCreator)
        {
            if (m_sCreatorName != null)
            {
                m_sCreatorName = null;
            }
            
            m_sCreatorName = sNewCreator;
            
            if (m_sDirectoryName != null)
            {
                m_sDirectoryName = null;
            }

            // The directory name is rebuilt but files on disk are not moved, so existing levels
            // are left under the old folder.
            m_sDirectoryName = m_sCreatorName + "_" + m_sDisplayName;
        }

        public void changeZoneName(string sNewZoneName)
        {
            if (m_sDisplayName != null)
            {
                m_sDisplayName = null;
            }

            m_sDisplayName = sNewZoneName;

            if (m_sDirectoryName != null)
            {
                m_sDirectoryName = null;
            }

            // Same rule as changeCreatorName: the directory follows the new name while files stay
            // in the old folder.
            m_sDirectoryName = m_sCreatorName + "_" + m_sDisplayName;
        }

        public void changeZoneType(eZoneType eType)
        {
            m_iZoneType = eType;
        }
    }
}
