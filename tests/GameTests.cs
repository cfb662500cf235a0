/*
 * Checks the game loader against the files StandInFiles writes. One test does a full load through
 * TestGame and reads both the loaded model and the files the extraction writes into the Amiga
 * folder. The others change one byte or one input and expect FileMAP, FileSPEC_Event or Item to
 * throw. Tests that only read use TestGame.Shared, so they load the game once between them.
 */
using System;
using System.IO;
using System.Linq;
using LegendOfFaerghailViewer.StandIns;
using Xunit;

namespace LegendOfFaerghailViewer.Tests
{
    public class GameTests
    {
        [Fact]
        public void StartUpLoadsEveryFileAndExtractsThem()
        {
            // A fresh load, so the files checked below come from this run's ExtractAllSPEC and
            // ExtractAllMAPS.
            Game game = TestGame.Load();

            Assert.Equal(186, game._items.Length);
            Assert.Equal(StandInFiles.ItemName(185), game._items[185]._name);
            Assert.Equal(StandInFiles.LocationsName, game._locationsName);
            Assert.Equal(StandInFiles.TrapsName, game._trapsName);
            Assert.Equal(StandInFiles.TrapText(16), game._trapsTriggeredText[16]);
            Assert.Equal(StandInFiles.Text(3, 7).Replace("\0", Environment.NewLine), game._filesTEXT[3]._texts[7]);
            Assert.Equal("Inline text of event 52 on map 2.", game._filesSPEC[2]._filesSPEC_Event[52]._inlineText);
            // Slot 3 of map 2 holds no event, so its array entry is null.
            Assert.Null(game._filesSPEC[2]._filesSPEC_Event[3]);
            Assert.Equal(3, game._maps[1]._levels.Length);
            Assert.Equal(0x11, game._maps[1]._levels[1]._unk00);

            string amiga = Path.Combine(TestGame.Folder, "Amiga");
            // The loaded text has Environment.NewLine at each zero byte, while the extracted file
            // has a bare "\n".
            Assert.Equal("Map 3 text 7.\nSecond line.", File.ReadAllText(Path.Combine(amiga, "TEXT3_L007.txt")));
            Assert.True(File.Exists(Path.Combine(amiga, "SPEC2_022_21")));
            // No file is extracted for event 52 of map 2, though that slot holds an event.
            Assert.Empty(Directory.GetFiles(amiga, "SPEC2_052_*"));
            byte[] maps1 = File.ReadAllBytes(Path.Combine(amiga, "MAPS1"));
            // Map 1 has three levels, so skipping two levels' bytes leaves exactly level 2, the
            // last one.
            Assert.Equal(maps1.Skip(2 * FileMAP_Level._size), File.ReadAllBytes(Path.Combine(amiga, "MAPS1_002")));
            Assert.Empty(Directory.GetFiles(amiga, "MAPS_*"));
        }

        [Fact]
        public void MapsRejectPartialLevelsAndMissingEvents()
        {
            Game game = TestGame.Shared;
            string folder = Path.Combine(TestGame.Folder, "Broken");
            Directory.CreateDirectory(folder);
            byte[] maps = File.ReadAllBytes(Path.Combine(TestGame.Folder, "Amiga", "MAPS0"));

            // One byte short makes the length no multiple of FileMAP_Level._size, which the
            // constructor rejects.
            File.WriteAllBytes(Path.Combine(folder, "MAPS0"), maps.Take(maps.Length - 1).ToArray());
            Assert.ThrowsAny<Exception>(() => new FileMAP(folder, "MAPS0", 0, game._filesSPEC[0]));

            // Map 0's events are checked against the SPEC file of map 1, which lacks slot 0.
            File.WriteAllBytes(Path.Combine(folder, "MAPS0"), maps);
            Assert.ThrowsAny<Exception>(() => new FileMAP(folder, "MAPS0", 0, game._filesSPEC[1]));
        }

        [Theory]
        [InlineData(14 + 40, 1)]  // a byte after the reply text's end
        [InlineData(80 + 60, 1)]  // a byte after the inline text's end
        [InlineData(77, 5)]       // an item to use beside the answer text
        [InlineData(237, 1)]      // the last byte
        [InlineData(229, 3)]      // arg1 over 2 for a type that can be a quest
        public void SpecialEventsRejectBrokenRecords(int offset, int value)
        {
            // Slot 0 of map 0 has an answer text and a type that can be a quest.
            Assert.NotNull(TestGame.Shared);
            var dump = File.ReadAllBytes(Path.Combine(TestGame.Folder, "Amiga", "SPEC0_000_0B")).Take(238).ToArray();
            // Parsing the unchanged record first shows that the throw below comes from the changed
            // byte alone.
            new FileSPEC_Event(Spec(dump), 1000, 0, 0);
            dump[offset] = (byte)value;
            Assert.ThrowsAny<Exception>(() => new FileSPEC_Event(Spec(dump), 1000, 0, 0));
        }

        static byte[] Spec(byte[] record)
        {
            var spec = new byte[1000];
            // The event is read at offset 1000, so the packed record follows 1000 zero bytes.
            return spec.Concat(Packers.PackMethodA(record));
        }

        [Theory]
        [InlineData(0x1C, 0x10)]  // class bits over 0xFFF
        [InlineData(0x1E, 12)]    // type over 11
        public void ItemsRejectRecordsOffTheirBoundary(int field, int value)
        {
            // Every other field is zero, so only the changed byte can take the record out of
            // range.
            var record = new byte[0x20];
            record[field] = (byte)value;
            int offset = 0;
            Assert.ThrowsAny<Exception>(() => new Item(record, ref offset, 0));
        }
    }
}
