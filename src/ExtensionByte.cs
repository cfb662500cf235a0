/*
 * Byte-array helpers that the viewer's file parsers share. They load and save whole files, read
 * and write 8-, 16- and 32-bit values at an offset, handle zero-terminated single-byte strings,
 * and splice, search and hex-dump buffers. Multi-byte values are big-endian except for the
 * explicit LE reader. Each read comes in two forms: a fixed-offset form, and a `ref offset` form
 * that advances a cursor by the value's size so a caller can read consecutive fields in sequence.
 */
using System;
using System.IO;
using System.Text;

namespace LegendOfFaerghailViewer
{
    public static class ExtensionByte
    {
        public static byte[]    CreateFromFile(string filename)
        {
            return CreateFromFile(filename, 0);
        }

        public static byte[]    CreateFromFile(string filename, int offset)
        {
            using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                // The array is sized to the whole file, but only `Length - offset` bytes are read
                // into it, starting at index 0. With a 100-byte file and offset 10, bytes 10..99
                // land at 0..89 and the last 10 entries stay zero.
                byte[] data = new byte[stream.Length];
                stream.Seek(offset, SeekOrigin.Begin);
                stream.Read(data, 0, (int)stream.Length - offset);
                stream.Close();
                return data;
            }
        }

        public static void      Init(this byte[] buffer, byte value)
        {
            for (int i = 0; i < buffer.Length; i++) buffer[i] = value;
        }

        public static byte[]    Extract(this byte[] buffer, int offset)
        {
            // An offset at or past the end gives an empty array instead of a negative length.
            // Smaller offsets copy the remaining tail.
            if (offset >= buffer.Length) return new byte[0];
            return buffer.Extract(offset, buffer.Length - offset);
        }

        public static byte[]    Extract(this byte[] buffer, int offset, int length)
        {
            byte[] result = new byte[length];
            // Uses the five-argument `CopyTo` extension below, so an offset or length beyond
            // either array throws `IndexOutOfRangeException`.
            buffer.CopyTo(offset, result, 0, length);
            return result;
        }

        public static byte[]    Concat(this byte[] buffer, byte[] bufferToAppend)
        {
            byte[] result = new byte[buffer.Length + bufferToAppend.Length];
            buffer.CopyTo(0, result, 0, buffer.Length);
            bufferToAppend.CopyTo(0, result, buffer.Length, bufferToAppend.Length);
            return result;
        }

        /// <summary>
        /// `offset` must lie in 0..Length. The result has the head before `offset`, then the
        /// inserted bytes, then the rest of the original.
        /// </summary>
        public static byte[]    Insert(this byte[] buffer, byte[] bufferToInsert, int offset)
        {
            byte[] result = new byte[buffer.Length + bufferToInsert.Length];
            buffer.CopyTo(0, result, 0, offset);
            bufferToInsert.CopyTo(0, result, offset, bufferToInsert.Length);
            buffer.CopyTo(offset, result, offset + bufferToInsert.Length, buffer.Length - offset);
            return result;
        }

        public static byte[]    Append(this byte[] buffer, byte[] bufferToAppend)
        {
            return buffer.Concat(bufferToAppend);
        }

        /// <summary>
        /// Copies one element at a time, lowest index first. The destination must already be large
        /// enough, because nothing is resized.
        /// </summary>
        public static void      CopyTo(this byte[] buffer, int offset, byte[] bufferDst, int offsetDst, int length)
        {
            for (int i = 0; i < length; i++)
            {
                bufferDst[offsetDst + i] = buffer[offset + i];
            }
        }

        public static void      WriteToFile(this byte[] buffer, string filename)
        {
            // `FileMode.Create` truncates an existing file, so the file ends up holding exactly
            // this buffer.
            using (Stream stream = new FileStream(filename, FileMode.Create, FileAccess.Write))
            {
                stream.Write(buffer, 0, buffer.Length);
                stream.Close();
            }
        }

        public static void      AppendToFile(this byte[] buffer, string filename)
        {
            using (Stream stream = new FileStream(filename, FileMode.Append, FileAccess.Write))
            {
                stream.Write(buffer, 0, buffer.Length);
                stream.Close();
            }
        }

        public static int       ReadByte(this byte[] buffer, int offset)
        {
            int value = buffer[offset];
            return value;
        }

        public static int       ReadByte(this byte[] buffer, ref int offset)
        {
            int value = buffer.ReadByte(offset);
            offset += 1;
            return value;
        }

        public static int       ReadByteSigned(this byte[] buffer, int offset)
        {
            // Casting through `sbyte` sign-extends the byte: 0xFF gives -1 and 0x7F gives 127.
            int value = (sbyte)buffer.ReadByte(offset);
            return value;
        }

        public static int       ReadByteSigned(this byte[] buffer, ref int offset)
        {
            int value = buffer.ReadByteSigned(offset);
            offset += 1;
            return value;
        }

