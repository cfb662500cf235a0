/*
 * Unit tests for the byte-array helpers and the item dump: values are written into small buffers
 * and read back at each width, byte order and signedness, then insertion, concatenation,
 * searching, in-place replacement and hex dumps are checked, and finally the dump of item 13 from
 * the shared test game.
 */
using System;
using System.Text;
using Xunit;

namespace LegendOfFaerghailViewer.Tests
{
    public class ByteTests
    {
        [Fact]
        public void ReadsAndWritesBigEndianAndLittleEndian()
        {
            var buffer = new byte[8];
            buffer.WriteLong(0, 0xFFFFFFFE);
            Assert.Equal(4294967294L, buffer.ReadLong(0));
            Assert.Equal(-2L, buffer.ReadLongSigned(0));
            Assert.Equal(-2, buffer.ReadWordSigned(2));
            Assert.Equal(-2, buffer.ReadByteSigned(3));
            buffer.WriteWord(4, 0x1234);
            int offset = 4;
            Assert.Equal(0x1234, buffer.ReadWord(ref offset));
            Assert.Equal(6, offset);
            Assert.Equal(0x3412, buffer.ReadWordLE(4));
            buffer.WriteString(6, "HEY");
            // Only bytes 6 and 7 remain in the buffer, so the text read back is two characters.
            Assert.Equal("HE", buffer.ReadString(6));
            Assert.Equal("H", buffer.ReadString(6, 1));
        }

        [Fact]
        public void InsertConcatSearchReplaceAndDump()
        {
            byte[] bytes = { 1, 2, 3 };
            Assert.Equal(new byte[] { 1, 9, 9, 2, 3 }, bytes.Insert(new byte[] { 9, 9 }, 1));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, bytes.Concat(new byte[] { 4 }));

            byte[] tags = Encoding.ASCII.GetBytes("L000xxL001");
            Assert.Equal(6, tags.SearchString(0, "L001"));
            Assert.Equal(-1, tags.SearchString(7, "L001"));

            bytes.Replace(2, 7);
            Assert.Equal(new byte[] { 1, 7, 3 }, bytes);
            Assert.Equal("00000010  01 07 " + Environment.NewLine + "00000012  03 ", bytes.Dump(0, -1, 0x10, 1, 2, true));
            Assert.Equal("0107 FFFFFFFFFFFFFFFF ", bytes.Dump(0, 3, 0, 2, -1, false));
        }

        [Fact]
        public void ItemDumpShowsEveryField()
        {
            string dump = TestGame.Shared._items[13].Dump();
            Assert.StartsWith("# 13  Name: Item 013          Unk10:  29  ", dump);
            Assert.Contains("Weight:   92  Armour:  13  ", dump);
            Assert.Contains("UsableBy: 0000000111100001  Type: 01_Weapon  ", dump);
        }
    }
}
