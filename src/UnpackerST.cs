/*
 * Decodes the Atari ST pictures held in the embedded PICTS and TOWNE resources into 120×119
 * bitmaps. UnpackPicts finds a picture through the table of long offsets, and the length long
 * stored there selects one of two decoders. Method A is a bitwise tree decoder with a 0x90 repeat
 * escape. Method B is a nibble run-length coder that plots pixels straight into four bit planes.
 * UnpackTowne finds each town picture by its text tag and always uses method B; both paths fill a
 * 7616-byte buffer that SpriteReader reads as four planes of 128×119 pixels. The decoders keep
 * their read position in instance fields, so an instance decodes one picture at a time.
 */
using System.IO;
using System.Drawing;
using System.Collections.Generic;

using LegendOfFaerghailViewer.Properties;

namespace LegendOfFaerghailViewer
{
    public class UnpackerST
    {
        // File
        public static byte[] _atariOfset = ExtensionByte.Extract(Resources.Atari_OFSET, 0);
        /// <summary>
        /// Each PICTS entry begins with a length long; _atariOfset holds one 4-byte offset per
        /// picture.
        /// </summary>
        public static byte[] _atariPicts = ExtensionByte.Extract(Resources.Atari_PICTS, 0);
        /// <summary>
        /// Town pictures, each found by a four-character tag such as L003 and followed by a length
        /// long, a palette and method B data.
        /// </summary>
        public static byte[] _atariTowne = ExtensionByte.Extract(Resources.Atari_TOWNE, 0);

        /// <summary>
        /// Extra copies of _MA_lastSymbol that ReadDataWord still has to return; it is set to 30000
        /// at end of data, so later calls keep returning -1 without reading.
        /// </summary>
        public short _MA_repeatCount;

        /// <summary>
        /// Bit position in _MA_currentByte; any value above 7 makes the next
        /// ReadPictureMethodA_ReadSymbol call fetch a new source byte.
        /// </summary>
        public short _MA_bitIndex;
        public int _MA_bytesLeft;

        public short _MA_lastSymbol;
        public short _MA_currentByte;

        /// <summary>
        /// Method A tree: node n holds two 16-bit child words, at n*4 for bit 0 and at n*4+2 for
        /// bit 1, so 1024 bytes hold 256 nodes.
        /// </summary>
        public byte[] _tree = new byte[1024];

        /// <summary>
        /// Method B state: the remaining byte budget, which nibble of _MB_currentByte comes next (0
        /// means high), and the byte being split.
        /// </summary>
        public int _MB_bytesLeft;
        public int _MB_nibbleIndex;
        public int _MB_currentByte;

        public Bitmap UnpackPicts(int pictureIndex)
        {
            int offset = UnpackerST.GetOffsetInPicts(pictureIndex);
            // Read without advancing offset; method A then reads this same long again as its
            // budget.
            int packedLength = (int)ExtensionByte.ReadLong(UnpackerST._atariPicts, offset);

            // A value of 100000 or more marks method B, whose byte count sits in the low 16 bits;
            // smaller values are method A's byte count.
            if (packedLength < 100000)
            {
                byte[] buffer = this.ReadPictureMethodA(UnpackerST._atariPicts, ref offset);
                // For method A the palette comes after the packed data, wherever the decoder left
                // offset; for method B it comes before.
                Palette palette = UnpackerST.ReadPalette(UnpackerST._atariPicts, ref offset);

                // Width 128 matches 16 bytes per plane row; the result is then cropped to 120
                // columns.
                Bitmap bitmap = SpriteReader.CreateBitmap(buffer, 0, 128, 119, 4, SpriteReader.ModesEnum.Planar, -1, palette, 0, SpriteReader.MasksEnum.Opaque);

                bitmap = bitmap.ExtractBitmap(0, 0, 120, 119);

                return bitmap;
            }

            else
            {
                // Skips the length long that was already read into packedLength, so the palette
                // starts at the right offset.
                offset += 4;

                Palette palette = UnpackerST.ReadPalette(UnpackerST._atariPicts, ref offset);

                packedLength &= 0xffff;

                byte[] buffer = this.ReadPictureMethodB(UnpackerST._atariPicts, ref offset, packedLength);

                Bitmap bitmap = SpriteReader.CreateBitmap(buffer, 0, 128, 119, 4, SpriteReader.ModesEnum.Planar, -1, palette, 0, SpriteReader.MasksEnum.Opaque);

                bitmap = bitmap.ExtractBitmap(0, 0, 120, 119);

                return bitmap;
            }
        }

