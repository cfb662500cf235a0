using LegendOfFaerghailViewer.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace LegendOfFaerghailViewer
{
    /// <summary>
    /// Decodes Amiga pictures, each 120x119 pixels in four bitplanes, from embedded resources. The
    /// decoder state is held in instance fields, so one instance must not decode two pictures at
    /// the same time.
    /// </summary>
    public class UnpackerAmiga
    {
        //===========================================================================================
        static public List<byte[]> _amigaOfsetList;
        static public List<byte[]> _amigaPictsList;
        static public byte[] _amigaTowne;
        
        //===========================================================================================
        static UnpackerAmiga()
        {
            _amigaTowne = global::LegendOfFaerghailViewer.Properties.Resources.Amiga_TOWNE.Extract(0);
            
            _amigaOfsetList = new List<byte[]>();
            _amigaPictsList = new List<byte[]>();
            _amigaOfsetList.Add(global::LegendOfFaerghailViewer.Properties.Resources.Amiga_OFSET_0.Extract(0));
            _amigaPictsList.Add(global::LegendOfFaerghailViewer.Properties.Resources.Amiga_PICTS_0.Extract(0));
            _amigaOfsetList.Add(global::LegendOfFaerghailViewer.Properties.Resources.Amiga_OFSET_1.Extract(0));
            _amigaPictsList.Add(global::LegendOfFaerghailViewer.Properties.Resources.Amiga_PICTS_1.Extract(0));
            _amigaOfsetList.Add(global::LegendOfFaerghailViewer.Properties.Resources.Amiga_OFSET_2.Extract(0));
            _amigaPictsList.Add(global::LegendOfFaerghailViewer.Properties.Resources.Amiga_PICTS_2.Extract(0));
        }
        //===========================================================================================
        public Bitmap UnpackPicts(int disk, int pictureIndex)
        {
            byte[] bufferPicts = _amigaPictsList[disk];
            int offset = GetOffsetInPicts(disk, pictureIndex);
            return UnpackPicts(bufferPicts, offset);
        }

        public short _MA_unk01;
        public short _MA_unk03;
        public int _MA_unk02;
        public short _MA_unk04;
        public short _MA_unk05;

        public int _MB_unk01;
        public int _MB_unk02;
        public int _MB_unk03;

        //===========================================================================================
        public byte[] _tree = new byte[1024];

        //===========================================================================================
        public Bitmap UnpackPicts(byte[] bufferSrc, int offsetSrc)
        {
            int width = 120;
            int height = 119;
            // Only mode 0x59 is supported: a color count, a palette of 2 bytes per color, a method
            // byte, then data for method 3 or method 4.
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
                    // Rows are decoded 128 pixels wide, whole 16-bit words per plane, then cropped
                    // to the 120 visible columns.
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
            // The offset table holds one 4-byte long for each picture.
            return _amigaOfsetList[disk].Length / 4;
        }

        //===========================================================================================
        public List<Bitmap> UnpackTowne()
        {
            List<Bitmap> _bitmapLoadedTowne = new List<Bitmap>();
            for (int i = 0; i < NbPicturesInTowne; i++)
            {
                string marker = GetTownId(i);
                string markerEnd = GetTownId(i+1);
                int offsetStart = _amigaTowne.SearchString(0, marker);
                // Skips the 4-character town tag; the long after it is the block length, read only
                // to step past it.
                offsetStart += 4;
                int townLength = (int)_amigaTowne.ReadLong(ref offsetStart);
                Bitmap bitmapTowne = UnpackPicts(_amigaTowne, offsetStart);
                _bitmapLoadedTowne.Add(bitmapTowne);
            }

            return _bitmapLoadedTowne;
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
            // 7616 bytes is four planes of 1904 bytes: 119 rows of 16 bytes, which is 8 words
            // covering 128 pixels.
            var surfaceDest = new byte[7616];
            int nbPixm = width * height;
            // The width is masked to its low four bits and then shifted right by four, so this is
            // always 0.
            var unk02 = ((width & 0x0F) >> 4) << 1;

            _MB_unk02 = 0; // sbr
            _MB_unk01 = (int)bufferSrc.ReadLong(ref offsetSrc);
            _MB_unk03 = bufferSrc.ReadByte(ref offsetSrc);

            // The byte count is lowered by one because a byte has already been loaded into
            // _MB_unk03.
            _MB_unk01--;

            int unk04 = 0;
            while (unk04 < nbPixm)
            {
                int lis = ReadPictureMethodB_HelperB1(bufferSrc, ref offsetSrc);
                int unk01 = ReadPictureMethodB_HelperB1(bufferSrc, ref offsetSrc);
                // Two nibbles make a control byte. With the high bit set, the next nibble is one
                // color repeated (count + 1) times; otherwise (count + 1) separate color nibbles
                // follow.
                int unk03 = (lis << 4) | unk01;
                if ((unk03 & 0x80) != 0)
                {
                    unk03 &= 0x7F;
                    int wut = ReadPictureMethodB_HelperB1(bufferSrc, ref offsetSrc);

                    for (int unk03_loop = 0; unk03_loop <= unk03; unk03_loop++)
                    {
                        ReadPictureMethodB_HelperB2(ref offsetSrc,unk04, wut, surfaceDest);
                        unk04++;
                    }
                    continue;
                }
                else
                {
                    for (int unk03_loop = 0; unk03_loop <= unk03; unk03_loop++)
                    {
                        int wut = ReadPictureMethodB_HelperB1(bufferSrc, ref offsetSrc);
                        ReadPictureMethodB_HelperB2(ref offsetSrc, unk04, wut, surfaceDest);
                        unk04++;
                    }
                    continue;
                }
            }

            return surfaceDest;
        }

        //===========================================================================================
        public void ReadPictureMethodB_HelperB2(ref int offsetSrc, int d0, int d1, byte[] buffer)
        {
            // Writes one 4-bit color at pixel index d0. For pixel 130 that is row 1, column 10:
            // word offset 16 + 0, bit 15 - 10 = 5. The four planes are 1904 bytes apart. Pixels
            // past the 119th row, where a last run overshoots, are dropped.
            if (d0 >= 120 * 119)
                return;
            d1 &= 15;
            int d3 = 0;
            int d2 = d0 / 120;
            d3 += d2 << 4;
            d0 %= 120;
            d2 = d0 >> 4;
            d2 <<= 1;
            d3 += d2;
            d0 ^= 0xFFFF;
            d0 &= 15;
            d0 = 1 << d0;

            d2 = d0;
            d0 ^= 0xFFFF;

            // The pixel's bit is cleared in all four planes before the set bits of the color are
            // ORed in, so a pixel written twice keeps only its last color.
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
        public int ReadPictureMethodB_HelperB1(byte[] bufferSrc, ref int offsetSrc)
        {
            int wut;
            // Returns the high nibble of the current byte first, then the low one; a new byte is
            // fetched only after the low nibble has been used.
            if (_MB_unk02 == 0)
            {
                // sbr
                wut = (_MB_unk03 >> 4)&0xff;
            }
            else
            {
                wut = _MB_unk03 & 15;
                // Once the input count runs out, this last low nibble is returned and the cached
                // byte becomes 0, so every further read returns 0.
                if (_MB_unk01 == 0)
                {
                    _MB_unk03 = 0;
                    return wut;
                }
                _MB_unk03 = bufferSrc.ReadByte(ref offsetSrc);
                _MB_unk01--;
            }

            // bchj.b - inverse de d7 a chaque decrypt de byte
            _MB_unk02 ^= 1;
            return wut;
        }

        //===========================================================================================
        public byte[] ReadPictureMethodA(byte[] bufferSrc, ref int offsetSrc)
        {
            var surfaceDest = new byte[7616];
            int iSurfaceDest = 0;
            _MA_unk01 = 0;
            _MA_unk03 = 99;
            // The packed length counts every byte after this long: the tree words lower it by 2
            // each in ReadWord_LE, and each data byte lowers it by 1.
            _MA_unk02 = (int)bufferSrc.ReadLong(ref offsetSrc);
            _MA_unk04 = 0x7FFF;
            _MA_unk05 = 0x7FFF;
            int saveOffsetSrc = offsetSrc;
            // The tree is 1024 bytes, 256 nodes of two little-endian words, left then right. A
            // negative word is a leaf holding the symbol -(value) - 1.
            _tree.Init(0);
            // The tree table is read with the tree's length still counted against _MA_unk02, so
            // data reading ends on the right byte.
            for (int i = 0, nbPair = ReadWord_LE(bufferSrc, ref offsetSrc); nbPair > 0; nbPair--)
            {
                _tree.WriteWord(i * 4, ReadWord_LE(bufferSrc, ref offsetSrc));
                _tree.WriteWord(i * 4 + 2, ReadWord_LE(bufferSrc, ref offsetSrc));
                i++;
            }
            while (true)
            {
                int d0 = ReadDataWord(bufferSrc, ref offsetSrc);
                // A symbol of -1 (end marker 0x100, or input used up) ends the picture. There is
                // no bound on the 7616-byte surface here.
                if (d0 == -1)
                    break;
                surfaceDest.WriteByte(iSurfaceDest++, (int)(d0 & 0xFF));
            }

            return surfaceDest;
        }

        //===========================================================================================
        public short ReadDataWord(byte[] bufferSrc, ref int offsetSrc)
        {
            if (_MA_unk01 > 0)
                _MA_unk01--;
            else
            {
                short d0 = ReadPictureMethodA_HelperA1(bufferSrc, ref offsetSrc);
                // 0x90 is the run escape: the next symbol gives the count, and a count of 0 means
                // a literal 0x90 byte.
                if (d0 != 0x90)
                {
                    _MA_unk04 = d0;
                    if (d0 == -1)
                        _MA_unk01 = 30000;
                }
                else
                {
                    short wut01 = ReadPictureMethodA_HelperA1(bufferSrc, ref offsetSrc);
                    _MA_unk01 = wut01;
                    if (wut01 == 0)
                        return 0x90;
                    // With a count of n the previous byte is given n - 1 times in total: it has
                    // already been output once, and this call outputs it once more.
                    _MA_unk01 -= 2;
                }
            }

            return _MA_unk04;

        }

        //===========================================================================================
        public short ReadPictureMethodA_HelperA1(byte[] bufferSrc, ref int offsetSrc)
        {
            short wut01 = 0;
            while (true)
            {
                // _MA_unk03 starts at 99 so that the first call loads a fresh byte. Bits are then
                // used from the lowest to the highest, eight to a byte.
                _MA_unk03++;
                if (_MA_unk03 > 7)
                {
                    var wut = _MA_unk02;
                    _MA_unk02--;
                    if (wut == 0)
                        return -1;
                    _MA_unk05 = (short)bufferSrc.ReadByte(ref offsetSrc);
                    _MA_unk03 = 0;
                    var print = wut01 * 4 + ((_MA_unk05 & 1) * 2);
                    wut01 = (short)_tree.ReadWord(print);
                }
                else
                {
                    _MA_unk05 >>= 1;
                    var print = wut01 * 4 + ((_MA_unk05 & 1) * 2);
                    wut01 = (short)_tree.ReadWord(print);
                }
                if (wut01 < 0)
                    break;
            }
            wut01 = (short)(-wut01 - 1);
            if (wut01 == 0x100)
                return -1;
            return wut01;
        }

        //===========================================================================================
        public int ReadWord_LE(byte[] bufferSrc, ref int offsetSrc)
        {
            var ret = (int)bufferSrc.ReadByte(ref offsetSrc);
            var next = (int)bufferSrc.ReadByte(ref offsetSrc);
            var ret2 = (next << 8) | ret;
            _MA_unk02 -= 2;
            return ret2;
        }

        //===========================================================================================
        static public Palette ReadPalette(byte[] bufferSrc, ref int offsetSrc, int nbColors)
        {
            var pal = new Palette(bufferSrc, offsetSrc, nbColors, Palette.LookupTypeEnum.Amiga);
            // Each color takes one 2-byte Amiga color word.
            offsetSrc += nbColors * 2;
            return pal;
        }

        //===========================================================================================
        static public int GetOffsetInPicts(int disk, int pictureIndex)
        {
            return (int)_amigaOfsetList[disk].ReadLong(pictureIndex * 4);
        }
    }
}
