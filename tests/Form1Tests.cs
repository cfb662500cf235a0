using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LegendOfFaerghailViewer.StandIns;
using Xunit;
using static LegendOfFaerghailViewer.Tests.TestGame;

namespace LegendOfFaerghailViewer.Tests
{
    // Form1 as Program.Main makes it; the map and level are chosen with the spin boxes and the
    // cells with the mouse.
    public class Form1Tests
    {
        static void ChooseMap(Form1 form, int map, int level)
        {
            Field<NumericUpDown>(form, "_mapIndexUI").Value = map;
            Field<NumericUpDown>(form, "_levelIndexUI").Value = level;
        }

        static string Hover(Form1 form, int x, int y)
        {
            // The point lies 5 pixels inside the 24-pixel cell, so cell (2, 2) is hovered at (53,
            // 53), clear of the one-pixel gap between cells; OnMouseMove is protected, so it is
            // called by reflection, which raises the panel's MouseMove as a real move would.
            var mouse = new MouseEventArgs(MouseButtons.None, 0, x * 24 + 5, y * 24 + 5, 0);
            typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<Panel>(form, "_mapUI"), new object[] { mouse });
            return Field<TextBox>(form, "_infoUI").Text;
        }

        static string Hover(Form1 form, Game game, int map, int level, int cellA, int cellB)
        {
            Point cell = Cell(game._maps[map]._levels[level], cellA, cellB);
            return Hover(form, cell.X, cell.Y);
        }

        [Fact]
        public void SpinBoxesChooseTheLevelDrawnWithEachCellKindApart()
        {
            using (var form = new Form1(Shared))
            {
                Assert.Equal(1, Field<int>(form, "_levelIndex"));
                Assert.Equal("Hamlet", Field<Label>(form, "_mapNameUI").Text);

                Field<NumericUpDown>(form, "_mapIndexUI").Value = 5;
                // Changing the map sets the level back to 0, and map 5 has 2 + 5 % 2 = 3 levels,
                // so the level box goes up to 2.
                Assert.Equal(0, Field<int>(form, "_levelIndex"));
                Assert.Equal(2, Field<NumericUpDown>(form, "_levelIndexUI").Maximum);
                Field<NumericUpDown>(form, "_levelIndexUI").Value = 2;
                Assert.Equal(2, Field<int>(form, "_levelIndex"));
                Assert.Equal("Crypt", Field<Label>(form, "_mapNameUI").Text);

                var bitmap = Field<Bitmap>(form, "_bitmap");
                Assert.Equal(new Size(864, 864), bitmap.Size);
                FileMAP_Level level = Shared._maps[5]._levels[2];
                var colours = new Dictionary<int, int>();
                for (int y = 0; y < 36; y++)
                    for (int x = 0; x < 36; x++)
                    {
                        int kind = (level._cellsA[x, y] & 15) == 4 || (level._cellsA[x, y] & 15) == 5 ? level._cellsA[x, y] & 15 : level._cellsA[x, y];
                        int argb = bitmap.GetPixel(x * 24 + 12, y * 24 + 12).ToArgb();
                        if (!colours.ContainsKey(kind)) colours[kind] = argb;
                        Assert.Equal(colours[kind], argb);
                    }
                Assert.Equal(14, colours.Values.Distinct().Count());
            }
        }

        [Fact]
        public void LevelIsClampedToTheMapsLast()
        {
            Game game = Load();
            // With map 0 cut to a single level, the form's starting level 1 does not exist and it
            // must fall back to 0.
            game._maps[0]._levels = game._maps[0]._levels.Take(1).ToArray();
            using (var form = new Form1(game))
                Assert.Equal(0, Field<int>(form, "_levelIndex"));
        }