        public static void      WriteByte(this byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value & 0xFF);
        }

        public static int       ReadWord(this byte[] buffer, int offset)
        {
            // Big-endian: bytes 0x12 0x34 give 0x1234. The result is always in 0..65535.
            int value = buffer[offset] << 8 | buffer[offset + 1];
            return value;
        }

        public static int       ReadWord(this byte[] buffer, ref int offset)
        {
            int value = buffer.ReadWord(offset);
            offset += 2;
            return value;
        }

        public static int       ReadWordLE(this byte[] buffer, int offset)
        {
            // Little-endian: bytes 0x12 0x34 give 0x3412.
            int value = buffer[offset + 1] << 8 | buffer[offset];
            return value;
        }

        public static int       ReadWordLE(this byte[] buffer, ref int offset)
        {
            int value = buffer.ReadWordLE(offset);
            offset += 2;
            return value;
        }

        public static int       ReadWordSigned(this byte[] buffer, int offset)
        {
            // The `short` cast sign-extends the 16-bit value: 0xFF 0xFE reads as 0xFFFE, which
            // becomes -2.
            int value = (short)buffer.ReadWord(offset);
            return value;
        }

        public static int       ReadWordSigned(this byte[] buffer, ref int offset)
        {
            int value = buffer.ReadWordSigned(offset);
            offset += 2;
            return value;
        }

        public static void      WriteWord(this byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 8 & 0xFF);
            buffer[offset + 1] = (byte)(value & 0xFF);
        }

        public static long      ReadLong(this byte[] buffer, int offset)
        {
            // The shifts happen in `int`, so a first byte of 0x80 or more makes the value
            // negative. The `& 0xFFFFFFFFL` widens it to `long` and keeps only the low 32 bits,
            // which yields an unsigned result: 0x80 0x00 0x00 0x00 gives 2147483648.
            long value = (buffer[offset] << 24 | buffer[offset + 1] << 16 | buffer[offset + 2] << 8 | buffer[offset + 3]) & 0xFFFFFFFFL;
            return value;
        }

        public static long      ReadLong(this byte[] buffer, ref int offset)
        {
            long value = buffer.ReadLong(offset);
            offset += 4;
            return value;
        }

        public static long      ReadLongSigned(this byte[] buffer, int offset)
        {
            // Casting back to `int` restores the sign: 0xFF 0xFF 0xFF 0xFE gives -2.
            long value = (int)buffer.ReadLong(offset);
            return value;
        }

        public static void      WriteLong(this byte[] buffer, int offset, long value)
        {
            buffer[offset] = (byte)(value >> 24 & 0xFFL);
            buffer[offset + 1] = (byte)(value >> 16 & 0xFFL);
            buffer[offset + 2] = (byte)(value >> 8 & 0xFFL);
            buffer[offset + 3] = (byte)(value & 0xFFL);
        }

        public static string    ReadString(this byte[] buffer, int offset)
        {
            // A length of -1 never counts down to zero, so only a zero byte or the end of the
            // buffer stops the read.
            return buffer.ReadString(offset, -1);
        }

        public static string    ReadString(this byte[] buffer, int offset, int length)
        {
            StringBuilder text = new StringBuilder();
            // Stops at the buffer end, at a zero byte (which is consumed but not returned), or
            // after `length` characters. Each byte becomes the char with the same code.
            while (offset < buffer.Length && length != 0)
            {
                int c = buffer.ReadByte(offset++);
                if (c == 0) break;
                text.Append((char)c);
                length--;
            }
            return text.ToString();
        }

        /// <summary>
        /// Writes the low byte of each char and no terminator. Characters that would fall past the
        /// end of the buffer are silently dropped.
        /// </summary>
        public static void      WriteString(this byte[] buffer, int offset, string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                if (offset >= buffer.Length) return;
                buffer.WriteByte(offset++, s[i]);
            }
        }

        public static string    Dump(this byte[] buffer, int offset, int length, int baseAddress, int typeSize, int width, bool showAddress)
        {
            StringBuilder dump = new StringBuilder();
            int start = offset;
            // A length of -1 means dump everything from `offset` to the end of the buffer.
            if (length == -1) length = buffer.Length - start;

            int column = 0;
            while (offset - start < length)
            {
                if (column == 0 && offset != start) dump.AppendLine();

                long value = -1L;
                // A value that would run past the end of the buffer is not read, and the
                // placeholder -1 is formatted instead.
                if (offset + typeSize <= buffer.Length)
                {
                    if (typeSize == 1)      value = buffer.ReadByte(offset);
                    else if (typeSize == 2) value = buffer.ReadWord(offset);
                    else if (typeSize == 4) value = buffer.ReadLong(offset);
                }

                // The printed address is `baseAddress` plus the distance from `start`, so the dump
                // can show the data's own address space.
                if (showAddress && column == 0) dump.Append(string.Format("{0:X8}  ", baseAddress + offset - start));

                if (typeSize == 1)      dump.Append(string.Format("{0:X2} ", value));
                else if (typeSize == 2) dump.Append(string.Format("{0:X4} ", value));
                else if (typeSize == 4) dump.Append(string.Format("{0:X8} ", value));

                offset += typeSize;
                // With width 16 and typeSize 1, a new line starts every 16 bytes. With width -1,
                // column becomes 1 after the first value and never returns to 0, so everything
                // stays on one line with a single address.
                if (width != -1) column = (column + 1) % width;
                else column = 1;
            }
            return dump.ToString();
        }

        /// <summary>
        /// Compares each byte with the char code at the same position. Returns the first match
        /// index at or after `offset`, or -1 when there is no match. A candidate that would run
        /// past the buffer end fails the match.
        /// </summary>
        public static int       SearchString(this byte[] buffer, int offset, string s)
        {
            for (int i = offset; i < buffer.Length; i++)
            {
                bool found = true;
                for (int j = 0; j < s.Length; j++)
                {
                    if (i + j >= buffer.Length || buffer[i + j] != s[j])
                    {
                        found = false;
                        break;
                    }
                }
                if (found) return i;
            }
            return -1;
        }

        public static void      Replace(this byte[] buffer, byte oldByte, byte newByte)
        {
            // Changes the buffer in place, replacing every occurrence.
            for (int i = 0; i < buffer.Length; i++) if (buffer[i] == oldByte) buffer[i] = newByte;
        }
    }
}