        public static int NbPicturesInPicts
        {
            get
            {
                return UnpackerST._atariOfset.Length / 4;
            }
        }

        public List<Bitmap> UnpackTowne()
        {
            var bitmaps = new List<Bitmap>();

            for (int i = 0; i < UnpackerST.NbPicturesInTowne; i++)
            {
                string townId1 = UnpackerST.GetTownId(i);

                int offsetTowne = UnpackerST._atariTowne.SearchString(0, townId1);

                // Skips the four-character tag to reach the length long.
                offsetTowne += 4;

                // Unlike in UnpackPicts, the whole long is used as the byte count, with no
                // masking.
                int packedLength = (int)ExtensionByte.ReadLong(UnpackerST._atariTowne, ref offsetTowne);

                Palette palette = UnpackerST.ReadPalette(UnpackerST._atariTowne, ref offsetTowne);

                byte[] buffer = this.ReadPictureMethodB(UnpackerST._atariTowne, ref offsetTowne, packedLength);

                Bitmap bitmap = SpriteReader.CreateBitmap(buffer, 0, 128, 119, 4, SpriteReader.ModesEnum.Planar, -1, palette, 0, SpriteReader.MasksEnum.Opaque);

                bitmap = bitmap.ExtractBitmap(0, 0, 120, 119);

                bitmaps.Add(bitmap);
            }

            return bitmaps;
        }

        public static string GetTownId(int townIndex)
        {
            // Pads to three digits, so 7 gives L007, while 1234 stays L1234.
            return string.Format("L{0}", townIndex.ToString().PadLeft(3, '0'));
        }

        public static int NbPicturesInTowne
        {
            get
            {
                return 6;
            }
        }

        public byte[] ReadPictureMethodB(byte[] bufferSrc, ref int offsetSrc, int packedLength)
        {
            // Four planes of 1904 bytes each (119 rows × 16 bytes), stored one after another.
            byte[] buffer = new byte[7616];

            this._MB_nibbleIndex = 0;
            this._MB_bytesLeft = packedLength;

            // The first byte is loaded and charged to the budget here, so the first ReadNibble
            // call returns its high nibble.
            this._MB_currentByte = ExtensionByte.ReadByte(bufferSrc, ref offsetSrc);

            this._MB_bytesLeft--;

            int d0 = 0;
            int d1;
            int d2;

            // 14280 = 120 * 119 pixels. A run can overshoot this count; WritePixel drops the pixels
            // past it.
            while (d0 < 14280)
            {
                int r0 = this.ReadPictureMethodB_ReadNibble(bufferSrc, ref offsetSrc);
                int r1 = this.ReadPictureMethodB_ReadNibble(bufferSrc, ref offsetSrc);

                int d3 = (r0 << 4) | r1;

                // High bit set: a run of (d3 & 127) + 1 pixels sharing one colour nibble; for
                // example, nibbles 8, 3, 5 give four pixels of colour 5.
                if ((d3 & 128) != 0)
                {
                    d3 &= 127;

                    d1 = this.ReadPictureMethodB_ReadNibble(bufferSrc, ref offsetSrc);

                    for (d2 = 0; d2 <= d3; d2++)
                    {
                        this.ReadPictureMethodB_WritePixel(ref offsetSrc, d0, d1, buffer);
                        d0++;
                    }
                }

                else
                {
                    // High bit clear: d3 + 1 pixels, each with its own nibble; for example,
                    // nibbles 0, 2 are followed by three colour nibbles.
                    for (d2 = 0; d2 <= d3; d2++)
                    {
                        d1 = this.ReadPictureMethodB_ReadNibble(bufferSrc, ref offsetSrc);

                        this.ReadPictureMethodB_WritePixel(ref offsetSrc, d0, d1, buffer);
                        d0++;
                    }
                }
            }

            return buffer;
        }

