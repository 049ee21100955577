/*
 * Reads a table of sprite sets from an archive stream and creates each set's texture on demand,
 * caching it in a list indexed by set number. Sets are level-specific or global according to
 * isLevelSpecific. loadTextures and the parameterless unloadTexture act only on level-specific
 * sets. loadGlobalTextures, loadGlobalTexturesFromList and unloadGlobalTextures act only on global
 * sets, while loadTexture and unloadTexture(int) act on any set. Each texture created is bound and
 * given its set's U and V clamping, and a null slot means that set is not loaded.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Implode
{
    /// <summary>
    /// The constructor is private, so libraries are only built through createInstance.
    /// </summary>
    public class elvevioSpriteLibrary
    {
        /// <summary>
        /// The set count is read as a byte, so set indices never exceed 254 and 255 cannot clash
        /// with a real set.
        /// </summary>
        public const byte INVALID_SPRITE_ID = 255;
        public const byte INVALID_SPRITE_SET = 255;

        /// <summary>
        /// Parallel to m_pTextureList: index i in both lists refers to sprite set i.
        /// </summary>
        private List<elvevioSpriteSetData> m_aSpriteSets;
        private List<itlTexture> m_pTextureList;
        private byte m_iSpriteSetCount;
        /// <summary>
        /// These lists are passed to each set's createInstance during load and read by set index
        /// whenever a texture is created.
        /// </summary>
        private List<bool> m_bClampU;
        private List<bool> m_bClampV;
        private string m_pArchiveFilename;
        /// <summary>
        /// Set by loadGlobalTextures and cleared by unloadGlobalTextures. While it is set,
        /// loadGlobalTextures does nothing.
        /// </summary>
        private bool m_bGlobalTexturesLoaded;

        /// <summary>
        /// Returns null when the stream cannot be opened. Any stream that was opened is closed
        /// before the method returns.
        /// </summary>
        public static elvevioSpriteLibrary createInstance(UInt32 iFileHash, string pszArchiveFilename)
        {
            elvevioSpriteLibrary pLibrary = null;

            ELVEVIO.elvevioInputStream pIis = ELVEVIO.elvevioInputStream.createInstance(iFileHash, pszArchiveFilename);
            if (pIis != null)
            {
                pLibrary = new elvevioSpriteLibrary();

                pLibrary.m_iSpriteSetCount = pIis.readByte();
                pLibrary.m_aSpriteSets = new List<elvevioSpriteSetData>(pLibrary.m_iSpriteSetCount);
                pLibrary.m_pTextureList = new List<itlTexture>(pLibrary.m_iSpriteSetCount);

                pLibrary.m_bClampU = new List<bool>(pLibrary.m_iSpriteSetCount);
                pLibrary.m_bClampV = new List<bool>(pLibrary.m_iSpriteSetCount);
                pLibrary.m_pArchiveFilename = pszArchiveFilename;

                if (!pLibrary.load(pIis, iFileHash, pszArchiveFilename))
                {
                    pLibrary = null;
                }

                pIis.close();
            }
            return pLibrary;
        }

		/// <summary>
		/// Frees every loaded level-specific texture and leaves global textures in place.
		/// </summary>
		public void unloadTexture()
		{
			for(byte iIndex = 0; iIndex < m_iSpriteSetCount; ++iIndex)
			{
				itlTexture pTexture = m_pTextureList[iIndex];
				if(pTexture != null)
				{
					if(m_aSpriteSets[iIndex].isLevelSpecific())
					{
						itlUtil.SAFE_DELETE(pTexture);
						m_pTextureList[iIndex] = null;
					}
				}
			}
		}

        /// <summary>
        /// Frees one set of either kind and ignores out-of-range indices. A later loadTexture
        /// creates it again.
        /// </summary>
        public void unloadTexture(int iSpriteSet)
        {
            if (iSpriteSet >= 0 && iSpriteSet < m_iSpriteSetCount)
            {
                itlTexture pTexture = m_pTextureList[iSpriteSet];
                itlUtil.SAFE_DELETE(pTexture);
                m_pTextureList[iSpriteSet] = null;
            }
        }

		/// <summary>
		/// Works like the parameterless unloadTexture but keeps one index. Passing -1 keeps
		/// nothing.
		/// </summary>
		public void unloadTextures(int iSpriteSetToSkip)
		{
			for(int iIndex = 0; iIndex < m_iSpriteSetCount; ++iIndex)
			{
				if(iIndex == iSpriteSetToSkip)
					continue;

				itlTexture pTexture = m_pTextureList[iIndex];
				if(pTexture != null)
				{
					if(m_aSpriteSets[iIndex].isLevelSpecific())
					{
						itlUtil.SAFE_DELETE(pTexture);
						m_pTextureList[iIndex] = null;
					}
				}
			}
		}

        /// <summary>
        /// Frees loaded global textures except the listed indices, then clears the loaded flag so
        /// the next loadGlobalTextures recreates the freed ones. Kept textures are not recreated
        /// because their slots are not null.
        /// </summary>
        public void unloadGlobalTextures(List<int> iTexturesToSkip)
        {
            bool bSkip = false;
            for (byte iIndex = 0; iIndex < m_iSpriteSetCount; ++iIndex)
            {
                itlTexture pTexture = m_pTextureList[iIndex];
                bSkip = false;

                for (byte iSkipIndex = 0; iSkipIndex < iTexturesToSkip.Count; iSkipIndex++)
                {
                    if (iIndex == iTexturesToSkip[iSkipIndex])
                    {
                        bSkip = true;
                    }
                }

                if (pTexture != null)
                {
                    if (!m_aSpriteSets[iIndex].isLevelSpecific() && !bSkip)
                    {
                        itlUtil.SAFE_DELETE(pTexture);
                        m_pTextureList[iIndex] = null;
                    }
                }
            }
            m_bGlobalTexturesLoaded = false;
        }

        /// <summary>
        /// Indices are not range-checked, so each entry must be a valid set index. Entries that are
        /// already loaded or level-specific are skipped. This does not set the global loaded flag.
        /// </summary>
        public void loadGlobalTexturesFromList(List<int> iTexturesToLoad)
        {
            for (byte iIndex = 0; iIndex < iTexturesToLoad.Count; iIndex++)
            {
                int iSpriteId = iTexturesToLoad[iIndex];
                if (m_pTextureList[iSpriteId] == null && !m_aSpriteSets[iSpriteId].isLevelSpecific())
                {
                    itlTexture pTexture = itlTexture.createInstance(m_aSpriteSets[iSpriteId].m_iFileHash, m_pArchiveFilename, m_aSpriteSets[iSpriteId].m_bCompressed);
                    m_pTextureList[iSpriteId] = pTexture;

                    if (pTexture != null)
                    {
                        pTexture.bind();

                        if (!m_bClampU[iSpriteId])
                        {
                            pTexture.dontClampU();
                        }
                        else
                        {
                            pTexture.clampU();
                        }

                        if (!m_bClampV[iSpriteId])
                        {
                            pTexture.dontClampV();
                        }
                        else
                        {
                            pTexture.clampV();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null or empty list does nothing, and out-of-range indices and global sets are skipped.
        /// If a texture fails to create, its slot stays null so a later call tries again.
        /// </summary>
        public void loadTextures(List<int> textureList)
        {
            if (textureList == null)
                return;
            if (textureList.Count == 0)
                return;
            itlTexture pTexture = null;

            for (int iSetIndex = 0; iSetIndex < textureList.Count; ++iSetIndex)
			{
                int iSpriteSet = textureList[iSetIndex];
				pTexture = null;
				if (iSpriteSet >= 0 && iSpriteSet < m_aSpriteSets.Count)
				{

                    if (m_aSpriteSets[iSpriteSet].isLevelSpecific() && m_pTextureList[iSpriteSet] == null)
					{
						pTexture = itlTexture.createInstance(m_aSpriteSets[iSpriteSet].m_iFileHash, m_pArchiveFilename, m_aSpriteSets[iSpriteSet].m_bCompressed);
						if(pTexture != null)
						{
							pTexture.bind();
							if (!m_bClampU[iSpriteSet])
							{
								pTexture.dontClampU();
							}
							else
							{
								pTexture.clampU();
							}

							if (!m_bClampV[iSpriteSet])
							{
								pTexture.dontClampV();
							}
							else
							{
								pTexture.clampV();
							}
							m_pTextureList[iSpriteSet] = pTexture;
						}
					}
				}

			}
		}

        /// <summary>
        /// Loads any set, global or level-specific, or returns the cached texture. A null result
        /// from createInstance is returned as null without binding.
        /// </summary>
        public itlTexture loadTexture(int iSpriteSet)
        {
            if (iSpriteSet >= 0 && iSpriteSet < m_aSpriteSets.Count)
            {
                if (m_pTextureList[iSpriteSet] != null)
                {
                    return m_pTextureList[iSpriteSet];
                }
                m_pTextureList[iSpriteSet] = itlTexture.createInstance(m_aSpriteSets[iSpriteSet].m_iFileHash, m_pArchiveFilename, m_aSpriteSets[iSpriteSet].m_bCompressed);
                if (m_pTextureList[iSpriteSet] == null)
                {
                    return null;
                }
                m_pTextureList[iSpriteSet].bind();

                if (!m_bClampU[iSpriteSet])
                {
                    m_pTextureList[iSpriteSet].dontClampU();
                }
                else
                {
                    m_pTextureList[iSpriteSet].clampU();
                }

                if (!m_bClampV[iSpriteSet])
                {
                    m_pTextureList[iSpriteSet].dontClampV();
                }
                else
                {
                    m_pTextureList[iSpriteSet].clampV();
                }
                return m_pTextureList[iSpriteSet];
            }
            return null;
        }

        /// <summary>
        /// Creates every unloaded global set in one pass. A failed create is skipped, but the flag
        /// is still set, so nothing is retried until unloadGlobalTextures runs.
        /// </summary>
        public void loadGlobalTextures(List<int> iTexturesToSkip)
        {
            if (m_bGlobalTexturesLoaded)
            {
                return;
            }

            for (byte iIndex = 0; iIndex < m_iSpriteSetCount; ++iIndex)
			{
				if( !m_aSpriteSets[iIndex].isLevelSpecific() && m_pTextureList[iIndex] == null)
				{
					m_pTextureList[iIndex] = itlTexture.createInstance(m_aSpriteSets[iIndex].m_iFileHash, m_pArchiveFilename, m_aSpriteSets[iIndex].m_bCompressed);
					if (m_pTextureList[iIndex] == null)
					{
						continue;
					}
					m_pTextureList[iIndex].bind();

					if (!m_bClampU[iIndex])
                    {
                        m_pTextureList[iIndex].dontClampU();
					}
					else
					{
						m_pTextureList[iIndex].clampU();
					}

					if (!m_bClampV[iIndex])
					{
                        m_pTextureList[iIndex].dontClampV();
					}
					else
					{
						m_pTextureList[iIndex].clampV();
					}
				}
			}

            m_bGlobalTexturesLoaded = true;

        }

		/// <summary>
		/// Adds one null texture slot and one set record per set, in stream order, so set i is
		/// built from the i-th record. It returns true in every case.
		/// </summary>
		private bool load(ELVEVIO.elvevioInputStream iis, UInt32 iFileHash, string pszArchiveFilename)
		{
			for(byte i = 0; i < m_iSpriteSetCount; ++i)
			{
				m_pTextureList.Add(null);
				
				elvevioSpriteSetData pSpriteSetData = elvevioSpriteSetData.createInstance(iis, m_iSpriteSetCount, m_bClampU, m_bClampV);
				m_aSpriteSets.Add(pSpriteSetData);

			}

			return true;
		}

		/// <summary>
		/// Returns the cached texture without loading it, or null for an out-of-range or unloaded
		/// set.
		/// </summary>
		public itlTexture getTexture(int iSpriteSet)
		{
			if(iSpriteSet < 0 || iSpriteSet >= m_pTextureList.Count)
				return null;
		
			return m_pTextureList[iSpriteSet];
		}

		public byte getNumSpriteSets()
		{
			return m_iSpriteSetCount;
		}

		/// <summary>
		/// Unlike getTexture, these index accessors do not range-check, so an index at or past the
		/// count throws from the list.
		/// </summary>
		public UInt32 getFileName(UInt32 iSpriteSet)
		{
			return m_aSpriteSets[(int)iSpriteSet].m_iFileHash;
		}

		public bool getCompressed(UInt32 iSpriteSet)
		{
			return m_aSpriteSets[(int)iSpriteSet].m_bCompressed;
		}

		/// <summary>
		/// Searches the sets in order for the file hash. When nothing matches it returns false, the
		/// same result as a matching uncompressed set.
		/// </summary>
		public bool getCompressedByFilename(UInt32 iFileHash)
		{
			for(int i = 0; i < m_iSpriteSetCount; i++)
			{
				if(m_aSpriteSets[i].m_iFileHash == iFileHash)
				{
					return m_aSpriteSets[i].m_bCompressed;
				}
			}

			return false;
		}

        /// <summary>
        /// Returns the cached texture of the first set with this hash, or null when no set matches
        /// or that set is not loaded.
        /// </summary>
        public itlTexture getByFilename(UInt32 iFileHash)
        {
            for (int i = 0; i < m_iSpriteSetCount; i++)
            {
                if (m_aSpriteSets[i].m_iFileHash == iFileHash)
                {
                    return m_pTextureList[i];
                }
            }

            return null;
        }

		public elvevioSpriteSetData getSpriteSet(UInt32 iIndex)
		{
			return m_aSpriteSets[(int)iIndex];
		}

		// Private Constructor/Destructor
		private elvevioSpriteLibrary()
		{
		}

		/// <summary>
		/// Frees every remaining texture, of either kind, when the library is finalized.
		/// </summary>
		~elvevioSpriteLibrary()
		{
            for (int i = 0; i < m_aSpriteSets.Count; i++)
            {
                m_aSpriteSets[i] = null;
            }
            m_aSpriteSets = null;

            for (int iCount  = 0; iCount < m_pTextureList.Count; ++iCount )
            {
                itlUtil.SAFE_DELETE(m_pTextureList[iCount]);
                m_pTextureList[iCount] = null;
            }

            m_pTextureList = null;
            m_pArchiveFilename = null;
		}
	}
}
