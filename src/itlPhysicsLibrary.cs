/*
 * Loads a physics archive made of a header with the level count, the animation controllers, the
 * settings, and a table of one 4-byte value per level, and it keeps the one level that is
 * currently loaded. The file overload of createInstance reads straight through to a chosen level
 * inside the same file. The archive overload reads only the header and the level hash table, after
 * which loadLevel opens a level by hash from the engine pak file. getVariable reads one named
 * variable from a level's data without building the level.
 */
namespace Implode
{
   using System;
   using System.Collections.Generic;

   /// <summary>
   /// Physics Lib class
   /// </summary>
   public class itlPhysicsLibrary
   {
      /// Current Level
      private itlPhysicsLevel m_pLevel;
      private List<itlAnimationController> m_pListofAnimationControllers;
      private List<itlSettings> m_pListOfSettings;
      /// <summary>
      /// Filled only by the archive overload; getLevelHash reads from it.
      /// </summary>
      private List<uint> m_pListOfLevels;
      /// <summary>
      /// Set only by the archive overload; the file overload writes the count to PhysicsView but
      /// leaves this field at its default of zero.
      /// </summary>
      private short m_iLevelCount;

      // Properties
      /// Current level
      public itlPhysicsLevel CurrentLevel { get { return m_pLevel; } }

      /// animationcontroller
      public List<itlAnimationController> ListOfAnimationControllers { get { return m_pListofAnimationControllers; } }

      private itlPhysicsLibrary()
      { }

      /// <summary>
      /// Runs when the garbage collector finalises the library; it deletes the level, then each
      /// controller and each setting, then the lists themselves.
      /// </summary>
      ~itlPhysicsLibrary()
      {
         m_pListOfLevels     = null;
         itlUtil.SAFE_DELETE(m_pLevel);

         for (int i = 0; i < m_pListofAnimationControllers.Count; ++i)
         {
            itlUtil.SAFE_DELETE(m_pListofAnimationControllers[i]);
         }

         itlUtil.SAFE_DELETE(m_pListofAnimationControllers);

         for (int i = 0; i < m_pListOfSettings.Count; ++i)
         {
            itlUtil.SAFE_DELETE(m_pListOfSettings[i]);
         }

         itlUtil.SAFE_DELETE(m_pListOfSettings);
      }

      /// createInstance
      public static itlPhysicsLibrary createInstance(FileIO pFile, int levelToLoad)
      {
         ///! create instance
         itlPhysicsLibrary pInstance = new itlPhysicsLibrary();

         if (pInstance == null)
            ///! return NULL
            return null;

         // The level count and the controller count come first as shorts, then the controllers,
         // then a settings count and the settings; reading in any other order misaligns every
         // later field.
         ushort LevelCount = pFile.readShort();
         ushort animationcontrollers = pFile.readShort();

         pInstance.m_pListofAnimationControllers = new List<itlAnimationController>();
         for (ushort a = 0; a < animationcontrollers; ++a)
         {
            pInstance.m_pListofAnimationControllers.Add(itlAnimationController.createInstance(pFile));
         }

         ushort settingslistcount = pFile.readShort();

         pInstance.m_pListOfSettings = new List<itlSettings>();
         for (ushort a = 0; a < settingslistcount; ++a)
         {
            pInstance.m_pListOfSettings.Add(itlSettings.createInstance(pFile));
         }

         PhysicsView.getInstance().TotalLevelCount = LevelCount;
         // Skips the table entries before the chosen level, reads that level's value, then skips
         // that many bytes plus the rest of the table. With 5 levels and levelToLoad 2, it skips 8
         // bytes, reads entry 2, then skips that value plus 8 before the level is built from the
         // stream.
         pFile.skip((uint)(levelToLoad * 4));
         uint levelHash = pFile.readInt();
         pFile.skip((uint)(levelHash + ((LevelCount - levelToLoad - 1) * 4)));
         pInstance.m_pLevel = itlPhysicsLevel.createInstance(pFile, pInstance);
         
         return pInstance;
      }