        public void ReadPictureMethodB_WritePixel(ref int offsetSrc, int d0, int d1, byte[] buffer)
        {
            if (d0 >= 14280) return;

            int r0 = 0;
            // Each plane row is 16 bytes, with one word per group of 16 pixels; pixel 125 is row
            // 1, column 5, so its word offset is 16.
            int r1 = d0 / 120;

            r0 += r1 << 4;

            r1 = d0 % 120;

            r0 += (r1 >> 4) << 1;

            // (column ^ 0xffff) & 15 equals 15 - column % 16, so column 0 is the word's top bit;
            // column 5 gives bit 10, mask 0x0400.
            r1 = r1 ^ 0xffff;
            r1 &= 15;
            r1 = 1 << r1;

            d0 = r1;

            r1 = r1 ^ 0xffff;

            // The pixel is first cleared in all four planes; bits 0–3 of the colour then set it in
            // planes 0–3.
            ExtensionByte.WriteWord(buffer, r0, ExtensionByte.ReadWord(buffer, r0) & r1);
            ExtensionByte.WriteWord(buffer, 1904 + r0, ExtensionByte.ReadWord(buffer, 1904 + r0) & r1);
            ExtensionByte.WriteWord(buffer, 3808 + r0, ExtensionByte.ReadWord(buffer, 3808 + r0) & r1);
            ExtensionByte.WriteWord(buffer, 5712 + r0, ExtensionByte.ReadWord(buffer, 5712 + r0) & r1);

            if ((d1 & 1) != 0) ExtensionByte.WriteWord(buffer, r0, ExtensionByte.ReadWord(buffer, r0) | d0);
            if ((d1 & 2) != 0) ExtensionByte.WriteWord(buffer, 1904 + r0, ExtensionByte.ReadWord(buffer, 1904 + r0) | d0);
            if ((d1 & 4) != 0) ExtensionByte.WriteWord(buffer, 3808 + r0, ExtensionByte.ReadWord(buffer, 3808 + r0) | d0);
            if ((d1 & 8) != 0) ExtensionByte.WriteWord(buffer, 5712 + r0, ExtensionByte.ReadWord(buffer, 5712 + r0) | d0);
        }

        public int ReadPictureMethodB_ReadNibble(byte[] bufferSrc, ref int offsetSrc)
        {
            int d1;

            // Returns the high nibble first, then the low nibble. The next byte is fetched only
            // after the low nibble. Once the budget reaches zero, the last low nibble is returned
            // and every later call returns 0.
            if (this._MB_nibbleIndex == 0) d1 = this._MB_currentByte >> 4;
            else
            {
                d1 = this._MB_currentByte & 15;

                if (this._MB_bytesLeft == 0)
                {
                    this._MB_currentByte = 0;
                    return d1;
                }

                this._MB_currentByte = ExtensionByte.ReadByte(bufferSrc, ref offsetSrc);

                this._MB_bytesLeft--;
            }

            this._MB_nibbleIndex ^= 1;

            return d1;
        }

        public byte[] ReadPictureMethodA(byte[] bufferSrc, ref int offsetSrc)
        {
            byte[] buffer = new byte[7616];

            int offsetDest = 0;

            this._MA_repeatCount = 0;
            // Any value above 7 forces the first symbol read to fetch a byte.
            this._MA_bitIndex = 99;

            // This length is the budget; ReadWord_LE also subtracts the tree header words from it.
            this._MA_bytesLeft = (int)ExtensionByte.ReadLong(bufferSrc, ref offsetSrc);

            this._MA_lastSymbol = 0x7FFF;
            this._MA_currentByte = 0x7FFF;

            ExtensionByte.Init(this._tree, 0);

            int r1 = 0;
            // The node count comes first, then two little-endian child words per node, stored with
            // WriteWord so that ReadSymbol reads them back with ReadWord.
            int r0 = this.ReadWord_LE(bufferSrc, ref offsetSrc);

            while (r0 > 0)
            {
                ExtensionByte.WriteWord(this._tree, (r1 * 4 + 0), this.ReadWord_LE(bufferSrc, ref offsetSrc));
                ExtensionByte.WriteWord(this._tree, (r1 * 4 + 2), this.ReadWord_LE(bufferSrc, ref offsetSrc));

                r1++;

                r0--;
            }

            while (true)
            {
                r0 = this.ReadDataWord(bufferSrc, ref offsetSrc);

                if (r0 == -1)
                {
                    break;
                }

                // Only the low byte is stored; the loop ends when ReadDataWord returns -1 at the
                // end marker or when the budget runs out.
                ExtensionByte.WriteByte(buffer, offsetDest++, r0 & 255);
            }

            return buffer;
        }

