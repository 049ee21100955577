/*
 * Checks that archive key constants are the hashes of their file names, and that values written
 * with FileIO read back equal, in the order written, after reset.
 */
using ELVEVIO;
using Implode;
using Xunit;

namespace Tests
{
	public class DataFormatTests
	{
		[Fact]
		public void ArchiveKeysAreTheHashesOfTheFileNames()
		{
			Assert.Equal(pak.PAK_MainMenu_cfg, elvevioHash.hashValue("MainMenu.cfg"));
			Assert.Equal(0u, elvevioHash.hashValue(""));
		}

		[Fact]
		public void FileIOWritersReadBackThroughItsReaders()
		{
			FileIO pFile = FileIO.createInstance(64);
			pFile.writeInt(0x12345678);
			pFile.writeShort(0xBEEF);
			pFile.writeFloat(2.5f);
			pFile.writeBool(true);
			pFile.writeString("zone");
			pFile.writeString("a\\nb", true);
			pFile.reset();

			// 0x12 is the high byte of 0x12345678, so writeInt puts the most significant byte
			// first.
			Assert.Equal(0x12u, pFile.readByte());
			pFile.reset();
			Assert.Equal(0x12345678u, pFile.readInt());
			Assert.Equal((ushort)0xBEEF, pFile.readShort());
			Assert.Equal(2.5f, pFile.readFloat());
			Assert.True(pFile.readBool());
			Assert.Equal("zone", pFile.readString(false));
			Assert.Equal("a\nb", pFile.readString(true));
		}
	}
}