      /// createInstance
      public static itlPhysicsLibrary createInstance(uint iFileHash, string pszArchiveFilename)
      {
         ///! create instance
         itlPhysicsLibrary pInstance = new itlPhysicsLibrary();

         if (pInstance == null)
            ///! return NULL
            return null;

         ELVEVIO.elvevioInputStream pInput = ELVEVIO.elvevioInputStream.createInstance(iFileHash, pszArchiveFilename);
         uint iSize                = (uint)(pInput.size());
         byte[] pData              = pInput.transferBuffer();
         // The whole archive entry is copied into a byte buffer and read through FileIO, which is
         // closed once the level table has been read.
         FileIO pFile              = FileIO.createInstance(iSize, pData);
                  
         pInstance.m_iLevelCount   = (short)pFile.readShort();
         ushort animationcontrollers = pFile.readShort();

         pInstance.m_pListofAnimationControllers = new List<itlAnimationController>(animationcontrollers);

         for (ushort a = 0; a < animationcontrollers; ++a)
         {
            pInstance.m_pListofAnimationControllers.Add(itlAnimationController.createInstance(pFile));
         }

         ushort settingslistcount = pFile.readShort();

         pInstance.m_pListOfSettings = new List<itlSettings>(settingslistcount);

         for (ushort a = 0; a < settingslistcount; ++a)
         {
            pInstance.m_pListOfSettings.Add(itlSettings.createInstance(pFile));
         }
         
         PhysicsView.getInstance().TotalLevelCount = pInstance.m_iLevelCount;

         // One hash per level follows the settings, stored in level order.
         pInstance.m_pListOfLevels = new List<uint>(pInstance.m_iLevelCount);

         for (int a = 0; a < pInstance.m_iLevelCount; ++a)
         {
            pInstance.m_pListOfLevels.Add(pFile.readInt());
         }

         FileIO.close(pFile);

         return pInstance;
      }

      /// loadLevel
      public void loadLevel(uint levelHash)
      {
         // The previous level is deleted first, so m_pLevel stays null if the new stream or file
         // cannot be opened.
         if (m_pLevel != null)
         {
            itlUtil.SAFE_DELETE(m_pLevel);
            m_pLevel = null;
         }

         ELVEVIO.elvevioInputStream pInput = ELVEVIO.elvevioInputStream.createInstance(levelHash, EngineManager.Instance.g_szPakFile);

         if (pInput != null)
         {
            int iSize = pInput.size();
            byte[] pData = pInput.transferBuffer();
            pInput = null;

            FileIO pFile = FileIO.createInstance((uint)iSize, pData);

            if (pFile != null)
            {
               m_pLevel = itlPhysicsLevel.createInstance(pFile, this);
               FileIO.close(pFile);
            }
         }
      }

      /// levelUnload
      public void levelUnload()
      {
         if (m_pLevel != null)
         {
            itlUtil.SAFE_DELETE(m_pLevel);
            m_pLevel = null;
         }
      }

      public itlSettings getSettings(int iIndex)
      {
         // Out-of-range indices, negative ones included, give null instead of throwing.
         if (iIndex >= 0 && iIndex < m_pListOfSettings.Count)
            return m_pListOfSettings[iIndex];
         else
            return null;
      }

      public uint getLevelHash(int iIndex)
      {
         // Returns 0 for an index of 0 or below, or at or past the level count; other indices come
         // from the table read by the archive overload.
         if (iIndex > 0 && iIndex < m_iLevelCount)
            return m_pListOfLevels[iIndex];
         else
            return 0;
      }

      public int getLevelCount()
      {
         return m_iLevelCount;
      }

      /// <summary>
      /// Parses only enough of the level data to reach its variable table and returns the float
      /// stored for iVariable. It returns 0 when the stream or file is missing or when no entry
      /// matches.
      /// </summary>
      public float getVariable(uint levelHash, uint iVariable)
      {
         ELVEVIO.elvevioInputStream pInput = ELVEVIO.elvevioInputStream.createInstance(levelHash, EngineManager.Instance.g_szPakFile);
         float iReturn = 0.0f;

         if (pInput != null)
         {
            int iSize = pInput.size();
            byte[] pData = pInput.transferBuffer();
            pInput = null;

            FileIO pFile = FileIO.createInstance((uint)iSize, pData);

            if (pFile != null)
            {
               pFile.skip(12); /// IPHS + 2byte version + int version
               pFile.readString(false);
               // After the fixed header and the string, 10 more bytes come before the layer count.
               pFile.skip(10);

               int iNumLayers = pFile.readShort(); // get number of layers

               for (short a = 0; a < iNumLayers; ++a)
               {
                  // Each layer holds two lists, each a byte count followed by that many 2-byte
                  // entries, then 11 fixed bytes; counts of 3 and 1 skip 6 bytes, then 2, then 11.
                  int i = pFile.readByte();
                  pFile.skip((uint)(2 * i));
                  i = pFile.readByte();
                  pFile.skip((uint)(2 * i));
                  pFile.skip(11);
               }

               short iVars = (short)pFile.readShort();

               // Each variable entry is a 4-byte hash followed by a 4-byte float; the float of a
               // non-matching entry is skipped so the next hash lines up.
               for (short a = iVars; a > 0; --a)
               {
                  int iCompHash = (int)pFile.readInt();

                  if (iCompHash == iVariable)
                  {
                     iReturn = pFile.readFloat();
                     break;
                  }
                  else
                  {
                     pFile.skip(4);
                  }
               }
               // The file is closed whether the loop found a match or ran out of entries.
               FileIO.close(pFile);
            }
         }
         return iReturn;
      }
   }
}
