using ELVEVIO;
using Implode;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The save file's rules, on files of their own beside the game's dc_savegame.dat.
	/// </summary>
	[Collection("game")]
	public class SaveGameTests
	{
		private const string FILE = "rule_save.dat";

		public SaveGameTests(GameFixture game)
		{
		}

		private static dcSaveGame NewSave()
		{
			dcSaveGame save = dcSaveGame.createInstance();
			save.InitSave();
			return save;
		}

		/// <summary>
		/// Marks the first iCount projects of a zone cleared, as a won level does.
		/// </summary>
		private static void Clear(dcSaveGame save, int iZone, int iCount)
		{
			for (int i = 1; i <= iCount; ++i)
			{
				dcSaveGame.dcSaveLevel level = save.UnlockLevel(elvevioHash.hashValue("project_" + iZone + "_" + (i < 10 ? "0" : "") + i + ".phys"));
				level.levelState = (int)dcSaveGame.eLevelStates.LEVEL_COMPLETE;
				level.highestScoreAchieved = 100;
				level.levelGrade = (int)dcCommon.eDemolitionGrade.DEMOLITION_GRADE_A;
			}
		}

		private static byte[] Stored(string pszFile)
		{
			FileIO file = FileIO.createInstance(pszFile);
			byte[] data = new byte[file.getLength()];
			file.readStream(data, file.getLength());
			return data;
		}

		/// <summary>
		/// Stores the data with a correct checksum, as SecureFileIO writes it.
		/// </summary>
		private static void StoreChecked(byte[] data)
		{
			SecureFileIO file = SecureFileIO.createInstance((uint)data.Length, FILE);
			file.writeStream(data, (uint)data.Length);
			SecureFileIO.close(file);
		}

		[Fact]
		public void ASaveLoadsBackAndABrokenOrUnknownOneIsRefused()
		{
			dcSaveGame save = NewSave();
			Clear(save, 1, 3);
			save.calculateScoreInfo();
			save.Save(FILE);
			byte[] good = Stored(FILE);

			dcSaveGame loaded = dcSaveGame.createInstance();
			Assert.True(loaded.Load(FILE));
			Assert.Equal(300, loaded.m_iTotalPayout);
			Assert.Equal(3, loaded.getZoneLevelsCompleted(1));

			// A changed byte fails the checksum: the file is refused like a missing one, and the
			// start then makes a fresh save.
			byte[] data = (byte[])good.Clone();
			data[10] ^= 0x40;
			FileIO file = FileIO.createInstance((uint)data.Length, FILE);
			file.writeStream(data, (uint)data.Length);
			FileIO.close(file);
			Assert.False(dcSaveGame.createInstance().Load(FILE));

			// A version it does not know (1 or 7) or a wrong header gives a fresh save.
			foreach (byte[] change in new[] { new byte[] { 3, 1 }, new byte[] { 3, 7 }, new byte[] { 0, (byte)'X' } })
			{
				data = new byte[good.Length - 4];
				System.Array.Copy(good, data, data.Length);
				data[change[0]] = change[1];
				StoreChecked(data);
				loaded = dcSaveGame.createInstance();
				Assert.True(loaded.Load(FILE));
				Assert.Equal(0, loaded.m_iTotalPayout);
				Assert.Equal(1, loaded.getZoneUnlockCount());
			}

			// Version 2, the oldest it reads, has no level ids, custom or download zone, cheat or
			// trial fields: difficulty, zone, the zone lists and one cleared level.
			SecureFileIO v2 = SecureFileIO.createInstance(66, FILE);
			foreach (byte b in new byte[] { (byte)'V', (byte)'E', (byte)'R', 2 })
			{
				v2.writeByte(b);
			}
			v2.writeInt((uint)dcCommon.eDifficulty.DIFFICULTY_VETERAN);
			v2.writeInt(1);
			v2.writeByte(1);
			v2.writeByte(1);
			v2.writeByte(1);
			v2.writeInt(700);
			v2.writeByte(1);
			v2.writeInt(elvevioHash.hashValue("project_1_01.phys"));
			foreach (uint i in new uint[] { 700, (uint)dcCommon.eDemolitionGrade.DEMOLITION_GRADE_B, (uint)dcSaveGame.eLevelStates.LEVEL_COMPLETE, 1, 1 })
			{
				v2.writeInt(i);
			}
			v2.writeString("project_1_01.phys");
			v2.writeInt(elvevioHash.hashValue("project_1_02.phys"));
			SecureFileIO.close(v2);
			loaded = dcSaveGame.createInstance();
			Assert.True(loaded.Load(FILE));
			Assert.Equal(dcCommon.eDifficulty.DIFFICULTY_VETERAN, syveTiaManager.getInstance().GetCommon().Difficulty);
			Assert.Equal(700, loaded.m_iTotalPayout);
			Assert.Equal((int)dcCommon.eDemolitionGrade.DEMOLITION_GRADE_B, loaded.getLevelGrade(elvevioHash.hashValue("project_1_01.phys")));
			syveTiaManager.getInstance().GetCommon().Difficulty = dcCommon.eDifficulty.DIFFICULTY_CASUAL;
			FileIO.remove(FILE);
		}

		[Fact]
		public void ZonesUnlockAfterSevenClearsAndTheTrialStopsAtZoneTwo()
		{
			int iUnlocked = 0;
			dcSaveGame save = NewSave();
			Clear(save, 1, dcCommon.LEVELS_TO_UNLOCK_NEXT_ZONE - 1);
			save.UnlockZone(ref iUnlocked);
			Assert.Equal(0, iUnlocked);
			Assert.Equal(1, save.getZoneUnlockCount());
			Clear(save, 1, dcCommon.LEVELS_TO_UNLOCK_NEXT_ZONE);
			save.UnlockZone(ref iUnlocked);
			Assert.Equal(2, iUnlocked);
			Assert.Equal(2, save.getZoneUnlockCount());

			// In the trial zone 3 is reported but not unlocked, and the current zone is held to 2.
			Clear(save, 2, dcCommon.LEVELS_TO_UNLOCK_NEXT_ZONE);
			save.UnlockZone(ref iUnlocked);
			Assert.Equal(3, iUnlocked);
			Assert.Equal(2, save.getZoneUnlockCount());
			syveTiaManager.getInstance().GetCommon().CurrentOfficialZone = 3;
			save.Save(FILE);
			Assert.True(dcSaveGame.createInstance().Load(FILE));
			Assert.Equal(2, syveTiaManager.getInstance().GetCommon().CurrentOfficialZone);

			// The same save opened in the full game unlocks the zone the trial held back.
			Guide.IsTrialMode = false;
			try
			{
				dcSaveGame full = dcSaveGame.createInstance();
				Assert.True(full.Load(FILE));
				Assert.Equal(3, full.getZoneUnlockCount());
				Assert.False(full.m_bTrialVersion);
			}
			finally
			{
				Guide.IsTrialMode = true;
				FileIO.remove(FILE);
			}
		}
	}
}
