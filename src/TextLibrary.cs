/*
 * Loads the game's string table from a packed archive, using the entry for the current culture's
 * two-letter language prefix and falling back to the English entry when that is not found;
 * GetString then returns strings by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Implode
{
	class TextLibrary
	{
		private TextLibrary()
		{
		}

		/// <summary>
		/// Returns null for any index outside 0..Count-1 instead of throwing.
		/// </summary>
		public string GetString(int index)
		{
			if((index >= 0) && (index < m_text.Count))
			{
				return m_text[index];
			}

			return null;
		}

		public static TextLibrary createInstance(string pszArchiveFilename)
		{
			TextLibrary textLibrary = new TextLibrary();

			CultureInfo currentCulture = CultureInfo.CurrentCulture;
			// For example, culture "fr-FR" gives "fr.dat", and its hash selects the archive entry.
			string nameBuffer = currentCulture.Name.Substring(0, 2) + ".dat";

			uint hashed = ELVEVIO.elvevioHash.hashValue(nameBuffer);
			ELVEVIO.elvevioInputStream archive = ELVEVIO.elvevioInputStream.createInstance(hashed, pszArchiveFilename);

			if(archive == null)
			{
				hashed = ELVEVIO.elvevioHash.hashValue("en.dat");
				archive = ELVEVIO.elvevioInputStream.createInstance(hashed, pszArchiveFilename);
			}

			if(archive != null)
			{
				uint uiFileSize = (uint)archive.size();
				byte[] pTextFileBuffer = archive.transferBuffer();

				archive.close();

				FileIO pTextFile = FileIO.createInstance(uiFileSize, pTextFileBuffer);

				if (pTextFile != null)
				{
					// The data opens with a short holding the string count, followed by that many
					// strings.
					int count = (int)pTextFile.readShort();
					textLibrary.m_text = new List<string>(count);

					for (int index = 0; index < count; index++)
					{
						textLibrary.m_text.Add(pTextFile.readString(true));
					}

					FileIO.close(pTextFile);
				}
				else
				{
					textLibrary.m_text = new List<string>();
				}
			}

			return textLibrary;
		}

		protected List<string> m_text;
	}
}
