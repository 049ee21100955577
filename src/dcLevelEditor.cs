/*
 * Holds the level editor's state for one custom level: the placed frames, two bomb slots, a pass
 * height and the id of the template level the custom level is built on. It also holds the editor's
 * saved settings and a step-by-step tutorial. Saving writes a versioned binary file. Loading
 * happens in two stages: Load or LoadDownload read the header, keep the file open and start the
 * template level, and LoadFrames later reads the frames from that same file. While that file is
 * pending, Reset keeps the values read from it. The tutorial is a state counter advanced by
 * changeTutorialState and polled each frame by updateEditorTutorial.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Implode
{
    /// <summary>
    /// Editor state for one level at a time; instances come only from createInstance, because the
    /// constructor is protected.
    /// </summary>
    public class dcLevelEditor
    {
        /// <summary>
        /// Protected so that callers go through createInstance, which also builds the template
        /// manager and the frame list and loads settings; an object built by this constructor alone
        /// has a null frame list.
        /// </summary>
        protected dcLevelEditor()
        {

        }

        /// <summary>
        /// Runs when the garbage collector reclaims the editor. The step that reaches outside this
        /// object is closing a load file that Load or LoadDownload opened and LoadFrames never
        /// consumed.
        /// </summary>
        ~dcLevelEditor()
        {
            for (int i = 0, count = m_lFrames.Count; i < count; ++i)
            {
                m_lFrames[i] = null;
            }
            m_lFrames = null;
            m_pTemplateManager = null;
            m_sCurrentLevelFile = null;
            if (m_pLoadFile != null)
            {
                FileIO.close(m_pLoadFile);
                m_pLoadFile = null;
            }
        }

        /// <summary>
        /// Builds the editor and its collaborators in order: template manager, empty frame list,
        /// then the grid, snap and tutorial flags from the settings file. The settings properties
        /// therefore show the last SaveSettings values as soon as the instance is returned. When
        /// the settings file is missing, empty or has another version, the field defaults (all
        /// true) stay.
        /// </summary>
        public static dcLevelEditor createInstance()
        {
            dcLevelEditor instance = new dcLevelEditor();

            if (instance == null)
            {
                return null;
            }

            instance.m_pTemplateManager = dcTemplateManager.createInstance();
            instance.m_lFrames = new List<dcLeFrame>();

            instance.LoadSettings();
            return instance;
        }

        /// <summary>
        /// Prepares the editor for a level that is starting or restarting. The manager's
        /// ResetTemplate flag picks the path. When it is false, every frame is discarded. When it
        /// is true, each frame is restored from its last Backup, which returns a playtest to the
        /// edited layout. In both cases the selection, the selected body and the scaling flag are
        /// cleared. In editor mode the bomb HUD is then refreshed from the bomb fields.
        /// </summary>
        public void Reset(itlPhysicsLevel pLevel)
        {
            m_pLevel = pLevel;
            if (syveTiaManager.getInstance().GameMode == syveTiaManager.eGameMode.GAME_MODE_EDITOR)
            {
                syveTiaManager.getInstance().HideEdges();
            }
            syveTiaManager.getInstance().LeScale = false;
            syveTiaManager.getInstance().SelectedFrame = null;
            syveTiaManager.getInstance().LeSelectedBody = null;
            if (syveTiaManager.getInstance().ResetTemplate == false)
            {
                for (int i = 0, count = m_lFrames.Count; i < count; ++i)
                {
                    m_lFrames[i] = null;
                }
                // Clear follows the nulling loop so frames added afterwards, such as those
                // LoadFrames appends, start from an empty list.
                m_lFrames.Clear();

                //if the user loads a file, we do not want to reset this
                if (m_pLoadFile == null)
                {
                    // first bomb present by default
                    m_eBombType1 = dcAiBomb.eBombType.BOMB_TYPE_NORMAL;
                    // Defaults for a brand-new level: slot 1 holds one normal bomb, slot 2 is
                    // empty, and the pass height is 15. They are skipped while a load file is
                    // pending. Load and LoadDownload set that file just before starting the
                    // template level, so the bomb and pass-height values read from the file
                    // survive.
                    m_iBombCount1 = 1;

                    m_eBombType2 = dcAiBomb.eBombType.BOMB_TYPE_NONE;
                    m_iBombCount2 = 0;

                    m_fPassHeight = 15.0f;
                }
            }
            else
            {
                for (int i = 0, count = m_lFrames.Count; i < count; ++i)
                {
                    // Restore brings each frame back to its state at BackupFrameInfo; every entry
                    // must be non-null, since a method is called on each one.
                    m_lFrames[i].Restore();
                }
            }

            if (syveTiaManager.getInstance().GameMode == syveTiaManager.eGameMode.GAME_MODE_EDITOR)
            {
                // Slots 1 and 2 here are the same indices UpdateBombValues accepts, so the HUD
                // shows exactly what Save would write.
                syveTiaManager.getInstance().GetHudView().updateEditorBombImage(1, m_eBombType1);
                syveTiaManager.getInstance().GetHudView().updateEditorBombCount(1, m_iBombCount1);
                syveTiaManager.getInstance().GetHudView().updateEditorBombImage(2, m_eBombType2);
                syveTiaManager.getInstance().GetHudView().updateEditorBombCount(2, m_iBombCount2);
            }
            // Cleared so the end-caps tutorial step starts without the advanced button counted as
            // used.
            m_bAdvancedBtnUsed = false;
        }

        /// <summary>
        /// Appends without checking for duplicates or null. Callers should pass non-null frames,
        /// because SaveSize, Save, BackupFrameInfo and Reset's restore path call a method on every
        /// entry.
        /// </summary>
        public void AddFrame(dcLeFrame pFrame)
        {
            m_lFrames.Add(pFrame);
        }

        /// <summary>
        /// Linear search by body reference: returns the first frame whose GetBody is the same
        /// object, or null when none matches, including for an empty list.
        /// </summary>
        public dcLeFrame GetFrame(Body pBody)
        {
            for (int i = 0, count = m_lFrames.Count; i < count; ++i)
            {
                if (pBody == m_lFrames[i].GetBody())
                {
                    return m_lFrames[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Removes only the first entry that is the same reference; a frame that isn't in the list
        /// leaves the list unchanged, and the frame itself gets no further cleanup here.
        /// </summary>
        public void RemoveFrame(dcLeFrame pFrame)
        {
            int iIndex = -1;
            for (int i = 0, count = m_lFrames.Count; i < count; ++i)
            {
                if (pFrame == m_lFrames[i])
                {
                    iIndex = i;
                    break;
                }
            }
            if (iIndex != -1)
            {
                m_lFrames.RemoveAt(iIndex);
            }
            pFrame = null;
        }

        /// <summary>
        /// Sets the type and count of bomb slot 1 or 2; any other index is ignored. The count is
        /// not range-checked, and a NONE type with a nonzero count is stored as given, although
        /// Load and LoadDownload zero such counts when reading a file.
        /// </summary>
        public void UpdateBombValues(Int32 iBombIndex, dcAiBomb.eBombType eBombType, int iBombCount)
        {
            if (iBombIndex == 1)
            {
                m_eBombType1 = eBombType;
                m_iBombCount1 = iBombCount;
            }
            else if (iBombIndex == 2)
            {
                m_eBombType2 = eBombType;
                m_iBombCount2 = iBombCount;
            }
        }

        /// <summary>
        /// The level passed to the last Reset; it is null until Reset has run.
        /// </summary>
        public itlPhysicsLevel GetLevel()
        {
            return m_pLevel;
        }

        public dcTemplateManager GetTemplateManager()
        {
            return m_pTemplateManager;
        }

        public int getBombCount1()
        {
            return m_iBombCount1;
        }

        public int getBombCount2()
        {
            return m_iBombCount2;
        }

        public dcAiBomb.eBombType getBombType1()
        {
            return m_eBombType1;
        }

        public dcAiBomb.eBombType getBombType2()
        {
            return m_eBombType2;
        }

        /// <summary>
        /// Stored as given, with no range check, and written to the save file as a 4-byte float.
        /// </summary>
        public void setPassHeight(float val)
        {
            m_fPassHeight = val;
        }

        public float getPassHeight()
        {
            return m_fPassHeight;
        }

        /// <summary>
        /// Has the shared dcCommon recompute the building height, takes the result, then zeroes
        /// both of its building-height fields. After each call those fields read 0 until something
        /// recomputes them, so other readers must not count on them keeping this value.
        /// </summary>
        public float getBuildingHeight()
        {
            dcCommon Common = syveTiaManager.getInstance().GetCommon();
            Common.calculateBuildingHeight();
            float fHeight = Common.m_fBuildingHeight;

            Common.m_fBuildingHeight = 0;
            Common.m_fStartBuildingHeight = 0;

            return fHeight;
        }

        /// <summary>
        /// Counts frames whose material is concrete, skipping null entries. For example, three
        /// frames of which two are concrete give 2, and an empty list gives 0.
        /// </summary>
        public int getConcreteFrameCount()
        {
            int iCount = 0;
            dcLeFrame pLeFrame = null;
            for (int i = 0, count = m_lFrames.Count; i < count; ++i)
            {
                pLeFrame = m_lFrames[i];
                if (pLeFrame != null)
                {
                    if (pLeFrame.Material == dcLeFrame.eMaterial.MATERIAL_CONCRETE)
                    {
                        iCount += 1;
                    }
                }
            }

            return iCount;
        }

        /// <summary>
        /// Stores the template id for Save and then asks the shared manager and the physics view to
        /// start loading that level. Zero is refused: it returns false without changing any state.
        /// Any other id returns true as soon as the load is requested; this method does not check
        /// that the level exists.
        /// </summary>
        public bool LoadNewTemplateLevel(uint iTemplateLevel)
        {
            if (iTemplateLevel == 0)
                return false;

            m_iTemplateLevel = iTemplateLevel;
            syveTiaManager.getInstance().Reset();
            syveTiaManager.getInstance().SkipFadeOut = true;
            // SkipFadeOut is set both before and after LoadStart, so the flag is true while
            // LoadStart runs and still true after it returns.
            syveTiaManager.getInstance().LoadStart();
            syveTiaManager.getInstance().SkipFadeOut = true;
            // The template id is handed to the physics view as the level hash to load.
            PhysicsView.getInstance().setLoadLevelHash(iTemplateLevel, true);
            return true;
        }

        // User created content functions
        public void SaveSize(ref uint iSize)
        {
            // version 2 bytes
            iSize += sizeof(ushort);
            // template level, bomb count 1, bomb type 1, bomb count 2, bomb type 2, pass height, frame count
            iSize += (sizeof(uint) * 7);

            // Each frame adds its own size to the 30-byte header counted above (a 2-byte version
            // plus seven 4-byte fields). The pass height is a float but takes the same 4 bytes.
            // Save adds 8 more bytes for a temporary save.
            for (int i = 0, count = m_lFrames.Count; i < count; ++i)
            {
                m_lFrames[i].SaveSize(ref iSize);
            }
        }

        /// <summary>
        /// Saves to the level's own file rather than the temporary one.
        /// </summary>
        public void Save()
        {
            Save(false);
        }

        /// <summary>
        /// Writes the level in the order that SaveSize measures and Load reads: version, then for a
        /// temporary save the custom level id and zone, then template level, slot 1 count and type,
        /// slot 2 count and type, pass height, frame count and each frame. For example, two frames
        /// of 40 bytes each give 30 + 80 = 110 bytes, or 118 for a temporary save. The zone manager
        /// is saved afterwards in both cases, even when the file could not be created.
        /// </summary>
        public void Save(bool bTempSave)
        {
            uint iSize = 0;
            SaveSize(ref iSize);

            String pPath = null;
            if (bTempSave)
            {
                // A temporary save always goes to this one fixed file, so there is a single
                // temporary slot and each temporary save replaces the last.
                pPath = "editorTemp.phys";

                // save out zone and level id
                iSize += sizeof(uint) * 2;
            }
            else
            {
                // Needs m_sCurrentLevelFile to have been set through SetCurrentLevelFile, which
                // Load does. A permanent save also deletes the temporary file, so a later
                // temporary load finds nothing to open.
                pPath = m_sCurrentLevelFile;

                // remove the temporary save level
                FileIO.remove("editorTemp.phys");
            }

            // The file is sized up front from SaveSize. Any change to what is written must also be
            // made in SaveSize and in both load methods.
            FileIO pFile = FileIO.createInstance(iSize, pPath);

            if (pFile != null)
            {
                // version 1 is phys file
                pFile.writeShort(saveCustomLevelVersion);

                if (bTempSave)
                {
                    // The 1-based level id is written before the zone, and Load reads them back in
                    // that order.
                    pFile.writeInt((uint)syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId);
                    pFile.writeInt((uint)syveTiaManager.getInstance().GetCommon().CurrentCustomZone);
                }

                // template level, bomb count 1, bomb type 1, bomb count 2, bomb type 2, pass height
                pFile.writeInt(m_iTemplateLevel);
                pFile.writeInt((uint)m_iBombCount1);
                pFile.writeInt((uint)m_eBombType1);
                pFile.writeInt((uint)m_iBombCount2);
                pFile.writeInt((uint)m_eBombType2);
                pFile.writeFloat(m_fPassHeight);

                // Frames are written in list order and come back in the same order, because
                // LoadFrames appends them one by one.
                int iFrameCount = m_lFrames.Count;
                pFile.writeInt((uint)iFrameCount);
                for (int i = 0; i < iFrameCount; ++i)
                {
                    m_lFrames[i].Save(pFile);
                }

                FileIO.close(pFile);
            }

            // Runs whether or not the level file was written.
            syveTiaManager.getInstance().ZoneManager.Save();
        }

        // returns false if the operation failed
        public bool Load(String sLevelPath, String pZoneDirectory)
        {
            // Loads the level's own file, not the temporary save.
            return Load(sLevelPath, pZoneDirectory, false);
        }

        /// <summary>
        /// Reads a level file's header and starts its template level, leaving the file open in
        /// m_pLoadFile for LoadFrames. For a temporary load the path is the fixed temporary file
        /// and the two name arguments are not used. The zone and level ids come from the file
        /// instead, and the level's file name is rebuilt through the zone manager. False is
        /// returned when that zone is missing or the template id is 0. A file that can't be opened,
        /// or whose version isn't saveCustomLevelVersion, is not read, and the method still returns
        /// true.
        /// </summary>
        public bool Load(String sLevelPath, String pZoneDirectory, bool bTempSave)
        {
            String pPath = null;
            if (bTempSave)
            {
                pPath = "editorTemp.phys";
            }
            else
            {
                // Sets the path a later Save will use before the file is even opened, whether or
                // not the load then succeeds.
                SetCurrentLevelFile(sLevelPath, pZoneDirectory);
                pPath = m_sCurrentLevelFile;
            }
            FileIO pFile = FileIO.createInstance(pPath);

            if (pFile != null && pFile.readShort() == saveCustomLevelVersion)
            {
                if (bTempSave)
                {
                    syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId = (int)pFile.readInt();
                    syveTiaManager.getInstance().GetCommon().CurrentCustomZone = (int)pFile.readInt();

                    // Ids are stored 1-based and the zone manager is indexed from 0. For example,
                    // zone 3 looks up index 2, and level id 1 maps to level index 0.
                    dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(syveTiaManager.getInstance().GetCommon().CurrentCustomZone - 1);

                    if (pZone == null)
                    {
                        // close the file
                        FileIO.close(pFile);

                        // remove the temporary file, so we won't reach this spot for this frame instance
                        FileIO.remove("editorTemp.phys");

                        // Once the temporary file is gone, the next temporary load can't open it,
                        // so it returns true without reading anything instead of failing here
                        // again.
                        return false;
                    }

                    // Points the current level file at the level's own file under EditorLevels, so
                    // a later non-temporary Save writes there rather than to the temporary file.
                    SetCurrentLevelFile(pZone.getLevelName(syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId - 1), pZone.getDirectoryName());
                }

                // read out the template level first so we can allow it to finish loading
                m_iTemplateLevel = pFile.readInt();
                m_iBombCount1 = (int)pFile.readInt();
                m_eBombType1 = (dcAiBomb.eBombType)pFile.readInt();
                m_iBombCount2 = (int)pFile.readInt();
                m_eBombType2 = (dcAiBomb.eBombType)pFile.readInt();

                // fixes a legacy bug where the zero is forced for the count, but not the bomb type
                if (m_eBombType1 == dcAiBomb.eBombType.BOMB_TYPE_NONE)
                {
                    // For example, a file holding type NONE with count 1 loads as NONE with count
                    // 0; the same holds for slot 2.
                    m_iBombCount1 = 0;
                }
                if (m_eBombType2 == dcAiBomb.eBombType.BOMB_TYPE_NONE)
                {
                    m_iBombCount2 = 0;
                }

                // The read position now sits on the frame count, which is the first thing
                // LoadFrames reads.
                m_fPassHeight = pFile.readFloat();
                // While this is set, isLoading reports true and Reset keeps the bomb and
                // pass-height values just read.
                m_pLoadFile = pFile;

                // try to load the level from saved data - is possible the level does not exist any more
                if (!LoadNewTemplateLevel(m_iTemplateLevel))
                {
                    // close the file
                    FileIO.close(pFile);
                    // Cleared so that isLoading reports false and LoadFrames does nothing for this
                    // failed load.
                    m_pLoadFile = null;

                    // delete phys file which is now corrupted
                    if (bTempSave)
                    {
                        // remove the temporary file, so we won't reach this spot for this frame instance
                        FileIO.remove("editorTemp.phys");

                        // Rebuilds the level's permanent path in the same format
                        // SetCurrentLevelFile uses.
                        dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(syveTiaManager.getInstance().GetCommon().CurrentCustomZone - 1);

                        if (pZone != null)
                        {
                            String sSavePath = "EditorLevels\\" + pZone.getDirectoryName() + "\\" + pZone.getLevelName(syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId - 1);

                            bool bExists = FileIO.fileExists(sSavePath);
                            // The level is dropped from its zone only when its permanent file
                            // under EditorLevels is also missing; if that file still exists, the
                            // zone entry stays.
                            if (bExists == false)
                                pZone.removeLevel(syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId - 1);
                        }
                    }

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the same header as Load, but from the DownloadLevels folder, with no
        /// temporary-save fields and no failure result. The outcome of LoadNewTemplateLevel is not
        /// checked. m_sCurrentLevelFile is not changed, so a later Save still targets whatever
        /// SetCurrentLevelFile last set.
        /// </summary>
        public void LoadDownload(String sLevelPath, String pZoneDirectory)
        {
            // For example, zone folder 'z' and level 'one.phys' give DownloadLevels\z\one.phys.
            String pPath = "DownloadLevels\\" + pZoneDirectory + "\\" + sLevelPath;
            FileIO pFile = FileIO.createInstance(pPath);

            if (pFile != null && pFile.readShort() == saveCustomLevelVersion)
            {
                // read out the template level first so we can allow it to finish loading
                m_iTemplateLevel = pFile.readInt();
                m_iBombCount1 = (int)pFile.readInt();
                m_eBombType1 = (dcAiBomb.eBombType)pFile.readInt();
                m_iBombCount2 = (int)pFile.readInt();
                m_eBombType2 = (dcAiBomb.eBombType)pFile.readInt();

                // fixes a legacy bug where the zero is forced for the count, but not the bomb type
                if (m_eBombType1 == dcAiBomb.eBombType.BOMB_TYPE_NONE)
                {
                    m_iBombCount1 = 0;
                }
                if (m_eBombType2 == dcAiBomb.eBombType.BOMB_TYPE_NONE)
                {
                    m_iBombCount2 = 0;
                }

                m_fPassHeight = pFile.readFloat();
                m_pLoadFile = pFile;
                LoadNewTemplateLevel(m_iTemplateLevel);
            }
        }

        /// <summary>
        /// Second stage of loading, for use after Load or LoadDownload has read a valid header. It
        /// reads the frame count and builds each frame with dcLeFrame.Load, passing this editor. It
        /// appends the frames to the list, then closes the file and clears m_pLoadFile. It returns
        /// false when no file was pending. A count of 0 appends nothing but still closes the file
        /// and returns true.
        /// </summary>
        public bool LoadFrames()
        {
            // only load the save idea of the template was loaded successfully
            if (m_pLoadFile != null)
            {
                // The count is stored as an unsigned int and cast to int; a value above
                // int.MaxValue becomes negative, and the loop then adds nothing.
                int iFrameCount = (int)m_pLoadFile.readInt();
                for (int i = 0; i < iFrameCount; ++i)
                {
                    // Frames are appended to whatever the list already holds, so an earlier Reset
                    // should have cleared it for the list to match the file.
                    m_lFrames.Add(dcLeFrame.Load(m_pLoadFile, this));
                }

                FileIO.close(m_pLoadFile);
                m_pLoadFile = null;

                return true;
            }

            return false;
        }

        // store the level information to enable the reset template on playtest
        public void BackupFrameInfo()
        {
            // Each frame records its own state; Reset calls Restore on every frame when
            // ResetTemplate is set, so frames added after this backup get Restore called without a
            // matching Backup.
            for (int i = 0, count = m_lFrames.Count; i < count; ++i)
            {
                m_lFrames[i].Backup();
            }
        }

        /// <summary>
        /// Builds the relative path EditorLevels\zone\level with backslash separators. For example,
        /// 'zoneA' and 'one.phys' give EditorLevels\zoneA\one.phys.
        /// </summary>
        public void SetCurrentLevelFile(String pLevelFile, String pZoneDirectory)
        {
            m_sCurrentLevelFile = "EditorLevels\\" + pZoneDirectory + "\\" + pLevelFile;
        }

        /// <summary>
        /// Counts every entry, including any null ones, unlike getConcreteFrameCount.
        /// </summary>
        public int GetFrameCount()
        {
            return m_lFrames.Count;
        }

        // Save out PNG image
        public void createCustomScreenshot()
        {
            //create a target to draw to
            int iScreenshotHeight = CUSTOM_PREVIEW_HEIGHT;
            // Draws the application's render target onto a quad in an offscreen target and writes
            // it twice as PNG in the level's folder. The first copy is at the target's own size;
            // the second is scaled to the smaller preview size and gets an 'iphone_' prefix. The
            // current custom zone and level ids pick the names, so that zone must exist.
            // Afterwards the method clears the screen, redraws the HUD and hides the loading view.
            int iScreenshotWidth = CUSTOM_PREVIEW_WIDTH;

            dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(syveTiaManager.getInstance().GetCommon().CurrentCustomZone - 1);
            String sLevelName = pZone.getLevelName(syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId - 1);
            String pFilename = "EditorLevels";
            pFilename += "\\" + pZone.getDirectoryName();
            // The last four characters of the level name are dropped and 'png' is appended. For
            // example, 'one.phys' becomes 'one.' plus 'png', which is 'one.png'.
            pFilename += "\\" + sLevelName.Substring(0, sLevelName.Length - 4);
            pFilename += "png";

            // The width and height arguments receive CUSTOM_PREVIEW_HEIGHT (256) and
            // CUSTOM_PREVIEW_WIDTH (340), so the target is 256 pixels wide and 340 tall, with no
            // mipmaps and no depth buffer.
            RenderTarget2D mRenderTarget = new RenderTarget2D(MainApp.graphics.GraphicsDevice, iScreenshotHeight, iScreenshotWidth, false, SurfaceFormat.Color, DepthFormat.None);

            // setup the draw target to render to
            MainApp.graphics.GraphicsDevice.SetRenderTarget(mRenderTarget);

            // create triangle array
            VertexPositionColorTexture[] pTriangleList = new VertexPositionColorTexture[6];

            // All six vertices are opaque white, which leaves texture colors unchanged when vertex
            // color is multiplied in.
            for (int i = 0; i < pTriangleList.Length; i++)
            {
                pTriangleList[i].Color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
            }

            // color corners
            // top left
            Vector2 pTopLeft = new Vector2(0.0f, 0.0f);
            // bottom left
            Vector2 pBottomLeft = new Vector2(0.0f, 1.0f);
            // bottom right
            Vector2 pBottomRight = new Vector2(1.0f, 1.0f);
            // top right
            Vector2 pTopRight = new Vector2(1.0f, 0.0f);

            // triangle list
            // texture coordinate for the vertex texture
            pTriangleList[0].TextureCoordinate.X = pTopLeft.X;
            // Two triangles share the top-left and bottom-right corners, (TL, BL, BR) and (TL, BR,
            // TR), and together cover the texture from 0 to 1 on both axes.
            pTriangleList[0].TextureCoordinate.Y = pTopLeft.Y;
            pTriangleList[1].TextureCoordinate.X = pBottomLeft.X;
            pTriangleList[1].TextureCoordinate.Y = pBottomLeft.Y;
            pTriangleList[2].TextureCoordinate.X = pBottomRight.X;
            pTriangleList[2].TextureCoordinate.Y = pBottomRight.Y;
            pTriangleList[3].TextureCoordinate.X = pTopLeft.X;
            pTriangleList[3].TextureCoordinate.Y = pTopLeft.Y;
            pTriangleList[4].TextureCoordinate.X = pBottomRight.X;
            pTriangleList[4].TextureCoordinate.Y = pBottomRight.Y;
            pTriangleList[5].TextureCoordinate.X = pTopRight.X;
            pTriangleList[5].TextureCoordinate.Y = pTopRight.Y;

            // Half sizes: 256 / 2 = 128 and 340 / 2 = 170, computed as integers before the
            // conversion to float. Here 'width' comes from the height constant.
            float width = iScreenshotHeight / 2;
            float height = iScreenshotWidth / 2;

            // build a rectangle
            Vector2 vMin = new Vector2(-width, -height);
            // The corner order matches the texture coordinates above: (-w,-h) takes TL, (-w,h) BL,
            // (w,h) BR and (w,-h) TR.
            Vector2 vMax = new Vector2(-width, height);
            Vector2 vMax2 = new Vector2(width, height);
            Vector2 vMin2 = new Vector2(width, -height);

            Vector2[] vPoints = new Vector2[6];
            vPoints[0] = vMin;
            vPoints[1] = vMax;
            vPoints[2] = vMax2;
            vPoints[3] = vMin;
            vPoints[4] = vMax2;
            vPoints[5] = vMin2;

            // apply the level texture
            Mat22 rR = new Mat22(0);
            // Mat22(0) builds a zero-angle rotation, so the transform only shifts each corner by
            // (128, 170). That moves the quad from (-128,-170)..(128,170) to (0,0)..(256,340).
            Transform xf = new Transform(new Vector2(width, height), ref rR);

            // position of the scaled image
            Vector2 pPos = new Vector2(0, 0);
            for (int i = 0; i < pTriangleList.Length; i++)
            {
                pPos = MathUtils.Multiply(ref xf, new Vector2(vPoints[i].X, vPoints[i].Y));
                pTriangleList[i].Position = new Vector3(pPos.X, pPos.Y, 0);
            }

            Microsoft.Xna.Framework.Vector2 pScreenHalf = new Microsoft.Xna.Framework.Vector2(width, height);
            Microsoft.Xna.Framework.Vector2 pTargetMin = -pScreenHalf;
            Microsoft.Xna.Framework.Vector2 pTargetMax = pScreenHalf;

            // The projection spans -170..170 from left to right and -128..128 from bottom to top:
            // Y extents are used for left/right, X extents for bottom/top, and depth runs from 0
            // to 10.
            MainApp.getInstance.getHudEffect.Projection = Matrix.CreateOrthographicOffCenter(pTargetMin.Y, pTargetMax.Y, pTargetMin.X, pTargetMax.X, 0, 10);

            // The world matrix first shifts the quad back by (-128, -170), centring it on the
            // origin, and then applies the physics view's HUD rotation.
            Microsoft.Xna.Framework.Matrix translation = Microsoft.Xna.Framework.Matrix.Multiply(Microsoft.Xna.Framework.Matrix.CreateTranslation(-width, -height, 0), PhysicsView.getInstance().m_hudRotMat);

            // tells the effect to use default rotation in case the prim already computes the world matrox
            MainApp.getInstance.getHudEffect.World = translation;

            // store the current sampler
            SamplerState pState = MainApp.graphics.GraphicsDevice.SamplerStates[0];
            
            // change the sampler to allow the image to wrap
            MainApp.graphics.GraphicsDevice.SamplerStates[0] = MainApp.getInstance.getNonPowerOfTwoSampler;

            // The quad is textured with the application's render target, through the effect's
            // first pass.
            MainApp.getInstance.getHudEffect.Texture = MainApp.getInstance.getRenderTarget;
            MainApp.getInstance.getHudEffect.CurrentTechnique.Passes[0].Apply();
            // Two triangles from the six vertices, starting at index 0.
            MainApp.graphics.GraphicsDevice.DrawUserPrimitives<VertexPositionColorTexture>(PrimitiveType.TriangleList, pTriangleList, 0, 2);

            // Puts back the sampler saved before the draw, so later drawing keeps its previous
            // sampling and addressing.
            MainApp.graphics.GraphicsDevice.SamplerStates[0] = pState;

            // Unbinds the offscreen target, returning drawing to the back buffer, before its
            // pixels are saved.
            MainApp.graphics.GraphicsDevice.SetRenderTarget(null);

            // save the file to disk
            MemoryStream pImageStream = new MemoryStream();
            mRenderTarget.SaveAsPng(pImageStream, iScreenshotHeight, iScreenshotWidth);
            
            // The file is sized to the exact PNG length; if it can't be created, this image is not
            // written and the method carries on.
            FileIO pFile = FileIO.createInstance((uint)pImageStream.Length, pFilename);
            if (pFile != null)
            {
                // GetBuffer returns the stream's whole internal array, which can be longer than
                // the data, so only Length bytes are passed on.
                pFile.writeStream(pImageStream.GetBuffer(), (uint)pImageStream.Length);
                FileIO.close(pFile);
            }
            
            pImageStream.Close();

            // save the iphone version
            iScreenshotHeight = CUSTOM_PREVIEW_HEIGHT_IPHONE;
            // Second PNG: the same 256x340 render scaled to 128 wide by 192 tall, again passing
            // the height constant as the width.
            iScreenshotWidth = CUSTOM_PREVIEW_WIDTH_IPHONE;

            pFilename = "EditorLevels";
            pFilename += "\\" + pZone.getDirectoryName();
            // For example, 'one.phys' gives 'iphone_one.png' in the same folder.
            pFilename += "\\iphone_" + sLevelName.Substring(0, sLevelName.Length - 4);
            pFilename += "png";

            pImageStream = new MemoryStream();
            mRenderTarget.SaveAsPng(pImageStream, iScreenshotHeight, iScreenshotWidth);

            pFile = FileIO.createInstance((uint)pImageStream.Length, pFilename);
            if (pFile != null)
            {
                pFile.writeStream(pImageStream.GetBuffer(), (uint)pImageStream.Length);
                FileIO.close(pFile);
            }
            
            pImageStream.Close();

            // cleanup rendertarget
            mRenderTarget = null;

            // The back buffer is cleared to white and the HUD redrawn. The loading view is then
            // hidden and its alpha set back to 1, undoing what setupForScreenshot set.
            MainApp.graphics.GraphicsDevice.Clear(Color.White);
            syveTiaManager.getInstance().GetHudView().Render();
            syveTiaManager.getInstance().GetHudView().LoadingView.setHidden(true);
            syveTiaManager.getInstance().GetHudView().LoadingView.setAlpha(1.0f);
        }

        // setup the enviro for the screenshot
        public void setupForScreenshot()
        {
            // Forwards with bLevelDefault false.
            setupForScreenshot(false);
        }

        /// <summary>
        /// Switches to screenshot mode and puts the camera at the level's default zoom and offset,
        /// so each preview frames the level the same way. It also refreshes the building height for
        /// the HUD and shows the loading view fully transparent. Call it before
        /// createCustomScreenshot, which hides that view again and restores its alpha. m_pLevel
        /// must be set by Reset first.
        /// </summary>
        public void setupForScreenshot(bool bLevelDefault)
        {
            syveTiaManager.getInstance().setGameMode(syveTiaManager.eGameMode.GAME_MODE_SCREENSHOT);

            m_pLevel.GetCamera().m_fCameraZoom = syveTiaManager.getInstance().GetCommon().LevelDefaultZoom;
            m_pLevel.GetCamera().m_vCameraOffset = syveTiaManager.getInstance().GetCommon().CameraDefaultOffset;

            // Leaves the recomputed building height in dcCommon for the HUD to read; unlike
            // getBuildingHeight, nothing zeroes it afterwards.
            syveTiaManager.getInstance().GetCommon().calculateBuildingHeight();
            syveTiaManager.getInstance().BehindPhysicsHud.UpdateBuildingHeight();

            syveTiaManager.getInstance().GetHudView().LoadingView.setHidden(false);
            syveTiaManager.getInstance().GetHudView().LoadingView.setAlpha(0.0f);
            if (syveTiaManager.getInstance().GameMode != syveTiaManager.eGameMode.GAME_MODE_TEST_SAVE)
            {
                PhysicsView.getInstance().SwapBuffers = false;
            }
        }


        /// <summary>
        /// True from a Load or LoadDownload that read a valid header until LoadFrames consumes the
        /// file or a failed Load clears it.
        /// </summary>
        public bool isLoading()
        {
            if (m_pLoadFile == null)
                return false;
            return true;
        }

        // save out the grid, snap and tutorial settings
        public void SaveSettings()
        {
            // 5 bytes: a 2-byte version and three 1-byte bools, written in the order LoadSettings
            // reads them.
            uint iFileSize = sizeof(ushort) + sizeof(bool) * 3;
            FileIO pFile = FileIO.createInstance(iFileSize, "dc_editorSettings.dat");
            pFile.writeShort(saveSettingsVersion);
            pFile.writeBool(m_bShowGrid);
            pFile.writeBool(m_bSnapToFrames);
            pFile.writeBool(m_bShowTutorial);
            FileIO.close(pFile);
        }

        /// <summary>
        /// The three flags are read only from a non-empty file whose first short equals
        /// saveSettingsVersion (4). A missing, empty or other-version file leaves the current
        /// values, which start as true.
        /// </summary>
        public void LoadSettings()
        {
            FileIO pFile = FileIO.createInstance("dc_editorSettings.dat");
            if (pFile != null)
            {
                if (pFile.getLength() > 0)
                {
                    ushort iVersion = pFile.readShort();
                    if (iVersion == saveSettingsVersion)
                    {
                        m_bShowGrid = pFile.readBool();
                        m_bSnapToFrames = pFile.readBool();
                        m_bShowTutorial = pFile.readBool();
                    }
                }

                FileIO.close(pFile);
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; changes made through it show up in Save, the counts
        /// and every lookup here.
        /// </summary>
        public List<dcLeFrame> GetFrameList()
        {
            return m_lFrames;
        }
        public bool ShowGrid
        {
            get { return m_bShowGrid; }
            set { m_bShowGrid = value; }
        }
        public bool SnapToFrames
        {
            get { return m_bSnapToFrames; }
            set { m_bSnapToFrames = value; }
        }
        public bool ShowTutorial
        {
            get { return m_bShowTutorial; }
            set { m_bShowTutorial = value; }
        }

        /// <summary>
        /// Moves the tutorial on one step, wrapping after the last. END (11) plus 1 is COUNT (12),
        /// which becomes NONE (-1). From NONE the next step is LOADING (0), which has no case
        /// below. Each call restarts the step timer, sets up the HUD for the new step and pops
        /// views back to the physics view, then shows the new step's popup. Leaving to NONE reloads
        /// the level instead.
        /// </summary>
        public void changeTutorialState()
        {
            m_eTutorialState += 1;
            if (m_eTutorialState == eEditorTutorialState.TUTORIAL_STATE_COUNT)
            {
                m_eTutorialState = eEditorTutorialState.TUTORIAL_STATE_NONE;
            }
            m_fElapsedTutorialTime = 0.0f;

            syveTiaManager.getInstance().GetHudView().setupForEditorTutorial(m_eTutorialState);

            ViewManager.getInstance().popTillView(PhysicsView.getInstance());
            
            switch(m_eTutorialState)
            {
                // Leaving the tutorial does the same as endTutorial: it resets the manager and
                // reloads the level from the temporary save file.
                case eEditorTutorialState.TUTORIAL_STATE_NONE:
                    {
                        PhysicsView.getInstance().togglePause(true, false);
                        syveTiaManager.getInstance().GetCommon().LoadBombPos = false;
                        syveTiaManager.getInstance().Reset();

                        // pZone is used without a null check, so the current custom zone must
                        // exist at this point.
                        dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(syveTiaManager.getInstance().GetCommon().CurrentCustomZone - 1);
                        // With bTempSave true, the name arguments don't choose the path; the zone
                        // and level ids are read back from the temporary file.
                        Load(pZone.getLevelName(syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId - 1), pZone.getDirectoryName(), true);
                        EngineManager.Instance.GetAudioManager().setFadeManual(false);
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_WELCOME:
                    {
                        dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                        if (pGenericPopupView != null)
                        {
                            pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                            pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_1)); 
                            ViewManager.getInstance().pushView(pGenericPopupView, false);
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_CREATE_FRAME:
                    {
                        // The made-frames counter restarts from zero for this step;
                        // updateFramesMadeCount raises it.
                        m_iFramesMadeCount = 0;
                        dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                        if (pGenericPopupView != null)
                        {
                            pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                            pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_2));
                            ViewManager.getInstance().pushView(pGenericPopupView, false);
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_CREATE_MORE_FRAMES:
                    {
                        dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                        if (pGenericPopupView != null)
                        {
                            pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                            pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_3A));
                            ViewManager.getInstance().pushView(pGenericPopupView, false);
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_MOVE_FRAME:
                    {
                        dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                        if (pGenericPopupView != null)
                        {
                            pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                            pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_4A));
                            ViewManager.getInstance().pushView(pGenericPopupView, false);
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_ROTATE_FRAME:
                    {
                        dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                        if (pGenericPopupView != null)
                        {
                            pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                            pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_5A));
                            ViewManager.getInstance().pushView(pGenericPopupView, false);
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_SCALE_FRAME:
                    {
                        dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                        if (pGenericPopupView != null)
                        {
                            pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                            pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_6A));
                            ViewManager.getInstance().pushView(pGenericPopupView, false);
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_CHANGE_ENDCAPS:
                    {
                        dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                        if (pGenericPopupView != null)
                        {
                            pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_7A);
                            pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_7A));
                            ViewManager.getInstance().pushView(pGenericPopupView, false);
                        }

                        // If a frame is already selected, both edges and the material controls are
                        // shown for it at once.
                        if (syveTiaManager.getInstance().SelectedFrame != null)
                        {
                            syveTiaManager.getInstance().ShowLeftEdge = true;
                            syveTiaManager.getInstance().ShowRightEdge = true;
                            syveTiaManager.getInstance().ShowMaterial = true;
                            syveTiaManager.getInstance().SelectedFrame.ChangeSelectedHold();
                            syveTiaManager.getInstance().ShowEdges(Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Vector2.Zero);
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_ZOOM_IN:
                    {
                        dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                        if (pGenericPopupView != null)
                        {
                            pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                            pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_8A));
                            ViewManager.getInstance().pushView(pGenericPopupView, false);
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_PAN:
                    {
                        dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                        if (pGenericPopupView != null)
                        {
                            pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                            pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_9A));
                            ViewManager.getInstance().pushView(pGenericPopupView, false);
                        }

                        // Cleared on entry so only a pan made during this step counts toward
                        // moving on.
                        syveTiaManager.getInstance().PannedView = false;
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_ZOOM_OUT:
                    {
                        dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                        if (pGenericPopupView != null)
                        {
                            pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                            pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_10A));
                            ViewManager.getInstance().pushView(pGenericPopupView, false);
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_END:
                    {
                        dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                        if (pGenericPopupView != null)
                        {
                            pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_LARGE);
                            pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_11));
                            ViewManager.getInstance().pushView(pGenericPopupView, false);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Polls the current step once per frame. Nothing happens while a touch is down, so the
        /// timer pauses. The timer sums fElapsedTime and is divided by 1000 for the seconds tests,
        /// so it is treated as milliseconds. A hint is pushed only when the popup view isn't
        /// already current. After a hint the timer goes back to 0. Setting it to 2000 or 5000 holds
        /// it at the threshold, so the test repeats on each call until the condition changes.
        /// </summary>
        public void updateEditorTutorial(float fElapsedTime)
        {
            if (syveTiaManager.getInstance().TouchDown == true)
                return;

            m_fElapsedTutorialTime += fElapsedTime;
            float fWaitSeconds = (m_fElapsedTutorialTime / 1000.0f);
            switch (m_eTutorialState)
            {
                case eEditorTutorialState.TUTORIAL_STATE_WELCOME:
                    {
                        // The welcome and move steps keep the timer at 0, so this method never
                        // shows a timed hint for them.
                        m_fElapsedTutorialTime = 0.0f;
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_CREATE_FRAME:
                    {
                        // wait 5 seconds before forcing the popup to show - wait for previous
                        // popup to be completed
                        if (fWaitSeconds >= 5.0f && ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().GenericPopupView)
                        {
                            // For example, at 16 ms per call about 313 untouched calls reach 5
                            // seconds; the hint then reappears after every further 5 seconds
                            // without a touch.
                            ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                            dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                            if (pGenericPopupView != null)
                            {
                                pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_2));
                                ViewManager.getInstance().pushView(pGenericPopupView, false);
                            }
                            m_fElapsedTutorialTime = 0.0f;
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_CREATE_MORE_FRAMES:
                    {
                        if (fWaitSeconds >= 5.0f && ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().GenericPopupView)
                        {
                            ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                            dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                            if (pGenericPopupView != null)
                            {
                                pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_3B));
                                ViewManager.getInstance().pushView(pGenericPopupView, false);
                            }
                            m_fElapsedTutorialTime = 0.0f;
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_MOVE_FRAME:
                    {
                        m_fElapsedTutorialTime = 0.0f;
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_ROTATE_FRAME:
                    {
                        if (fWaitSeconds >= 2.0f && ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().GenericPopupView)
                        {
                            // The reminder appears only when no frame is selected and none is
                            // being painted; otherwise the timer stays at 2 seconds and the test
                            // repeats next call.
                            if (syveTiaManager.getInstance().SelectedFrame == null && syveTiaManager.getInstance().PaintFrame == false)
                            {
                                ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                                dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                                if (pGenericPopupView != null)
                                {
                                    pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                    pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_5B));
                                    ViewManager.getInstance().pushView(pGenericPopupView, false);
                                }
                                m_fElapsedTutorialTime = 0.0f;
                            }
                            else
                            {
                                // wait for the frame to be deselected
                                m_fElapsedTutorialTime = 2000.0f;
                            }
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_SCALE_FRAME:
                    {
                        if (fWaitSeconds >= 2.0f && ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().GenericPopupView)
                        {
                            if (syveTiaManager.getInstance().SelectedFrame == null && syveTiaManager.getInstance().PaintFrame == false)
                            {
                                ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                                dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                                if (pGenericPopupView != null)
                                {
                                    pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                    pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_6B));
                                    ViewManager.getInstance().pushView(pGenericPopupView, false);
                                }
                                m_fElapsedTutorialTime = 0.0f;
                            }
                            else
                            {
                                // wait for the frame to be deselected
                                m_fElapsedTutorialTime = 2000.0f;
                            }
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_CHANGE_ENDCAPS:
                    {
                        if (fWaitSeconds >= 5.0f && ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().GenericPopupView)
                        {
                            // Three hints depend on the selection and the advanced flag. 7C is for
                            // nothing selected with advanced unused. 7D is for a frame selected
                            // with advanced unused. 7E is for nothing selected after advanced was
                            // used. Any other case, such as painting, holds the timer at 5000.
                            if (syveTiaManager.getInstance().PaintFrame == false && syveTiaManager.getInstance().SelectedFrame == null && m_bAdvancedBtnUsed == false)
                            {
                                //  wait for a frame to be selected in order to show this popup
                                ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                                dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                                if (pGenericPopupView != null)
                                {
                                    pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                    pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_7C));
                                    ViewManager.getInstance().pushView(pGenericPopupView, false);
                                }
                                m_fElapsedTutorialTime = 0.0f;
                            }
                            else if (syveTiaManager.getInstance().PaintFrame == false && syveTiaManager.getInstance().SelectedFrame != null && m_bAdvancedBtnUsed == false)
                            {
                                //  wait for the player to click the advanced button
                                ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                                dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                                if (pGenericPopupView != null)
                                {
                                    pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                    pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_7D));
                                    ViewManager.getInstance().pushView(pGenericPopupView, false);
                                }
                                m_fElapsedTutorialTime = 0.0f;
                            }
                            else if (syveTiaManager.getInstance().PaintFrame == false && syveTiaManager.getInstance().SelectedFrame == null && m_bAdvancedBtnUsed == true)
                            {
                                //  wait for a frame to be selected in order to show this popup - the player deselected the frame after activating the advanced state
                                ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                                dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                                if (pGenericPopupView != null)
                                {
                                    pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                    pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_7E));
                                    ViewManager.getInstance().pushView(pGenericPopupView, false);
                                }
                                m_fElapsedTutorialTime = 0.0f;
                            }
                            else
                            {
                                m_fElapsedTutorialTime = 5000.0f;
                            }
                        }

                        // skip if the advanced button has been activated and no frame is selected
                        if (m_bAdvancedBtnUsed == true && syveTiaManager.getInstance().SelectedFrame == null)
                        {
                            // Checked on every call, outside the timer test, so this step ends
                            // once the advanced button has been used and the selection is cleared.
                            changeTutorialState();
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_ZOOM_IN:
                    {
                        if (fWaitSeconds >= 5.0f && ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().GenericPopupView)
                        {
                            // Hints show while the player isn't holding two valid touches: 8C when
                            // no frame is selected, 8D when one is.
                            if (syveTiaManager.getInstance().PaintFrame == false && syveTiaManager.getInstance().SelectedFrame == null && (syveTiaManager.getInstance().GetHudView().GetTouchCount() != 2 || syveTiaManager.getInstance().GetHudView().isSecondTouchValid() != true))
                            {
                                //  wait for 2 valid touches to show this popup
                                ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                                dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                                if (pGenericPopupView != null)
                                {
                                    pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                    pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_8C));
                                    ViewManager.getInstance().pushView(pGenericPopupView, false);
                                }
                                m_fElapsedTutorialTime = 0.0f;
                            }
                            else if (syveTiaManager.getInstance().PaintFrame == false && syveTiaManager.getInstance().SelectedFrame != null && (syveTiaManager.getInstance().GetHudView().GetTouchCount() != 2 || syveTiaManager.getInstance().GetHudView().isSecondTouchValid() != true))
                            {
                                ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                                dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                                if (pGenericPopupView != null)
                                {
                                    pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                    pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_8D));
                                    ViewManager.getInstance().pushView(pGenericPopupView, false);
                                }
                                m_fElapsedTutorialTime = 0.0f;
                            }
                            else
                            {
                                m_fElapsedTutorialTime = 5000.0f;
                            }
                        }

                        // if the default zoom was changed and both touches are removed, advance the tutorial
                        if (syveTiaManager.getInstance().GetHudView().GetTouchCount() == 0 && syveTiaManager.getInstance().GetCommon().LevelDefaultZoom != m_pLevel.GetCamera().m_fCameraZoom)
                        {
                            // Any zoom that differs from LevelDefaultZoom counts once every touch
                            // is lifted; for example, zooming from 1.0 to 1.2 and releasing moves
                            // on to the pan step.
                            changeTutorialState();
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_PAN:
                    {
                        if (fWaitSeconds >= 5.0f && ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().GenericPopupView)
                        {
                            // In this step the hint depends on the zoom still equalling the
                            // default, not on the selection.
                            if (syveTiaManager.getInstance().PaintFrame == false && syveTiaManager.getInstance().GetCommon().LevelDefaultZoom == m_pLevel.GetCamera().m_fCameraZoom && (syveTiaManager.getInstance().GetHudView().GetTouchCount() != 2 || syveTiaManager.getInstance().GetHudView().isSecondTouchValid() != true))
                            {
                                //  wait for 2 valid touches to show this popup
                                ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                                dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                                if (pGenericPopupView != null)
                                {
                                    pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                    pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_9A));
                                    ViewManager.getInstance().pushView(pGenericPopupView, false);
                                }
                                m_fElapsedTutorialTime = 0.0f;
                            }
                            else
                            {
                                m_fElapsedTutorialTime = 5000.0f;
                            }
                        }
                        else if (fWaitSeconds >= 2.0f && syveTiaManager.getInstance().PaintFrame == false && syveTiaManager.getInstance().GetCommon().LevelDefaultZoom == m_pLevel.GetCamera().m_fCameraZoom && (syveTiaManager.getInstance().GetHudView().GetTouchCount() != 2 || syveTiaManager.getInstance().GetHudView().isSecondTouchValid() != true))
                        {
                            // Runs when the first test fails, that is before 5 seconds or while
                            // the popup view is current, once at least 2 seconds have passed.
                            // Unlike the branch above, it does not pop back to the physics view
                            // first.
                            dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                            if (pGenericPopupView != null)
                            {
                                pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_9B));
                                ViewManager.getInstance().pushView(pGenericPopupView, false);
                            }
                            m_fElapsedTutorialTime = 0.0f;
                        }

                        // if the camera was panned and both touches are removed, advance the tutorial
                        // force wait for player to read the previous tutorial popup
                        if (ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().GenericPopupView && syveTiaManager.getInstance().GetHudView().GetTouchCount() == 0 && syveTiaManager.getInstance().PannedView == true)
                        {
                            changeTutorialState();

                            // Cleared after moving on so the pan flag can't carry into later
                            // steps.
                            syveTiaManager.getInstance().PannedView = false;
                        }
                    }
                    break;

                case eEditorTutorialState.TUTORIAL_STATE_ZOOM_OUT:
                    {
                        if (fWaitSeconds >= 5.0f && ViewManager.getInstance().getCurrentView() != syveTiaManager.getInstance().GenericPopupView)
                        {
                            if (syveTiaManager.getInstance().PaintFrame == false && syveTiaManager.getInstance().SelectedFrame == null && (syveTiaManager.getInstance().GetHudView().GetTouchCount() != 2 || syveTiaManager.getInstance().GetHudView().isSecondTouchValid() != true))
                            {
                                ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                                dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                                if (pGenericPopupView != null)
                                {
                                    pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                    pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_10B));
                                    ViewManager.getInstance().pushView(pGenericPopupView, false);
                                }
                                m_fElapsedTutorialTime = 0.0f;
                            }
                            else if (syveTiaManager.getInstance().PaintFrame == false && syveTiaManager.getInstance().SelectedFrame != null && (syveTiaManager.getInstance().GetHudView().GetTouchCount() != 2 || syveTiaManager.getInstance().GetHudView().isSecondTouchValid() != true))
                            {
                                ViewManager.getInstance().popTillView(PhysicsView.getInstance());
                                dcGenericPopupView pGenericPopupView = syveTiaManager.getInstance().GenericPopupView;
                                if (pGenericPopupView != null)
                                {
                                    pGenericPopupView.setPopupType(ePopupType.POPUP_IPHONE_TUTORIAL_BASIC);
                                    pGenericPopupView.setDescriptionText(EngineManager.Instance.GetString(TextConstants.TEXT_ETUTORIAL_STEP_10C));
                                    ViewManager.getInstance().pushView(pGenericPopupView, false);
                                }
                                m_fElapsedTutorialTime = 0.0f;
                            }
                            else
                            {
                                m_fElapsedTutorialTime = 5000.0f;
                            }
                        }

                        // if the default zoom was restored and both touches are removed, advance the tutorial
                        if (syveTiaManager.getInstance().GetHudView().GetTouchCount() == 0 && syveTiaManager.getInstance().GetCommon().LevelDefaultZoom == m_pLevel.GetCamera().m_fCameraZoom)
                        {
                            // Ends the step once the zoom is back at LevelDefaultZoom with no
                            // touches; the floats are compared exactly, so the zoom must match to
                            // the last bit.
                            changeTutorialState();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Restarts the hint timer, so the next timed hint waits a full interval.
        /// </summary>
        public void resetTutorialTime()
        {
            m_fElapsedTutorialTime = 0.0f;
        }

        public eEditorTutorialState getTutorialState()
        {
            return m_eTutorialState;
        }

        /// <summary>
        /// Any state other than NONE counts as active, including LOADING and END.
        /// </summary>
        public bool isTutorialActive()
        {
            if (m_eTutorialState == eEditorTutorialState.TUTORIAL_STATE_NONE)
                return false;
            return true;
        }

        /// <summary>
        /// Leaves the tutorial from any step. It sets NONE directly rather than stepping, updates
        /// the HUD and pops back to the physics view. It then resets the manager and reloads from
        /// the temporary save file. The current custom zone must exist, since pZone is used without
        /// a check.
        /// </summary>
        public void endTutorial()
        {
            m_eTutorialState = eEditorTutorialState.TUTORIAL_STATE_NONE;
            syveTiaManager.getInstance().GetHudView().setupForEditorTutorial(m_eTutorialState);
            ViewManager.getInstance().popTillView(PhysicsView.getInstance());

            PhysicsView.getInstance().togglePause(true, false);
            syveTiaManager.getInstance().GetCommon().LoadBombPos = false;
            syveTiaManager.getInstance().Reset();

            dcCustomZone pZone = syveTiaManager.getInstance().ZoneManager.getCustomZone(syveTiaManager.getInstance().GetCommon().CurrentCustomZone - 1);
            Load(pZone.getLevelName(syveTiaManager.getInstance().GetCommon().CurrentCustomLevelId - 1), pZone.getDirectoryName(), true);
            EngineManager.Instance.GetAudioManager().setFadeManual(false);
        }

        /// <summary>
        /// Adjusts a screen position and picks an angle and flip for a tutorial element by
        /// quadrant. X is compared with half the actual screen height and Y with half the width.
        /// Above the X half, the angle is 270 and X decreases by iOffsetX; otherwise the angle is
        /// 90 and X increases. Y always moves toward the half, and bFlip is true when both or
        /// neither exceed their halves. For example, with halves 240 and 160, (300,100) and offsets
        /// (20,30) becomes (280,130), 270, no flip.
        /// </summary>
        public void determineTutorialLocation(ref bool bFlip, ref float fAngle, ref int iScreenX, ref int iScreenY, int iOffsetX, int iOffsetY)
        {
            if (iScreenX > MainApp.getInstance.getActualScreenHeightHalf())
            {
                iScreenX -= iOffsetX;

                if (iScreenY > MainApp.getInstance.getActualScreenWidthHalf())
                {
                    bFlip = true;
                    fAngle = 270.0f;

                    iScreenY -= iOffsetY;
                }
                else
                {
                    bFlip = false;
                    fAngle = 270.0f;
                        
                    iScreenY += iOffsetY;
                }
            }
            else
            {
                iScreenX += iOffsetX;

                if (iScreenY > MainApp.getInstance.getActualScreenWidthHalf())
                {
                    bFlip = false;
                    fAngle = 90.0f;

                    iScreenY -= iOffsetY;
                }
                else
                {
                    bFlip = true;
                    fAngle = 90.0f;

                    iScreenY += iOffsetY;
                }
            }
        }

        /// <summary>
        /// Adds one; the create-frame tutorial step resets it to 0.
        /// </summary>
        public void updateFramesMadeCount()
        {
            m_iFramesMadeCount += 1;
        }
        public int getFramesMadeCount()
        {
            return m_iFramesMadeCount;
        }

        // variables
        // Level being edited
        private itlPhysicsLevel m_pLevel;
        // Template Manager
        private dcTemplateManager m_pTemplateManager;
        // All the frames
        private List<dcLeFrame> m_lFrames;
        /// <summary>
        /// Slot 1 starts with one bomb and slot 2 empty, matching the defaults Reset applies to a
        /// new level.
        /// </summary>
        private int m_iBombCount1 = 1;
        private int m_iBombCount2 = 0;
        private dcAiBomb.eBombType m_eBombType1;
        private dcAiBomb.eBombType m_eBombType2 = dcAiBomb.eBombType.BOMB_TYPE_NONE;
        // pass height for the level
        private float m_fPassHeight = 15.0f;
        // the current level file
        private String m_sCurrentLevelFile = "";
        // the template level id
        private uint m_iTemplateLevel;
        // pointer to the file to load only after the level has successfully loaded
        private FileIO m_pLoadFile;

        /// <summary>
        /// Written first in every level file. Files with another version are not read, so changing
        /// this value makes existing files load nothing.
        /// </summary>
        public const ushort saveCustomLevelVersion = 1;
        /// <summary>
        /// Must match the first short of the settings file for its flags to be read.
        /// </summary>
        public const ushort saveSettingsVersion = 4;

        /// <summary>
        /// Preview sizes; createCustomScreenshot passes each HEIGHT constant as the image width,
        /// giving 256x340 and 128x192 PNGs.
        /// </summary>
        public const int CUSTOM_PREVIEW_WIDTH = 340;
        public const int CUSTOM_PREVIEW_HEIGHT = 256;

        public const int CUSTOM_PREVIEW_WIDTH_IPHONE = 192;
        public const int CUSTOM_PREVIEW_HEIGHT_IPHONE = 128;

        public const int CUSTOM_MAX_FRAMES = 50;
        public const int MIN_TEST_SAVE_FRAMES = 1;
        public const int MIN_TEST_SAVE_CONCRETE = 1;

        // settings variables
        private bool m_bShowGrid = true;
        private bool m_bSnapToFrames = true;
        private bool m_bShowTutorial = true;

        // tutorial variables
        private float m_fElapsedTutorialTime;
        /// <summary>
        /// Starts at NONE, so isTutorialActive is false until changeTutorialState first steps it to
        /// LOADING.
        /// </summary>
        private eEditorTutorialState m_eTutorialState = eEditorTutorialState.TUTORIAL_STATE_NONE;
        private int m_iFramesMadeCount;
        /// <summary>
        /// Set through AdvancedBtnUsed and cleared by Reset; the end-caps step chooses its hint and
        /// moves on based on it.
        /// </summary>
        private bool m_bAdvancedBtnUsed;

        /// <summary>
        /// NONE is -1, so LOADING is 0 and the steps run from 0 to 11 in order. COUNT (12) is only
        /// the wrap marker for changeTutorialState, which relies on this declaration order.
        /// </summary>
        public enum eEditorTutorialState
        {
            TUTORIAL_STATE_NONE = -1,
            TUTORIAL_STATE_LOADING,
            TUTORIAL_STATE_WELCOME,
            TUTORIAL_STATE_CREATE_FRAME,
            TUTORIAL_STATE_CREATE_MORE_FRAMES,
            TUTORIAL_STATE_MOVE_FRAME,
            TUTORIAL_STATE_ROTATE_FRAME,
            TUTORIAL_STATE_SCALE_FRAME,
            TUTORIAL_STATE_CHANGE_ENDCAPS,
            TUTORIAL_STATE_ZOOM_IN,
            TUTORIAL_STATE_PAN,
            TUTORIAL_STATE_ZOOM_OUT,
            TUTORIAL_STATE_END,
            TUTORIAL_STATE_COUNT
        }

        /// <summary>
        /// Read by the end-caps tutorial step; setting it true while no frame is selected makes
        /// that step move on at its next update.
        /// </summary>
        public bool AdvancedBtnUsed
        {
            get { return m_bAdvancedBtnUsed; }
            set { m_bAdvancedBtnUsed = value; }
        }
    }
}
