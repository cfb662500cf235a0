/*
 * Checks FileTEXT on the Amiga TEXT files in the test folder: decrypting into sections, writing
 * and reading each section as NAME_Lnnn.txt, recrypting edited sections into a new game file, and
 * rejecting damaged files.
 */
using System;
using System.IO;
using Xunit;

namespace LegendOfFaerghailViewer.Tests
{
    public class TextTests
    {
        [Fact]
        public void EditedSectionsRecryptToAFileThatDecryptsBack()
        {
            string folder = Path.Combine(TestGame.Folder, "Text");
            Directory.CreateDirectory(folder);
            // Works on a copy so the Amiga folder used by the other tests stays unchanged.
            File.Copy(Path.Combine(TestGame.Folder, "Amiga", "TEXT2"), Path.Combine(folder, "TEXT2"), true);

            string[] texts = FileTEXT.Decrypt(Path.Combine(folder, "TEXT2"));
            Assert.Equal(16, texts.Length);
            // A Windows line end, and opening the file again before recrypting keeps the edit.
            File.WriteAllText(Path.Combine(folder, "TEXT2_L004.txt"), "Edited\r\nline");
            new FileTEXT(folder, "TEXT2", 2);
            FileTEXT.Recrypt(Path.Combine(folder, "TEXT2"), Path.Combine(folder, "NEW2"));

            var file = new FileTEXT(folder, "NEW2", 2);
            Assert.Equal(16, file._texts.Length);
            // Read back, the Windows line end comes out as Environment.NewLine, and section 5 is
            // unchanged.
            Assert.Equal("Edited" + Environment.NewLine + "line", file._texts[4]);
            Assert.Equal(texts[5], file._texts[5]);
            // The text file written for NEW2 stores the line end as a bare \n.
            Assert.Equal("Edited\nline", File.ReadAllText(Path.Combine(folder, "NEW2_L004.txt")));

            file.Save(Path.Combine(folder, "SAVED"));
            // Save writes each section to a file named after it, so section 15 goes to
            // SAVED_L015.txt.
            Assert.Equal(file._texts[15], File.ReadAllText(Path.Combine(folder, "SAVED_L015.txt")));
        }

        [Fact]
        public void CryptXorsTheGamesKeystream()
        {
            // Crypting eight zero bytes from offset 0 must return exactly the expected keystream
            // bytes.
            Assert.Equal(new byte[] { 0x78, 0x7D, 0xFE, 0xCB, 0x74, 0x49, 0x5A, 0x77 }, FileTEXT.Crypt(new byte[8], 0, 8));
        }

        [Fact]
        public void DecryptWalksTheSectionChain()
        {
            var file = File.ReadAllBytes(Path.Combine(TestGame.Folder, "Amiga", "TEXT0"));
            // Asking for section 16 of TEXT0 gives null rather than throwing.
            Assert.Null(FileTEXT.Decrypt(file, 16));

            var badSize = (byte[])file.Clone();
            badSize[7]++;
            // Changing byte 7, or zeroing the byte at 12 plus the long read at offset 8, must make
            // decryption throw.
            Assert.ThrowsAny<Exception>(() => FileTEXT.Decrypt(badSize, 1));

            var lostTag = (byte[])file.Clone();
            lostTag[12 + file.ReadLong(8)] = 0;
            Assert.ThrowsAny<Exception>(() => FileTEXT.Decrypt(lostTag, 1));
        }
    }
}
