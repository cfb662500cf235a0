/*
 * Checks that the ST and Amiga unpackers turn the game's picture data into 120 by 119 bitmaps
 * showing the patterns the test files were written with, that both packing methods read back what
 * Packers produced, and that Program's bitmap comparison and HTML writer behave as asserted.
 * Pictures are mostly checked by pattern, meaning each colour index maps to one distinct colour. A
 * few pixels are also pinned to an exact palette colour by locating where a colour index first
 * appears in the pattern.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using LegendOfFaerghailViewer.StandIns;
using Xunit;
using static LegendOfFaerghailViewer.Tests.TestGame;

namespace LegendOfFaerghailViewer.Tests
{
    public class PictureTests
    {
        /// <summary>
        /// Finds the first pixel that uses colourIndex in the pattern and reads it row by row in a
        /// 120-wide picture, so position 250 is x 10, y 2.
        /// </summary>
        static Color PixelOfColourIndex(Bitmap bitmap, int pattern, int colourIndex)
        {
            int p = Array.IndexOf(Packers.Pattern(pattern), colourIndex);
            return bitmap.GetPixel(p % 120, p / 120);
        }

        [Fact]
        public void StPictsDecodeBothMethodsWithTheStPalette()
        {
            var unpacker = new UnpackerST();
            // The unpacker's picture count must match the number of pictures written into the test
            // files.
            Assert.Equal(StandInFiles.AtariPictures, UnpackerST.NbPicturesInPicts);
            AssertPicture(unpacker.UnpackPicts(3), StandInFiles.AtariPattern(3));
            Bitmap methodA = unpacker.UnpackPicts(2);
            AssertPicture(methodA, StandInFiles.AtariPattern(2));
            // Colour 5 is the fixed 0x700; colour 8 is the file's first, 0x207 for this picture.
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), PixelOfColourIndex(methodA, StandInFiles.AtariPattern(2), 5).ToArgb());
            Assert.Equal(Color.FromArgb(72, 0, 255).ToArgb(), PixelOfColourIndex(methodA, StandInFiles.AtariPattern(2), 8).ToArgb());
        }

        [Fact]
        public void TownesDecodeOnBothMachines()
        {
            List<Bitmap> st = new UnpackerST().UnpackTowne();
            List<Bitmap> amiga = new UnpackerAmiga().UnpackTowne();
            // Both machines must yield six town pictures, each compared with its own machine's
            // pattern.
            Assert.Equal(6, st.Count);
            Assert.Equal(6, amiga.Count);
            for (int t = 0; t < 6; t++)
            {
                AssertPicture(st[t], StandInFiles.AtariTownPattern(t));
                AssertPicture(amiga[t], StandInFiles.AmigaTownPattern(t));
            }
            // Colour 0 of town 0 is the Amiga word 0x0E0F: 4 bits a channel.
            Assert.Equal(Color.FromArgb(238, 0, 255).ToArgb(), PixelOfColourIndex(amiga[0], StandInFiles.AmigaTownPattern(0), 0).ToArgb());
            // On the Amiga the picture count is asked for each of three sets.
            for (int set = 0; set < 3; set++)
                Assert.Equal(StandInFiles.PicturesInSet[set], UnpackerAmiga.NbPicturesInPicts(set));
        }

        [Fact]
        public void MethodAUnpacksRunsAndEscapedBytes()
        {
            // The data mixes single bytes, 0x90 alone and doubled, runs of 2 and 3, and a 300-byte
            // run of fives, so the packer has to emit several encodings.
            var data = new List<byte> { 1, 0x90, 0x90, 2, 2, 2, 2, 2, 0x90, 3, 3, 7 };
            data.AddRange(Enumerable.Repeat((byte)5, 300));
            byte[] packed = Packers.PackMethodA(data.ToArray());

            int offsetST = 0, offsetAmiga = 0;
            // Only the first data.Count bytes are compared, since the result may be longer than
            // the input. Both readers must also leave the offset just past the packed bytes.
            Assert.Equal(data, new UnpackerST().ReadPictureMethodA(packed, ref offsetST).Take(data.Count));
            Assert.Equal(data, new UnpackerAmiga().ReadPictureMethodA(packed, ref offsetAmiga).Take(data.Count));
            Assert.Equal(packed.Length, offsetST);
            Assert.Equal(packed.Length, offsetAmiga);
        }

        [Fact]
        public void MethodBDropsALastRunPastThePicture()
        {
            // 112 runs of 128 pixels: the last ends 56 pixels past the 14280 of the picture.
            byte[] packed = Packers.PackMethodB(Enumerable.Repeat(5, 112 * 128).ToArray());
            // The expected output is the planar form of exactly 120 × 119 = 14280 pixels of colour
            // 5. The 14336 unpacked pixels therefore lose their last 56.
            byte[] planes = Packers.Planar(Enumerable.Repeat(5, 14280).ToArray());
            int offsetST = 0, offsetAmiga = 0;
            Assert.Equal(planes, new UnpackerST().ReadPictureMethodB(packed, ref offsetST, packed.Length));
            // The Amiga reader takes a 4-byte length written in front of the packed data, plus the
            // picture's width and height, instead of a length argument.
            byte[] amiga = new byte[4].Concat(packed);
            amiga.WriteLong(0, packed.Length);
            Assert.Equal(planes, new UnpackerAmiga().ReadPictureMethodB(amiga, ref offsetAmiga, 120, 119));
        }

        static Bitmap Solid(int width, Color colour)
        {
            // A width by 2 bitmap of one colour, so two calls give different objects with the same
            // content.
            var bitmap = new Bitmap(width, 2);
            for (int x = 0; x < width; x++)
                for (int y = 0; y < 2; y++)
                    bitmap.SetPixel(x, y, colour);
            return bitmap;
        }

        [Fact]
        public void ComparisonMatchesPicturesByContent()
        {
            Bitmap red = Solid(3, Color.Red), red2 = Solid(3, Color.Red), blue = Solid(3, Color.Blue);
            Assert.False(red.IsSame(Solid(4, Color.Red)));

            var destination = new List<Bitmap> { blue };
            // red2 matches red by content and blue is already present, so only red is appended,
            // giving blue, red.
            Program.AddRangeIfUnique(new List<Bitmap> { red, red2, blue }, destination);
            Assert.Equal(new[] { blue, red }, destination);

            var list = new List<Bitmap> { blue, red, red2 };
            // red has the same content as red2, so it is the one removed: blue, red, red2 becomes
            // blue, red2.
            Program.RemoveBitmapInList(red2, list);
            Assert.Equal(new[] { blue, red2 }, list);

            // The ST-to-Amiga picture table must hold 100 distinct values.
            Assert.Equal(100, Program._stToAmigaPicts.Distinct().Count());
        }

        [Fact]
        public void WriteHtmlSplitsTheRowsIntoTwoTables()
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            // WriteHtml writes to Console.Out, so the output is captured, and the console is
            // restored in finally even if the call throws.
            Console.SetOut(output);
            try
            {
                Program.WriteHtml("ST", "Amiga", new List<string> { "a.png", "b.png", "c.png" }, new List<string> { "x.png", null });
            }
            finally
            {
                Console.SetOut(console);
            }
            string html = output.ToString();
            // Three tables with the ST heading twice show the rows split across two tables, each
            // with its own header.
            Assert.Equal(3, Regex.Matches(html, "<table").Count);
            Assert.Equal(2, Regex.Matches(html, ">ST<br />").Count);
            // The null Amiga entry must appear as the NoPicture image.
            Assert.Contains("src=\"Images/NoPicture.png\"", html);
            // The third ST picture, c.png, must sit in the last row of the last table, closing it,
            // since the Amiga list has only two entries.
            Assert.Matches("#3</th>\\s*<th[^>]*>\\s*<a class=\"Picture\" href=\"Images/Pictures/c.png\"[^\\n]*\\s*</th>\\s*</tr>\\s*</table>", html);
        }
    }
}