        public short ReadDataWord(byte[] bufferSrc, ref int offsetSrc)
        {
            if (this._MA_repeatCount > 0) this._MA_repeatCount--;
            else
            {
                short r0 = this.ReadPictureMethodA_ReadSymbol(bufferSrc, ref offsetSrc);

                if (r0 != 0x90)
                {
                    this._MA_lastSymbol = r0;

                    if (r0 == -1) this._MA_repeatCount = 30000;
                }

                else
                {
                    // 0x90 escapes a count n. A count of 0 gives a literal 0x90; otherwise the
                    // last byte, already output once, is returned now and n-2 more times, so 41 90
                    // 05 yields five 41s.
                    short r1 = this.ReadPictureMethodA_ReadSymbol(bufferSrc, ref offsetSrc);

                    this._MA_repeatCount = r1;

                    if (r1 == 0) return 144; // 0x90

                    this._MA_repeatCount -= 2;
                }
            }

            return this._MA_lastSymbol;
        }

        public short ReadPictureMethodA_ReadSymbol(byte[] bufferSrc, ref int offsetSrc)
        {
            short node = 0, offsetNode;

            while (true)
            {
                // Bits are taken least significant first: a new byte supplies its bit 0, and each
                // later shift brings the next bit down.
                this._MA_bitIndex++;

                if (this._MA_bitIndex > 7)
                {
                    int bytesLeft = this._MA_bytesLeft;

                    this._MA_bytesLeft--;

                    if (bytesLeft == 0) return -1;

                    this._MA_currentByte = (short)ExtensionByte.ReadByte(bufferSrc, ref offsetSrc);
                    this._MA_bitIndex = 0;

                    // The child for bit b is at node*4 + b*2.
                    offsetNode = (short)(node * 4 + ((this._MA_currentByte & 1) * 2));
                    node = (short)ExtensionByte.ReadWord(this._tree, offsetNode);
                }

                else
                {
                    this._MA_currentByte >>= 1;

                    offsetNode = (short)(node * 4 + ((this._MA_currentByte & 1) * 2));
                    node = (short)ExtensionByte.ReadWord(this._tree, offsetNode);
                }

                // Negative words are leaves; non-negative words are the index of the next node.
                if (node < 0)
                {
                    break;
                }
            }

            // Leaf -1 is symbol 0 and -256 is 255; -257 gives 256, the end marker, which is
            // returned as -1.
            node = (short)(-node - 1);

            if (node == 0x100)
                return -1;

            return node;
        }

        public int ReadWord_LE(byte[] bufferSrc, ref int offsetSrc)
        {
            int low = ExtensionByte.ReadByte(bufferSrc, ref offsetSrc);
            int high = ExtensionByte.ReadByte(bufferSrc, ref offsetSrc);
            int word = (high << 8) | low;

            // Header words count against method A's budget, while the length long read before them
            // does not.
            this._MA_bytesLeft -= 2;

            return word;
        }

        public static Palette ReadPalette(byte[] bufferSrc, ref int offsetSrc)
        {
            // Entries 0–7 are fixed values and entries 8–15 are eight source words, so offset
            // advances by 16 bytes.
            byte[] buffer = new byte[32];

            ExtensionByte.WriteWord(buffer, 0, 0x000);
            ExtensionByte.WriteWord(buffer, 2, 0x222);
            ExtensionByte.WriteWord(buffer, 4, 0x333);
            ExtensionByte.WriteWord(buffer, 6, 0x666);
            ExtensionByte.WriteWord(buffer, 8, 0x310);
            ExtensionByte.WriteWord(buffer, 10, 0x700);
            ExtensionByte.WriteWord(buffer, 12, 0x020);
            ExtensionByte.WriteWord(buffer, 14, 0x030);

            for (int i = 0; i < 8; i++)
                ExtensionByte.WriteWord(buffer, 16 + (i * 2), ExtensionByte.ReadWord(bufferSrc, ref offsetSrc));

            return new Palette(buffer, 0, 16, Palette.LookupTypeEnum.ST);
        }

        public static int GetOffsetInPicts(int pictureIndex)
        {
            return (int)ExtensionByte.ReadLong(UnpackerST._atariOfset, pictureIndex * 4);
        }
    }
}
