/*
 * Reads, writes and rebuilds TEXT files, which hold numbered text sections, each stored as a
 * 4-byte tag such as "L002", the size plus four, the size, and then that many encrypted bytes.
 * Decrypt walks the section chain by tag, decrypts each section with Crypt and writes it out as
 * NAME_Lnnn.txt. Recrypt collects those text files, encrypts them again and joins fresh headers
 * and data into a new file. Crypt XORs with a key stream that restarts for every section, so the
 * one routine serves both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LegendOfFaerghailViewer
{
    public class FileTEXT
    {
        public int _index;
        public byte[] _dump = null;
        public string[] _texts = null;

        //===========================================================================================
        public FileTEXT(String path, string filename, int index)
        {
            _dump = ExtensionByte.CreateFromFile(System.IO.Path.Combine(path, filename));
            _index = index;
            // The source file is read twice: _dump keeps the raw bytes while _texts gets the
            // decrypted sections.
            _texts = Decrypt(System.IO.Path.Combine(path, filename), true);
        }

        //===========================================================================================
        static public string[] Decrypt(string filename, bool keepEditedFiles = false)
        {
            // Read input file
            var bufferSrc = ExtensionByte.CreateFromFile(filename);

            // Where to save the contents
            string path = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filename));
            string name = System.IO.Path.GetFileNameWithoutExtension(filename);

            // Decrypt contents
            List<string> texts = new List<string>();
            // Sections are asked for as L000, L001 and so on, and the first number not found ends
            // the list, so a gap in the numbering drops every later section.
            int num = 0;
            while (true)
            {
                var bufferDest = Decrypt(bufferSrc, num);
                if (bufferDest == null)
                    break;
                // Zero bytes separate lines in the decrypted data, and turning them into line
                // feeds means ReadString meets no zero inside the section.
                bufferDest.Replace(0, 10);
                texts.Add(bufferDest.ReadString(0).Replace("\n", System.Environment.NewLine));
                // Each section is also written beside the source as NAME_Lnnn.txt, the file
                // pattern Recrypt reads back. Opening the file again keeps the ones already there,
                // which may hold edits not yet recrypted.
                string filenameText = System.IO.Path.Combine(path, string.Format("{0}_L{1:000}.txt", name, num));
                if (!keepEditedFiles || !System.IO.File.Exists(filenameText))
                    bufferDest.WriteToFile(filenameText);
                num++;
            }
            return texts.ToArray();
        }

        //===========================================================================================
        static public void Recrypt(string filename, string filenameNew)
        {
            // Read input file
            var bufferSrc = ExtensionByte.CreateFromFile(filename);

            // Where to save the contents
            string path = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filename));
            string name = System.IO.Path.GetFileNameWithoutExtension(filename);

            // Encrypt contents
            var bufferFinal = new byte[0];
            // The pattern matches any extension, and the last four characters of each file's name
            // become its section tag.
            foreach (var filetext in System.IO.Directory.GetFiles(path, string.Format("{0}_L???.*", name)))
            {
                var bufferSrcTEXT = ExtensionByte.CreateFromFile(filetext);
                // A carriage return before a line feed (a Windows line end, as Save writes there)
                // is dropped, so both line ends become 0.
                bufferSrcTEXT = bufferSrcTEXT.Where((b, i) => b != 13 || i + 1 >= bufferSrcTEXT.Length || bufferSrcTEXT[i + 1] != 10).ToArray();
                bufferSrcTEXT.Replace(10, 0);
                // Called on the whole buffer, so the check at the end of Crypt is met by reaching
                // the end of the buffer.
                var bufferText = FileTEXT.Crypt(bufferSrcTEXT, 0, bufferSrcTEXT.Length);
                var nameText = System.IO.Path.GetFileNameWithoutExtension(filetext);
                var bufferHeader = new byte[0xc];
                // For NAME_L005.txt the tag is "L005". A text of 10 bytes gets the header "L005",
                // 14, 10, which passes the size check in Decrypt, and the next section starts 22
                // bytes later.
                bufferHeader.WriteString(0,nameText.Substring(nameText.Length - 4, 4));
                bufferHeader.WriteLong(4, bufferText.Length+4);
                bufferHeader.WriteLong(8, bufferText.Length);

                bufferFinal = bufferFinal.Concat(bufferHeader);
                bufferFinal = bufferFinal.Concat(bufferText);
            }

            bufferFinal.WriteToFile(filenameNew);
        }

        //===========================================================================================
        public void Save(string filename)
        {
            // Where to save the contents
            string path = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filename));
            string name = System.IO.Path.GetFileNameWithoutExtension(filename);

            // Save each text section on a different file
            for (int i = 0; i < this._texts.Length; i++)
            {
                // Uses the same NAME_Lnnn.txt names that Decrypt writes, so saving overwrites
                // those files whether they were edited or not.
                string filenameText = System.IO.Path.Combine(path, string.Format("{0}_L{1:000}.txt", name, i));
                System.IO.File.WriteAllText(filenameText, this._texts[i]);
            }
        }

        //===========================================================================================
        static public byte[] Decrypt(byte[] bufferSrc, int num)
        {
            // For num 7 the tag looked for is "L007".
            string tag = string.Format("L{0:000}", num);
            int offsetSrc = -1;
            {
                // Walks the headers from the start. Each section must begin with 'L' and its two
                // sizes must differ by exactly four, or an exception is thrown. A section that
                // does not match is skipped by its size plus the 12-byte header. Landing exactly
                // on the end means the tag is absent and null is returned, while going past the
                // end throws.
                int i = 0;
                while (true)
                {
                    if (bufferSrc[i] != 'L')
                        throw new System.Exception();
                    if (bufferSrc.ReadString(i, 4) == tag)
                    {
                        offsetSrc = i;
                        break;
                    }

                    int sizeAfterTag = (int)bufferSrc.ReadLong(i + 4);
                    int dataSize = (int)bufferSrc.ReadLong(i + 8);
                    if (sizeAfterTag != dataSize + 4)
                        throw new System.Exception();
                    i += dataSize + 12;

                    if (i == bufferSrc.Length)
                        break;
                    else if (i > bufferSrc.Length)
                        throw new System.Exception();
                }
            }
            if (offsetSrc == -1)
                return null;

            // The data size is the second long, and the data itself begins after the 12-byte
            // header.
            var size = bufferSrc.ReadLong(offsetSrc + 8);
            return Crypt(bufferSrc, offsetSrc + 12, size);
        }
        //===========================================================================================
        static public byte[] Crypt(byte[] bufferSrc, int offset, long size)
        {
            // Last section of the file is not followed by another section.
            byte[] bufferDest = new byte[size];

            // Decrypt data
            var asm = new Asm68k();
            // The key stream is seeded with the same constant on every call, so the byte at
            // position n of any section is always XORed with the same key byte. Because XOR undoes
            // itself, Recrypt reuses this routine to encrypt.
            long d3 = 0x18E6FDF;
            for (int offsetDest = 0; offsetDest < size; offsetDest++)
            {
                long d0 = d3;
                asm.LSLl(ref d0, 6);
                d0 += d3;
                asm.LSLl(ref d0, 3);
                d0 -= d3;
                asm.LSLl(ref d0, 3);
                d0 += d3;
                d0 += d0;
                d0 += d3;
                asm.LSLl(ref d0, 3);
                d0 += d3;
                asm.LSLl(ref d0, 3);
                d0 += d3;
                d0 += d0;
                d0 += d3;
                asm.LSLl(ref d0, 2);
                d0 += d3;
                // Each step keeps the state to 24 bits, adds a constant, masks again, and uses the
                // low 8 bits of the result as the key byte.
                d0 &= 0x00ffffff;
                d0 += 0x0005b065;
                d0 &= 0x00ffffff;
                d3 = d0;
                d0 %= 0x100;
                bufferDest[offsetDest] = (byte)(d0 ^ bufferSrc[offset + offsetDest]);
            }

            // With TEXT3 there is no section after the last one... There may be a bug in game.
            if (offset + size == bufferSrc.Length)
                ;
            else if (bufferSrc[offset + size] != 'L')
                throw new System.Exception();

            return bufferDest;
        }
    }
}
