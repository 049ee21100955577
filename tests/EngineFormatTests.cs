using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Box2D.XNA;
using ELVEVIO;
using Implode;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The engine's own readers: archive mount and inflate, font measuring and layout, the level's
	/// BODY records. In the "game" collection: the archive manager is one instance that the running
	/// game reads through too, and the font and the level loader use the game's sprite library and
	/// engine.
	/// </summary>
	[Collection("game")]
	public class EngineFormatTests
	{
		public EngineFormatTests(GameFixture game)
		{
		}

		/// <summary>
		/// Writes into buffer, with FileIO's writers, an archive header (magic, version, unused
		/// byte, u16 count, u32 refresh) and the table of (name hash, info word); the entries go
		/// after it, at 12 + 8 * count, written by the caller.
		/// </summary>
		private static FileIO Pak(byte[] buffer, string[] names, uint[] infos)
		{
			FileIO file = FileIO.createInstance((uint)buffer.Length, buffer);
			foreach (byte b in new byte[] { (byte)'E', (byte)'P', (byte)'A', (byte)'K', 4, 0 })
			{
				file.writeByte(b);
			}
			file.writeShort((ushort)names.Length);
			file.writeInt(0);
			for (int i = 0; i < names.Length; ++i)
			{
				file.writeInt(elvevioHash.hashValue(names[i]));
				file.writeInt(infos[i]);
			}
			return file;
		}

		private static string Save(string name, byte[] data)
		{
			string path = Path.Combine(AppContext.BaseDirectory, "Content", name + ".pak");
			File.WriteAllBytes(path, data);
			return path;
		}

		private static byte[] Read(string entry, string archive)
		{
			return elvevioResMgr.getResMgrPtr().readFile(elvevioHash.hashValue(entry), archive);
		}

		[Fact]
		public void ArchiveEntriesReadBackStoredPackedAndFromAPartAndABadHeaderIsRefused()
		{
			byte[] text = System.Text.Encoding.ASCII.GetBytes(string.Concat(System.Linq.Enumerable.Repeat("demolish ", 40)));
			MemoryStream zlib = new MemoryStream();
			using (ZLibStream zip = new ZLibStream(zlib, CompressionLevel.Optimal))
			{
				zip.Write(text, 0, text.Length);
			}
			byte[] packed = zlib.ToArray();
			uint iPackedSize = 8 + (uint)packed.Length;

			// Base archive: a stored entry, a compressed one, one whose unpacked size is more than
			// its stream holds, and a compressed one at offset 7 of part 3 (info bits 26-30).
			uint iStored = 12 + 4 * 8;
			byte[] pak = new byte[iStored + 10 + 2 * iPackedSize];
			FileIO file = Pak(pak, new[] { "stored.bin", "packed.bin", "short.bin", "part.bin" },
				new uint[] { iStored, 0x80000000u | (iStored + 10), 0x80000000u | (iStored + 10 + iPackedSize), 0x80000000u | (3u << 26) | 7 });
			file.writeInt(6);
			file.writeStream(System.Text.Encoding.ASCII.GetBytes("stored"), 6);
			file.writeInt((uint)packed.Length);
			file.writeInt((uint)text.Length);
			file.writeStream(packed, (uint)packed.Length);
			file.writeInt((uint)packed.Length);
			file.writeInt((uint)text.Length + 1);
			file.writeStream(packed, (uint)packed.Length);

			byte[] part = new byte[7 + iPackedSize];
			file = FileIO.createInstance((uint)part.Length, part);
			file.skip(7);
			file.writeInt((uint)packed.Length);
			file.writeInt((uint)text.Length);
			file.writeStream(packed, (uint)packed.Length);

			List<string> files = new List<string> { Save("rule_arc", pak), Save("rule_arc3", part) };
			try
			{
				Assert.Equal("stored", System.Text.Encoding.ASCII.GetString(Read("stored.bin", "rule_arc")));
				Assert.Equal(text, Read("packed.bin", "rule_arc"));
				Assert.Equal(text, Read("part.bin", "rule_arc"));
				Assert.Null(Read("short.bin", "rule_arc"));
				Assert.Null(Read("missing.bin", "rule_arc"));

				// A wrong version or magic is refused; the good archive mounts again after.
				foreach (int[] change in new[] { new[] { 4, 3 }, new[] { 4, 5 }, new[] { 3, 'X' } })
				{
					byte[] bad = (byte[])pak.Clone();
					bad[change[0]] = (byte)change[1];
					files.Add(Save("rule_bad" + files.Count, bad));
					Assert.Null(Read("stored.bin", "rule_bad" + (files.Count - 1)));
					Assert.NotNull(Read("stored.bin", "rule_arc"));
				}
			}
			finally
			{
				files.ForEach(File.Delete);
			}
		}

		/// <summary>
		/// A font of the form font.flb holds, read through an archive: line height 16; 'i' advances
		/// 4, 'm' 12, '.' 2 and ' ' 5 (sprite 255: drawn as nothing). The glyphs are sprites of the
		/// set the game's own font uses.
		/// </summary>
		private static Font RuleFont()
		{
			elvevioInputStream gameFont = elvevioInputStream.createInstance(elvevioHash.hashValue("font.flb"), EngineManager.Instance.g_szPakFile);
			gameFont.readByte();
			byte iSet = gameFont.readByte();

			byte[] pak = new byte[12 + 8 + 4 + 3 + 4 * 4];
			FileIO file = Pak(pak, new[] { "font.flb" }, new uint[] { 20 });
			file.writeInt(3 + 4 * 4);
			file.writeByte(iSet);
			file.writeByte(16);
			file.writeByte(4);
			foreach (uint glyph in new uint[] { 'i' << 16 | 4, 'm' << 16 | 12, '.' << 16 | 2, ' ' << 16 | 255 << 8 | 5 })
			{
				file.writeInt(glyph);
			}
			string path = Save("rule_font", pak);
			try
			{
				return Font.createInstance(elvevioInputStream.createInstance(elvevioHash.hashValue("font.flb"), "rule_font"), EngineManager.Instance.GetSpriteLibrary());
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void FontMeasuresPrunesWrapsAndAligns()
		{
			Font font = RuleFont();
			Assert.Equal(28, font.getTextWidth("mim"));
			Assert.Equal(36, font.getTextWidth("mi\nmmm"));
			Assert.Equal(12, font.getTextWidth("m#"));
			Assert.Equal("mm..", font.pruneString("mmmm", 30, ".."));
			Assert.Equal("..", font.pruneString("mmmm", 3, ".."));

			// "i i mm" at width 15: "i i" (13) fits, "mm" (24) is a word too wide for any line and
			// keeps its own. Lines run down from the block's top at +height/2; the spaces draw
			// nothing.
			VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[60];
			int iCount = 0, iWidth = 0, iHeight = 0;
			font.FillBuffers(ref vertices, "i i mm", ref iCount, ref iWidth, ref iHeight, Font.Alignment.ALIGN_LEFT, Font.TextAlignment.ALIGN_TEXT_LEFT, 1.0f, 15.0f);
			Assert.Equal(new[] { 24, 24, 32 }, new[] { iCount, iWidth, iHeight });
			Assert.Equal(new Vector3(0, 16, 0), vertices[1].Position);
			Assert.Equal(new Vector3(9, 16, 0), vertices[7].Position);
			Assert.Equal(new Vector3(0, 0, 0), vertices[13].Position);

			// At twice the size "i i" (26) no longer fits in 20; the block is centred on the origin
			// and each short line centred in the block.
			font.FillBuffers(ref vertices, "i i mm", ref iCount, ref iWidth, ref iHeight, Font.Alignment.ALIGN_CENTER, Font.TextAlignment.ALIGN_TEXT_CENTER, 2.0f, 20.0f);
			Assert.Equal(new[] { 24, 48, 96 }, new[] { iCount, iWidth, iHeight });
			Assert.Equal(new Vector3(-4, 48, 0), vertices[1].Position);
			Assert.Equal(new Vector3(-4, 16, 0), vertices[7].Position);
			Assert.Equal(new Vector3(-24, -16, 0), vertices[13].Position);

			// No width: one line.
			font.FillBuffers(ref vertices, "i i mm", ref iCount, ref iWidth, ref iHeight, Font.Alignment.ALIGN_LEFT, Font.TextAlignment.ALIGN_TEXT_LEFT, 1.0f, 0.0f);
			Assert.Equal(new[] { 24, 42, 16 }, new[] { iCount, iWidth, iHeight });
		}

		private static void Bytes(FileIO file, params byte[] values)
		{
			Array.ForEach(values, file.writeByte);
		}

		private static void Shorts(FileIO file, params ushort[] values)
		{
			Array.ForEach(values, file.writeShort);
		}

		private static void Floats(FileIO file, params float[] values)
		{
			Array.ForEach(values, file.writeFloat);
		}

		/// <summary>
		/// A MATERIAL record: density, friction, restitution 0.25, no texture, neither stickable
		/// nor draggable (two zero bytes), no sound, then the filter and the sensor flag.
		/// </summary>
		private static void Material(FileIO file, float fDensity, float fFriction, short iGroup, ushort iCategory, ushort iMask, bool bSensor)
		{
			Floats(file, fDensity, fFriction, 0.25f);
			Shorts(file, 0, 0, 0, (ushort)iGroup, iCategory, iMask);
			file.writeBool(bSensor);
		}

		[Fact]
		public void TheLevelLoaderReadsABodyWithAPolygonAndACircle()
		{
			FileIO file = FileIO.createInstance(512);
			// Level header: no game data, render index 0, size, name, config, settings, gravity;
			// no timers, variables, statements or sensors; two materials.
			file.writeInt(0);
			file.writeInt(0);
			Floats(file, 100, 100);
			file.writeString("rule");
			file.writeInt(0);
			file.writeShort(0);
			Floats(file, 0, -10);
			Shorts(file, 0, 0, 0, 0, 2);
			Material(file, 2.0f, 0.5f, 0, 1, 0xFFFF, false);
			Material(file, 1.0f, 0.125f, -2, 4, 0xFFFB, true);
			// No regions, no music, one physics layer with one body.
			file.writeShort(0);
			file.writeInt(0xFFFFFFFF);
			Bytes(file, 1, (byte)itlPhysicsLevel.LAYER.PHYSICS);
			file.writeShort(1);

			// BODY: dynamic at (3, 4), angle 0.5, named "vip", fixed rotation, two fixtures.
			file.writeByte(2);
			Floats(file, 3, 4, 0.5f);
			file.writeInt(elvevioHash.hashValue("vip"));
			file.writeBool(true);
			file.writeShort(2);
			// A 2x2 box of material 0 in sensor 2's list, no statements.
			Bytes(file, 0, 1);
			file.writeShort(2);
			Bytes(file, 0, 1, 4);
			Floats(file, -1, -1, 1, -1, 1, 1, -1, 1);
			// A circle of material 1 at (3, 0), radius 0.5, in statements 0 and 1.
			Bytes(file, 1, 0, 2);
			Shorts(file, 0, 1);
			file.writeByte(0);
			Floats(file, 3, 0, 0.5f);

			// No joints, particle generators, graphics, render regions, textures or sounds.
			Shorts(file, 0, 0, 0, 0, 0, 0);
			file.reset();

			itlPhysicsLevel level = itlPhysicsLevel.createInstance(file, EngineManager.Instance.GetPhysicsLibrary());
			itlPhysicsBody physicsBody = Assert.Single(level.ListOfBodies);
			Body body = physicsBody.Body;
			Assert.Equal(BodyType.Dynamic, body._type);
			Assert.Equal(new Vector2(3, 4), body.GetPosition());
			Assert.Equal(0.5f, body.GetAngle());
			Assert.False(physicsBody.getIsRotationAllowed());

			itlPhysicsBodyData data = (itlPhysicsBodyData)body.GetUserData();
			Assert.Same(physicsBody, data.Body);
			Assert.Equal(elvevioHash.hashValue("vip"), data.Name);
			Assert.Same(body, level.GetUniqueBodyFromMap(data.UniqueId));
			List<Body> named = new List<Body>();
			level.GetPhysicsBodies(elvevioHash.hashValue("vip"), ref named);
			Assert.Same(body, Assert.Single(named));

			// The fixture read last heads the body's list.
			Fixture circle = body._fixtureList;
			Fixture box = circle.GetNext();

			PolygonShape boxShape = (PolygonShape)box.GetShape();
			Assert.Equal(4, boxShape._vertexCount);
			Assert.Equal(new Vector2(1, 1), boxShape._vertices[2]);
			Assert.Equal(new[] { 2.0f, 0.5f, 0.25f }, new[] { box._density, box._friction, box._restitution });
			Assert.False(box.IsSensor());
			itlPhysicsShapeData boxData = (itlPhysicsShapeData)box.GetUserData();
			Assert.Equal(new short[] { 2 }, boxData.SensorList.ToArray());
			Assert.Empty(boxData.StatementList);

			CircleShape circleShape = (CircleShape)circle.GetShape();
			Assert.Equal(new Vector2(3, 0), circleShape._p);
			Assert.Equal(0.5f, circleShape._radius);
			Assert.Equal(new[] { 1.0f, 0.125f }, new[] { circle._density, circle._friction });
			Assert.True(circle.IsSensor());
			Assert.Equal(new Filter { groupIndex = -2, categoryBits = 4, maskBits = 0xFFFB }, circle._filter);
			itlPhysicsShapeData circleData = (itlPhysicsShapeData)circle.GetUserData();
			Assert.Equal(1, circleData.MaterialIndex);
			Assert.Equal(new short[] { 0, 1 }, circleData.StatementList.ToArray());
		}
	}
}