        [Fact]
        public void MouseOverACellShowsWhatItHolds()
        {
            Game game = Shared;
            using (var form = new Form1(game))
            {
                string trap = Hover(form, game, 0, 1, 1, 0);
                Assert.StartsWith("[Level] unk00: 01\tStartingDir: 1\tStartingXY: 3/5\t", trap);
                Assert.Contains("CurrentCellXY: 2/2 (offset: 4A)", trap);
                Assert.Contains("[CellA: 01] Trap\r\nName: Pit\r\nTriggered text: Trap text 0.".Replace("\r\n", System.Environment.NewLine), trap);
                Assert.Equal(new Point(2, 2), new Point(Field<int>(form, "_cellX"), Field<int>(form, "_cellY")));

                // Level 1 is the last of map 0, so the up stair holds 15 in its high nibble, shown
                // as an exit; the down stair's CellB 186 = 5 * 36 + 6 is cell 6/5.
                Assert.Contains("To level: Exit", Hover(form, game, 0, 1, 0xF4, 5 * 36 + 4));
                string down = Hover(form, game, 0, 1, 0x05, 5 * 36 + 6);
                Assert.Contains("[CellA: x5] Stairs Down", down);
                Assert.Contains("To level: 0", down);
                Assert.Contains("To cell XY: 6/5", down);
                Assert.Contains("[CellB: 0000] Hamlet", Hover(form, game, 0, 1, 9, 0));
                Assert.Contains("[CellB: 0001] 1: Locked", Hover(form, game, 0, 1, 8, 1));
                // CellB 10 is written only on maps 0, 3, 6 and 7, and its text differs by map, as
                // the checks after ChooseMap below show.
                Assert.Contains("Map Specific", Hover(form, game, 0, 1, 3, 10));
                Assert.Contains("Map 0 text 15.", Hover(form, game, 0, 1, 3, 10));
                Assert.Contains("Door To Locked Door", Hover(form, game, 0, 1, 3, 4));
                Assert.Contains("[CellA: 0A] INN", Hover(form, game, 0, 1, 10, 1));
                Assert.DoesNotContain("CurrentCellXY", Hover(form, 37, 3));

                ChooseMap(form, 7, 0);
                Assert.Contains("Lava: Each party member -1 HP", Hover(form, game, 7, 0, 3, 10));
                ChooseMap(form, 6, 0);
                Assert.Contains("The daylight does you good.", Hover(form, game, 6, 0, 3, 10));
                ChooseMap(form, 3, 0);
                Assert.Contains("Keep: TODO", Hover(form, game, 3, 0, 3, 10));
            }
        }

        [Fact]
        public void TrapsPastTheNameTableShowADash()
        {
            Game game = Load();
            // Only 9 trap names but 17 trap texts exist, so CellB 12 has a text but no name, and
            // CellB 17 has neither.
            game._maps[0]._levels[1]._cellsB[2, 2] = 12;
            game._maps[0]._levels[1]._cellsA[3, 3] = 1;
            game._maps[0]._levels[1]._cellsB[3, 3] = 17;
            using (var form = new Form1(game))
            {
                string text = Hover(form, 2, 2);
                Assert.Contains("Name: -", text);
                Assert.Contains("Triggered text: Trap text 12.", text);
                Assert.Contains("Triggered text: -", Hover(form, 3, 3));
            }
        }

        /// <summary>
        /// The picture index is slot % pictures in the map's set: 50 % 4 = 2 in set 0, 22 % 5 = 2
        /// in set 1, 5 % 6 = 5 in set 2.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 50, 0, 2)]
        [InlineData(2, 0, 22, 1, 2)]
        [InlineData(5, 2, 5, 2, 5)]
        public void SpecialEventsShowTheirDumpAndPicture(int map, int level, int slot, int set, int picture)
        {
            Game game = Shared;
            using (var form = new Form1(game))
            {
                ChooseMap(form, map, level);
                string text = Hover(form, game, map, level, 3, 0x0B + slot);
                Assert.Contains("[CellB >= 0x000B] Event (Special)", text);
                Assert.Contains(string.Format("_inlineText: Inline text of event {0} on map {1}.", slot, map), text);
                Assert.Contains(StandInFiles.Text(map, slot % 16).Replace("\0", System.Environment.NewLine), text);
                Assert.Contains("_pictureIndex: " + picture, text);
                AssertPicture(Field<Bitmap>(form, "_bitmapPicture"), StandInFiles.AmigaPattern(set, picture));

                string none = Hover(form, game, map, level, 3, 0x0B + 120);
                Assert.Contains("_textIndexInTEXTx: -1", none);
                Assert.Null(Field<Bitmap>(form, "_bitmapPicture"));
            }
        }

        [Fact]
        public void SpecialEventDumpNamesItemsCellsAndType()
        {
            string dump = Shared._filesSPEC[0]._filesSPEC_Event[50].Dump(Shared, 0);
            Assert.Contains("_correctAnswerText: OPEN SESAME", dump);
            // Slot 50 gives item 50 * 3 % 186 = 150 and cell word (3 * 36 + 4 + 50 % 30) << 16 | 1
            // << 8 | 7 = 0x840107, where 132 = 3 * 36 + 24 is cell 24/3.
            Assert.Contains("_itemIndexSpecial: #150 Item 150", dump);
            Assert.Contains("_cellsToUpdate [0]: 0x840107 CelXY: 24/3 Unk: 1 CellA: 7", dump);
            Assert.Contains("_cellsToUpdate [1]: 0x0" + System.Environment.NewLine, dump);
            Assert.Contains("_type: 0x18 FIT STAFF CanBeQuest: True", dump);
            Assert.Contains("_arg2_questIndex: 0 0x0", dump);
        }
    }
}
