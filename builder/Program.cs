/*
 * Builds every content entry into one archive, then writes the archive, one silent XNB per sound
 * and about.txt under the output folder. The order of adds matters. The font's sprite set must be
 * appended before the sprite list is serialized, and the layouts must be in before gameui.txt's
 * names are checked against them. Levels.addAll receives the archive before gamephysics.dat is
 * added. Bad usage returns 2 and success returns 0, while data errors end the run with an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ContentBuilder
{
    /// <summary>
    /// Builds the game's content into the folder given as the first argument (the game's output
    /// folder): Content/windowsphone.pak (with the level files), Content/sounds/*.xnb and
    /// about.txt.
    /// </summary>
    public static class Program
    {
        public const string ARCHIVE = "Content/windowsphone.pak";

        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ContentBuilder OUTPUT_FOLDER");
                return 2;
            }
            string output = args[0];

            PakWriter pak = new PakWriter();

            SpriteSets sprites = new SpriteSets();
            // The returned set index goes into font.flb, and sprites.build on the next line
            // already counts this set.
            int iFontSet = sprites.addSet(BitmapFont.getSpriteSet());
            pak.add("gamesprite.dat", sprites.build());
            pak.add(SpriteSets.BLANK_TEXTURE, SpriteSets.buildBlankTexture());
            pak.add(BitmapFont.TEXTURE, BitmapFont.buildTexture());
            pak.add("font.flb", BitmapFont.build(iFontSet));
            pak.add("gameanimation.dat", Animations.build());
            pak.add("en.dat", TextTable.build("en.txt"));

            SortedDictionary<int, string> uiList = UiList.read("gameui.txt");
            pak.add("gameui.dat", UiList.build(uiList));
            string[] layoutFiles = Directory.GetFiles(DataFiles.getPath("layouts"), "*.txt");
            // An ordinal sort makes the entry order the same on every run, so unchanged input
            // gives identical archive bytes and writeIfChanged can skip the write.
            Array.Sort(layoutFiles, StringComparer.Ordinal);
            foreach (string file in layoutFiles)
            {
                Layouts.Layout layout = Layouts.read(Path.GetFileNameWithoutExtension(file));
                pak.add(layout.m_szFile, Layouts.build(layout));
            }
            // Every name gameui.txt lists needs a matching .cfg entry, which only the layout loop
            // above can have added.
            foreach (string name in uiList.Values)
            {
                if (!pak.contains(name + ".cfg"))
                {
                    throw new InvalidDataException("gameui.txt names " + name + ", which has no layouts/" + name + ".txt");
                }
            }

            List<Audio.Sound> sounds = Audio.getSounds();
            pak.add("gameaudio.dat", Audio.buildList(sounds));
            // Levels.addAll gets the archive and returns the level list whose count and hashes
            // Physics.build writes.
            pak.add("gamephysics.dat", Physics.build(Levels.addAll(pak)));

            Directory.CreateDirectory(Path.Combine(output, "Content"));
            // getBytes runs only after the last add, because the header table covers every entry.
            writeIfChanged(Path.Combine(output, ARCHIVE), pak.getBytes());

            byte[] silence = Audio.buildSilentXnb();
            foreach (Audio.Sound sound in sounds)
            {
                // This drops the last four characters, taken to be a dot and a three-letter
                // extension; a shorter file name would throw.
                string asset = sound.m_szFilename.Substring(0, sound.m_szFilename.Length - 4);
                string path = Path.Combine(output, "Content", asset + ".xnb");
                // A sound's asset path can name subfolders, which must exist before the write.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                writeIfChanged(path, silence);
            }

            writeIfChanged(Path.Combine(output, "about.txt"), File.ReadAllBytes(DataFiles.getPath("about.txt")));

            Console.WriteLine("ContentBuilder: " + ARCHIVE + " with " + pak.getNames().Count + " entries, " + sounds.Count + " sounds, about.txt -> " + output);
            return 0;
        }

        /// <summary>
        /// Leaves a file that already holds these bytes untouched, so a build that changes
        /// nothing changes no time stamps.
        /// </summary>
        private static void writeIfChanged(string pszPath, byte[] pData)
        {
            if (File.Exists(pszPath))
            {
                byte[] old = File.ReadAllBytes(pszPath);
                // SequenceEqual is true only for equal lengths and equal bytes.
                if (old.AsSpan().SequenceEqual(pData))
                {
                    return;
                }
            }
            File.WriteAllBytes(pszPath, pData);
        }
    }
}
