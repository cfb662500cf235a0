using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using LegendOfFaerghailViewer.StandIns;
using Xunit;

// The game is read from the folder the process runs in, as Program.Main reads it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LegendOfFaerghailViewer.Tests
{
    static class TestGame
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "viewer-tests-" + Guid.NewGuid().ToString("N"));

        static TestGame()
        {
            StandInFiles.WriteAmiga(Path.Combine(Folder, "Amiga"));
        }

        // What Program.Main does before it opens Form1.
        public static Game Load()
        {
            Environment.CurrentDirectory = Folder;
            Game game = new Game();
            game.ExtractAllSPEC("Amiga", "SPEC");
            game.ExtractAllMAPS("Amiga", "MAPS");
            return game;
        }

        // One loaded game for the tests that change nothing in it.
        static Game _shared;
        public static Game Shared { get { return _shared ?? (_shared = Load()); } }

        public static T Field<T>(object instance, string name)
        {
            return (T)instance.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(instance);
        }

        public static Point Cell(FileMAP_Level level, int cellA, int cellB)
        {
            for (int y = 0; y < 36; y++)
                for (int x = 0; x < 36; x++)
                    if (level._cellsA[x, y] == cellA && level._cellsB[x, y] == cellB)
                        return new Point(x, y);
            throw new ArgumentException("no such cell");
        }

        // The bitmap shows Packers.Pattern(pattern): one colour for each colour index, each a
        // different colour.
        public static void AssertPicture(Bitmap bitmap, int pattern)
        {
            Assert.Equal(new Size(120, 119), bitmap.Size);
            int[] pixels = Packers.Pattern(pattern);
            var colours = new Dictionary<int, int>();
            for (int p = 0; p < pixels.Length; p++)
            {
                int argb = bitmap.GetPixel(p % 120, p / 120).ToArgb();
                if (!colours.ContainsKey(pixels[p])) colours[pixels[p]] = argb;
                Assert.Equal(colours[pixels[p]], argb);
            }
            Assert.Equal(colours.Count, colours.Values.Distinct().Count());
        }
    }
}
