// Stand-in for the game's own data files, which this project does not hold: writes the embedded
// resources that the viewer is built with (src/Resources/) and the Amiga TEXT, SPEC and MAPS files
// that it reads at start, in the formats that its readers take, with made-up contents.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LegendOfFaerghailViewer.StandIns
{
    public static class StandInFiles
    {
        public static readonly string[] LocationsName = { "Hamlet", "Old Mine", "Dark Wood", "Keep", "Marsh Caves", "Crypt", "Sun Temple", "Lava Halls" };
        public static readonly string[] TrapsName = { "Pit", "Darts", "Spikes", "Gas", "Fire", "Blades", "Net", "Alarm", "Rockfall" };
        public static readonly int[] PicturesInSet = { 4, 5, 6 };
        public const int AtariPictures = 8, Towns = 6, TextsPerFile = 16;

        public static string ItemName(int index) { return string.Format("Item {0:000}", index); }
        public static string TrapText(int index) { return string.Format("Trap text {0}.", index); }
        // Lines are separated by 0 bytes, as in the game's TEXT files.
        public static string Text(int map, int index) { return string.Format("Map {0} text {1}.\0Second line.", map, index); }
        public static int LevelsCount(int map) { return 2 + map % 2; }
        public static int PictureSet(int map) { return map == 0 ? 0 : map <= 3 ? 1 : 2; }
        public static int[] EventSlots(int map) { return new[] { map, 20 + map, 50 + map, 120 }; }
        // The picture patterns (Packers.Pattern) of each archive.
        public static int AmigaPattern(int set, int index) { return set * 10 + index; }
        public static int AmigaTownPattern(int town) { return 30 + town; }
        public static int AtariPattern(int index) { return 40 + index; }
        public static int AtariTownPattern(int town) { return 50 + town; }

        //===========================================================================================
        public static void WriteResources(string dir)
        {
            Directory.CreateDirectory(dir);
            AtariMain().WriteToFile(Path.Combine(dir, "Atari_MAIN"));

            var pictures = new List<byte[]>();
            for (int i = 0; i < AtariPictures; i++)
                pictures.Add(i % 2 == 0 ? Packers.PackMethodA(Packers.Planar(Packers.Pattern(AtariPattern(i)))).Concat(AtariPalette(AtariPattern(i)))
                                        : AtariMethodB(AtariPattern(i), 0x20000));
            WriteArchive(pictures, Path.Combine(dir, "Atari_OFSET"), Path.Combine(dir, "Atari_PICTS"));

            var towne = new byte[0];
            for (int t = 0; t < Towns; t++)
                towne = towne.Concat(Tag(t)).Concat(AtariMethodB(AtariTownPattern(t), 0));
            towne.WriteToFile(Path.Combine(dir, "Atari_TOWNE"));

            for (int set = 0; set < 3; set++)
            {
                pictures.Clear();
                for (int i = 0; i < PicturesInSet[set]; i++)
                    pictures.Add(AmigaPicture(AmigaPattern(set, i), 3 + i % 2));
                WriteArchive(pictures, Path.Combine(dir, "Amiga_OFSET_" + set), Path.Combine(dir, "Amiga_PICTS_" + set));
            }

            towne = new byte[0];
            for (int t = 0; t < Towns; t++)
            {
                byte[] picture = AmigaPicture(AmigaTownPattern(t), 3 + t % 2);
                towne = towne.Concat(Tag(t)).Concat(Long(picture.Length)).Concat(picture);
            }
            towne.WriteToFile(Path.Combine(dir, "Amiga_TOWNE"));
        }

        //===========================================================================================
        public static void WriteAmiga(string dir)
        {
            Directory.CreateDirectory(dir);
            for (int map = 0; map < 8; map++)
            {
                var text = new byte[0];
                for (int n = 0; n < TextsPerFile; n++)
                {
                    byte[] plain = Encoding.ASCII.GetBytes(Text(map, n));
                    byte[] header = Tag(n).Concat(Long(plain.Length + 4)).Concat(Long(plain.Length));
                    text = text.Concat(header).Concat(FileTEXT.Crypt(plain, 0, plain.Length));
                }
                text.WriteToFile(Path.Combine(dir, "TEXT" + map));

                var spec = new byte[250 * 4];
                foreach (int slot in EventSlots(map))
                {
                    spec.WriteLong(slot * 4, spec.Length);
                    spec = spec.Concat(Packers.PackMethodA(Event(map, slot)));
                }
                spec.WriteToFile(Path.Combine(dir, "SPEC" + map));

                var maps = new byte[0];
                for (int level = 0; level < LevelsCount(map); level++)
                    maps = maps.Concat(Level(map, level));
                maps.WriteToFile(Path.Combine(dir, "MAPS" + map));
            }
        }

        //===========================================================================================
        static byte[] AtariMain()
        {
            var main = new byte[0x38B20];
            for (int i = 0; i < 186; i++)
            {
                int offset = 0x2DABA + i * 0x20;
                main.WriteString(offset, ItemName(i));
                for (int k = 0x10; k < 0x14; k++) main.WriteByte(offset + k, i + k);
                main.WriteWord(offset + 0x14, 1 + i * 7 % 300);
                main.WriteByte(offset + 0x16, i % 40);
                main.WriteWord(offset + 0x1C, i * 37 & 0xFFF);
                main.WriteByte(offset + 0x1E, i % 12);
            }
            // Names at pointer + 28, the pointers in their tables.
            for (int i = 0; i < 8; i++)
            {
                main.WriteString(0x30000 + i * 32, LocationsName[i]);
                main.WriteLong(0x38AF2 + i * 4, 0x30000 + i * 32 - 28);
            }
            for (int i = 0; i < 9; i++)
            {
                main.WriteString(0x30200 + i * 32, TrapsName[i]);
                main.WriteLong(0x365D6 + i * 18, 0x30200 + i * 32 - 28);
            }
            for (int i = 0, offset = 0x371CE; i < 17; offset += TrapText(i).Length + 1, i++)
                main.WriteString(offset, TrapText(i));
            return main;
        }

        // The ST's fixed colours 0 to 7 are in UnpackerST; these are colours 8 to 15, 3 bits a channel.
        static byte[] AtariPalette(int n)
        {
            var palette = new byte[16];
            for (int i = 0; i < 8; i++) palette.WriteWord(i * 2, (i + n) % 8 << 8 | i * 3 % 8 << 4 | 7 - i);
            return palette;
        }

        // Atari_PICTS gives the count in the low word of a long at 100000 or more (high 0x20000);
        // Atari_TOWNE gives it whole (high 0).
        static byte[] AtariMethodB(int n, int high)
        {
            byte[] packed = Packers.PackMethodB(Packers.Pattern(n));
            return Long(high | packed.Length).Concat(AtariPalette(n)).Concat(packed);
        }

        // 0x59, the colour count, the 0x0RGB colours, the method (3: A, 4: B) and its data.
        static byte[] AmigaPicture(int n, int method)
        {
            var header = new byte[2 + 32 + 1];
            header[0] = 0x59;
            header[1] = 16;
            for (int i = 0; i < 16; i++) header.WriteWord(2 + i * 2, (i + n) % 16 << 8 | i * 7 % 16 << 4 | 15 - i);
            header[34] = (byte)method;
            if (method == 3)
                return header.Concat(Packers.PackMethodA(Packers.Planar(Packers.Pattern(n))));
            byte[] packed = Packers.PackMethodB(Packers.Pattern(n));
            return header.Concat(Long(packed.Length)).Concat(packed);
        }

        static void WriteArchive(List<byte[]> pictures, string filenameOfset, string filenamePicts)
        {
            var ofset = new byte[pictures.Count * 4];
            var picts = new byte[0];
            for (int i = 0; i < pictures.Count; i++)
            {
                ofset.WriteLong(i * 4, picts.Length);
                picts = picts.Concat(pictures[i]);
            }
            ofset.WriteToFile(filenameOfset);
            picts.WriteToFile(filenamePicts);
        }

        //===========================================================================================
        // The 238-byte record that FileSPEC_Event reads. The last slot of each map has no picture
        // and no TEXT entry; the others take turns between an answer and an item to use.
        static byte[] Event(int map, int slot)
        {
            bool last = slot == 120;
            var record = new byte[238];
            if (slot % 2 == 0) record.WriteString(0, "OPEN SESAME");
            record.WriteString(14, string.Format("Reply of event {0} on map {1}.", slot, map));
            record.WriteByte(75, slot % 2);
            record.WriteWord(76, slot % 2 == 0 ? 0 : (map * 20 + slot) % 186);
            record.WriteWord(78, -1);
            record.WriteString(80, string.Format("Inline text of event {0} on map {1}.", slot, map));
            record.WriteByte(201, last ? -1 : slot % TextsPerFile);
            // Cell index in the high word, then Unk, then CellA.
            record.WriteLong(202, (3 * 36 + 4 + slot % 30) << 16 | 1 << 8 | 7);
            record.WriteWord(218, (slot * 3) % 186);
            for (int i = 0; i < 3; i++) record.WriteWord(220 + i * 2, (slot + map * 11 + i * 60) % 186);
            record.WriteWord(226, (slot + map * 3) % 26);
            record.WriteWord(228, slot % 3);
            record.WriteWord(230, map);
            record.WriteWord(232, slot % 5);
            record.WriteByte(234, last ? -1 : slot % PicturesInSet[PictureSet(map)]);
            record.WriteByte(235, slot % 2 == 0 ? -1 : map);
            record.WriteByte(236, slot % 2);
            return record;
        }

        //===========================================================================================
        // A walled level with a maze wall, a row of one cell of each kind at y = 2, and stairs.
        static byte[] Level(int map, int level)
        {
            var bytes = new byte[4 + 36 * 36 * 3];
            bytes[0] = (byte)(map << 4 | level);
            bytes[1] = (byte)(level % 4);
            bytes[2] = (byte)(2 + level);
            bytes[3] = 5;
            var cells = new List<int[]>(); // x, y, CellA, CellB
            for (int i = 0; i < 36; i++)
            {
                cells.Add(new[] { i, 0, 6, 0 }); cells.Add(new[] { i, 35, 6, 0 });
                cells.Add(new[] { 0, i, 6, 0 }); cells.Add(new[] { 35, i, 6, 0 });
                if (i >= 6 && i < 32 && i != 18) cells.Add(new[] { 10 + level * 4 + map, i, i % 5 == 0 ? 13 : 6, 0 });
                if (i >= 8 && i < 28) cells.Add(new[] { i, 30 - level * 2, 12, 0 });
            }
            cells.Add(new[] { 10 + level * 4 + map, 18, 8, level % 2 });
            var row = new List<int[]> { new[] { 1, map % 9 }, new[] { 2, 0 } };
            for (int b = 0; b < 10; b++) row.Add(new[] { 3, b });
            if (map == 0 || map == 3 || map == 6 || map == 7) row.Add(new[] { 3, 10 });
            foreach (int slot in EventSlots(map)) row.Add(new[] { 3, 0x0B + slot });
            int up = level + 1 < LevelsCount(map) ? level + 1 : 15;
            int down = level > 0 ? level - 1 : 15;
            row.Add(new[] { up << 4 | 4, 5 * 36 + 4 });
            row.Add(new[] { down << 4 | 5, 5 * 36 + 6 });
            row.Add(new[] { 7, 0 }); row.Add(new[] { 7, 1 }); row.Add(new[] { 8, 0 }); row.Add(new[] { 8, 1 });
            row.Add(new[] { 9, map }); row.Add(new[] { 10, map + 1 }); row.Add(new[] { 11, 0 });
            row.Add(new[] { 12, 0 }); row.Add(new[] { 13, 0 });
            for (int i = 0; i < row.Count; i++) cells.Add(new[] { 2 + i, 2, row[i][0], row[i][1] });
            foreach (int[] c in cells)
            {
                bytes[4 + c[1] * 36 + c[0]] = (byte)c[2];
                bytes.WriteWord(4 + 36 * 36 + (c[1] * 36 + c[0]) * 2, c[3]);
            }
            return bytes;
        }

        static byte[] Long(long value) { var bytes = new byte[4]; bytes.WriteLong(0, value); return bytes; }
        static byte[] Tag(int n) { return Encoding.ASCII.GetBytes(string.Format("L{0:000}", n)); }
    }
}
