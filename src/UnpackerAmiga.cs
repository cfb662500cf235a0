/*
 * Decodes Amiga pictures into 120 by 119 bitmaps. Picture data comes from three disks, each a
 * PICTS blob with an OFSET table of 4-byte offsets into it, or from the TOWNE blob, where pictures
 * are found by tag. A picture starts with mode byte 0x59, a palette and a method byte. Method 3
 * uses a tree-coded decoder with run repeats and method 4 uses a nibble run-length decoder, and
 * both fill a 4-plane surface of 128 by 119 pixels that becomes a bitmap cropped to 120 wide.
 * Decoder position is kept in instance fields, so one instance decodes one picture at a time.
 */
using LegendOfFaerghailViewer.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace LegendOfFaerghailViewer
{
    public class UnpackerAmiga
    {
        //===========================================================================================
        static public List<byte[]> _amigaOfsetList;
        static public List<byte[]> _amigaPictsList;
        static public byte[] _amigaTowne;
        
        //===========================================================================================
        static UnpackerAmiga()
        {
            // The resources are unpacked once, when the class is first used, and position in each
            // list is the disk number, 0 to 2.
            _amigaTowne = Resources.Amiga_TOWNE.Extract(0);
            
            _amigaOfsetList = new List<byte[]>();
            _amigaPictsList = new List<byte[]>();
            _amigaOfsetList.Add(Resources.Amiga_OFSET_0.Extract(0));
            _amigaPictsList.Add(Resources.Amiga_PICTS_0.Extract(0));
            _amigaOfsetList.Add(Resources.Amiga_OFSET_1.Extract(0));
            _amigaPictsList.Add(Resources.Amiga_PICTS_1.Extract(0));
            _amigaOfsetList.Add(Resources.Amiga_OFSET_2.Extract(0));
            _amigaPictsList.Add(Resources.Amiga_PICTS_2.Extract(0));
        }
        //===========================================================================================
        public Bitmap UnpackPicts(int disk, int pictureIndex)
        {
            // The picture index is only checked through the read from the OFSET table.
            byte[] bufferPicts = _amigaPictsList[disk];
            int offset = GetOffsetInPicts(disk, pictureIndex);
            return UnpackPicts(bufferPicts, offset);
        }

        /// <summary>
        /// Cursor state for method 3 (the _MA fields) and method 4 (the _MB fields), reset at the
        /// start of each decode and carried between the helper calls.
        /// </summary>
        public short _MA_repeatCount;
        public short _MA_bitIndex;
        public int _MA_bytesLeft;
        public short _MA_lastSymbol;
        public short _MA_currentByte;

        public int _MB_bytesLeft;
        public int _MB_nibbleIndex;
        public int _MB_currentByte;

        //===========================================================================================
        public byte[] _tree = new byte[1024];

        //===========================================================================================
        public Bitmap UnpackPicts(byte[] bufferSrc, int offsetSrc)
        {
            // Only method 4 uses the width, because method 3 fills the surface straight from the
            // decoded bytes.
            int width = 120;
            int height = 119;
            var mode = bufferSrc.ReadByte(ref offsetSrc);
            if (mode == 0x59)
            {
                int nbColors = bufferSrc.ReadByte(ref offsetSrc);
                Palette pal = ReadPalette(bufferSrc, ref offsetSrc, nbColors);
                int method = bufferSrc.ReadByte(ref offsetSrc);
                if (method == 0)
                    throw new NotImplementedException();
                if (method == 1)
                    throw new NotImplementedException();
                if (method == 2)
                    throw new NotImplementedException();
                if (method == 3)
                {
                    var surfaceDest = ReadPictureMethodA(bufferSrc, ref offsetSrc);
                    // The 7616 bytes are 4 planes of 1904 bytes, each 119 rows of 16 bytes or 128
                    // pixels, and the crop below cuts off the last 8 columns.
                    var bitmap = SpriteReader.CreateBitmap(surfaceDest, 0, 128, 119, 4, SpriteReader.ModesEnum.Planar, -1, pal, 0, SpriteReader.MasksEnum.Opaque);
                    bitmap = BitmapExtension.ExtractBitmap(bitmap, 0, 0, 120, 119);
                    return bitmap;
                }
                else if (method == 4)
                {
                    var surfaceDest = ReadPictureMethodB(bufferSrc, ref offsetSrc, width, height);
                    var bitmap = SpriteReader.CreateBitmap(surfaceDest, 0, 128, 119, 4, SpriteReader.ModesEnum.Planar, -1, pal, 0, SpriteReader.MasksEnum.Opaque);
                    bitmap = BitmapExtension.ExtractBitmap(bitmap, 0, 0, 120, 119);
                    return bitmap;
                }
                else
                    throw new Exception();
            }
            else
                throw new NotImplementedException();
        }

        //===========================================================================================
        static public int NbPicturesInPicts(int disk)
        {
            // Each table entry is 4 bytes, so a 40-byte table means 10 pictures.
            return _amigaOfsetList[disk].Length / 4;
        }

        //===========================================================================================
        public List<Bitmap> UnpackTowne()
        {
            List<Bitmap> bitmaps = new List<Bitmap>();
            for (int i = 0; i < NbPicturesInTowne; i++)
            {
                string marker = GetTownId(i);
                int offsetStart = _amigaTowne.SearchString(0, marker);
                // For town 2 the tag found is "L002". The 4-byte tag and the 4-byte value after it
                // are skipped so that decoding starts at the mode byte.
                offsetStart += 4;
                _amigaTowne.ReadLong(ref offsetStart);
                Bitmap bitmapTowne = UnpackPicts(_amigaTowne, offsetStart);
                bitmaps.Add(bitmapTowne);
            }

            return bitmaps;
        }
        //===========================================================================================
        static public string GetTownId(int townIndex)
        {
            return string.Format("L{0}", townIndex.ToString().PadLeft(3,'0'));
        }
        //===========================================================================================
        static public int NbPicturesInTowne
        {
            get { return 6; }
        }

        //===========================================================================================
        public byte[] ReadPictureMethodB(byte[] bufferSrc, ref int offsetSrc, int width, int height)
        {
            var surfaceDest = new byte[7616];
            int nbPixels = width * height;

            _MB_nibbleIndex = 0;
            _MB_bytesLeft = (int)bufferSrc.ReadLong(ref offsetSrc);
            _MB_currentByte = bufferSrc.ReadByte(ref offsetSrc);

            // The byte count is lowered by one because a byte has already been loaded into
            // _MB_currentByte.
            _MB_bytesLeft--;

            int pixelIndex = 0;
            // Decoding stops by pixel count, not by input, and reads past the byte count return
            // zero nibbles.
            while (pixelIndex < nbPixels)
            {
                int high = ReadPictureMethodB_ReadNibble(bufferSrc, ref offsetSrc);
                int low = ReadPictureMethodB_ReadNibble(bufferSrc, ref offsetSrc);
                // Two nibbles form a control byte. With the top bit set, the next nibble is a
                // colour repeated (control & 0x7F) + 1 times, so nibbles 8, 3, 5 give 4 pixels of
                // colour 5. Otherwise control + 1 colour nibbles follow, one per pixel, so 0, 1,
                // A, B give two pixels, A and B.
                int control = (high << 4) | low;
                if ((control & 0x80) != 0)
                {
                    control &= 0x7F;
                    int color = ReadPictureMethodB_ReadNibble(bufferSrc, ref offsetSrc);

                    for (int i = 0; i <= control; i++)
                    {
                        ReadPictureMethodB_WritePixel(ref offsetSrc, pixelIndex, color, surfaceDest);
                        pixelIndex++;
                    }
                    continue;
                }
                else
                {
                    for (int i = 0; i <= control; i++)
                    {
                        int color = ReadPictureMethodB_ReadNibble(bufferSrc, ref offsetSrc);
                        ReadPictureMethodB_WritePixel(ref offsetSrc, pixelIndex, color, surfaceDest);
                        pixelIndex++;
                    }
                    continue;
                }
            }

            return surfaceDest;
        }

        //===========================================================================================
        public void ReadPictureMethodB_WritePixel(ref int offsetSrc, int d0, int d1, byte[] buffer)
        {
            // Writes one 4-bit color at pixel index d0. For pixel 130 that is row 1, column 10:
            // word offset 16 + 0, bit 15 - 10 = 5. The four planes are 1904 bytes apart. Pixels
            // past the 119th row, where a last run overshoots, are dropped.
            if (d0 >= 120 * 119)
                return;
            d1 &= 15;
            int d3 = 0;
            // Each row takes 16 bytes in a plane, and within the row the word index is column /
            // 16, at 2 bytes per word.
            int d2 = d0 / 120;
            d3 += d2 << 4;
            d0 %= 120;
            d2 = d0 >> 4;
            d2 <<= 1;
            d3 += d2;
            // The bit for column c is 15 - (c % 16), so the leftmost pixel of a word is its top
            // bit. d2 keeps that single bit and d0 becomes its inverse mask.
            d0 ^= 0xFFFF;
            d0 &= 15;
            d0 = 1 << d0;

            d2 = d0;
            d0 ^= 0xFFFF;

            // The pixel is first cleared in all four planes, then bit n of the colour sets it in
            // plane n, so a later write to the same pixel replaces an earlier one.
            buffer.WriteWord(d3, buffer.ReadWord(d3)&d0);
            buffer.WriteWord(1904+d3, buffer.ReadWord(1904+d3) & d0);
            buffer.WriteWord(3808+d3, buffer.ReadWord(3808+d3) & d0);
            buffer.WriteWord(5712 + d3, buffer.ReadWord(5712 + d3) & d0);

            if ((d1 & 1) != 0)
                buffer.WriteWord(d3, buffer.ReadWord(d3) | d2);
            if ((d1 & 2) != 0)
                buffer.WriteWord(1904 + d3, buffer.ReadWord(1904 + d3) | d2);
            if ((d1 & 4) != 0)
                buffer.WriteWord(3808 + d3, buffer.ReadWord(3808 + d3) | d2);
            if ((d1 & 8) != 0)
                buffer.WriteWord(5712 + d3, buffer.ReadWord(5712 + d3) | d2);
        }

        //===========================================================================================
        public int ReadPictureMethodB_ReadNibble(byte[] bufferSrc, ref int offsetSrc)
        {
            int nibble;
            if (_MB_nibbleIndex == 0)
            {
                // The first call returns the high nibble of the byte loaded by ReadPictureMethodB.
                // The low nibble comes next, and only then is the following byte read.
                nibble = (_MB_currentByte >> 4)&0xff;
            }
            else
            {
                nibble = _MB_currentByte & 15;
                // Once the input count runs out, this last low nibble is returned and the cached
                // byte becomes 0, so every further read returns 0.
                if (_MB_bytesLeft == 0)
                {
                    _MB_currentByte = 0;
                    return nibble;
                }
                _MB_currentByte = bufferSrc.ReadByte(ref offsetSrc);
                _MB_bytesLeft--;
            }

            _MB_nibbleIndex ^= 1;
            return nibble;
        }

        //===========================================================================================
        public byte[] ReadPictureMethodA(byte[] bufferSrc, ref int offsetSrc)
        {
            var surfaceDest = new byte[7616];
            int iSurfaceDest = 0;
            _MA_repeatCount = 0;
            _MA_bitIndex = 99;
            _MA_bytesLeft = (int)bufferSrc.ReadLong(ref offsetSrc);
            _MA_lastSymbol = 0x7FFF;
            _MA_currentByte = 0x7FFF;
            // Clearing the table leaves unused child entries at 0, which lead back to the root.
            // The table has room for 256 nodes of two 16-bit children.
            _tree.Init(0);
            // The tree table is read with the tree's length still counted against _MA_bytesLeft,
            // so data reading ends on the right byte.
            for (int i = 0, nbPair = ReadWord_LE(bufferSrc, ref offsetSrc); nbPair > 0; nbPair--)
            {
                // Pair i fills node i: its first word is the child taken on a 0 bit and its second
                // is the child taken on a 1 bit.
                _tree.WriteWord(i * 4, ReadWord_LE(bufferSrc, ref offsetSrc));
                _tree.WriteWord(i * 4 + 2, ReadWord_LE(bufferSrc, ref offsetSrc));
                i++;
            }
            while (true)
            {
                // Each decoded symbol is written as one byte in order. The loop ends when
                // ReadDataWord returns -1, at the end of input or at the end symbol.
                int d0 = ReadDataWord(bufferSrc, ref offsetSrc);
                if (d0 == -1)
                    break;
                surfaceDest.WriteByte(iSurfaceDest++, d0 & 0xFF);
            }

            return surfaceDest;
        }

        //===========================================================================================
        public short ReadDataWord(byte[] bufferSrc, ref int offsetSrc)
        {
            if (_MA_repeatCount > 0)
                _MA_repeatCount--;
            else
            {
                short d0 = ReadPictureMethodA_ReadSymbol(bufferSrc, ref offsetSrc);
                // Symbol 0x90 starts a repeat, where the next symbol n makes the previous symbol
                // appear n times in all. X, 0x90, 4 yields X X X X: this call returns one copy and
                // a _MA_repeatCount of 2 covers the rest. A count of 0 yields a literal 0x90
                // without changing _MA_lastSymbol.
                if (d0 != 0x90)
                {
                    _MA_lastSymbol = d0;
                    // After the end marker, -1 is kept as the last symbol and the large repeat
                    // count keeps returning it on later calls.
                    if (d0 == -1)
                        _MA_repeatCount = 30000;
                }
                else
                {
                    short count = ReadPictureMethodA_ReadSymbol(bufferSrc, ref offsetSrc);
                    _MA_repeatCount = count;
                    if (count == 0)
                        return 0x90;
                    _MA_repeatCount -= 2;
                }
            }

            return _MA_lastSymbol;

        }

        //===========================================================================================
        public short ReadPictureMethodA_ReadSymbol(byte[] bufferSrc, ref int offsetSrc)
        {
            // Each call starts at root node 0 and follows one bit per step until it reaches a
            // negative entry, a leaf. Bits left in _MA_currentByte carry over to the next call.
            short node = 0;
            while (true)
            {
                // _MA_bitIndex starts at 99 so that the first call loads a fresh byte. Bits are
                // then used from the lowest to the highest, eight to a byte.
                _MA_bitIndex++;
                if (_MA_bitIndex > 7)
                {
                    var bytesLeft = _MA_bytesLeft;
                    _MA_bytesLeft--;
                    // The input count is checked before each new byte is loaded, and once it has
                    // reached zero the symbol ends as -1.
                    if (bytesLeft == 0)
                        return -1;
                    _MA_currentByte = (short)bufferSrc.ReadByte(ref offsetSrc);
                    _MA_bitIndex = 0;
                    var offsetNode = node * 4 + ((_MA_currentByte & 1) * 2);
                    node = (short)_tree.ReadWord(offsetNode);
                }
                else
                {
                    _MA_currentByte >>= 1;
                    var offsetNode = node * 4 + ((_MA_currentByte & 1) * 2);
                    node = (short)_tree.ReadWord(offsetNode);
                }
                if (node < 0)
                    break;
            }
            // A leaf value v stands for symbol -v - 1, so -1 gives 0, -145 gives 0x90, and -257
            // gives 0x100, the end marker.
            node = (short)(-node - 1);
            if (node == 0x100)
                return -1;
            return node;
        }

        //===========================================================================================
        public int ReadWord_LE(byte[] bufferSrc, ref int offsetSrc)
        {
            var low = bufferSrc.ReadByte(ref offsetSrc);
            var high = bufferSrc.ReadByte(ref offsetSrc);
            var word = (high << 8) | low;
            // Every byte read this way counts against the method 3 input total, the same as the
            // data bytes.
            _MA_bytesLeft -= 2;
            return word;
        }

        //===========================================================================================
        static public Palette ReadPalette(byte[] bufferSrc, ref int offsetSrc, int nbColors)
        {
            var pal = new Palette(bufferSrc, offsetSrc, nbColors, Palette.LookupTypeEnum.Amiga);
            // Each palette entry takes 2 bytes, so 16 colours move the offset on by 32.
            offsetSrc += nbColors * 2;
            return pal;
        }

        //===========================================================================================
        static public int GetOffsetInPicts(int disk, int pictureIndex)
        {
            // The offset of picture n is the 4-byte value at n * 4 in that disk's OFSET table.
            return (int)_amigaOfsetList[disk].ReadLong(pictureIndex * 4);
        }
    }
}
