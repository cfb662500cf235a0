/*
 * Builds the whole game model when constructed. It loads eight TEXT, SPEC and MAPS files each from
 * an "Amiga" folder relative to the working directory, and gives every map the SPEC file with the
 * same number. It then reads items, location names, trap names and trap messages from fixed
 * offsets in the Atari_MAIN resource. The two extract methods write every SPEC or map file under
 * the given name with its number appended, so "OUT" gives OUT0 to OUT7.
 */
using LegendOfFaerghailViewer.Properties;
using System;

namespace LegendOfFaerghailViewer
{
    public class Game
    {
        public FileTEXT[] _filesTEXT;
        public FileSPEC[] _filesSPEC;
        public FileMAP[] _maps;
        public Item[] _items;
        public string[] _locationsName;
        public string[] _trapsName;
        public string[] _trapsTriggeredText;

        //===========================================================================================
        public Game()
        {
            // TEXT
            _filesTEXT = new FileTEXT[8];
            for (int i = 0; i < 8; i++)
            {
                string filename = string.Format("{0}{1}", "TEXT", i);
                _filesTEXT[i] = new FileTEXT("Amiga", filename, i);
            }

            // SPEC
            _filesSPEC = new FileSPEC[8];
            for (int i = 0; i < 8; i++)
            {
                string filename = string.Format("{0}{1}", "SPEC", i);
                _filesSPEC[i] = new FileSPEC("Amiga", filename, i);
            }

            // MAPS
            _maps = new FileMAP[8];
            for (int i = 0; i < 8; i++)
            {
                string filename = string.Format("{0}{1}", "MAPS", i);
                _maps[i] = new FileMAP("Amiga", filename, i, _filesSPEC[i]);
            }

            // ITEMS
            int offset = 0x2daba;
            // This one extracted buffer is used by every table read below.
            byte[] bufferSrc = Resources.Atari_MAIN.Extract(0);
            _items = new Item[186];
            for (int i = 0; i < 186; i++)
            {
                // Item reads one 32-byte record and advances offset by ref, so the 186 records lie
                // back to back, 5952 bytes from 0x2daba.
                Item item = new Item(bufferSrc, ref offset, i);
                _items[i] = item;
            }

            // =========================================================
            
            // LOCATIONS
            int offsetLocationsName = 0x38AF2;
            _locationsName = new string[8];
            for (int i = 0; i < 8; i++)
            {
                // The table holds one 4-byte value per location, and adding 28 to it gives the
                // offset of the name in the same buffer.
                int offsetName = (int)bufferSrc.ReadLong(offsetLocationsName + i * 4) + 28;
                _locationsName[i] = bufferSrc.ReadString(offsetName).Trim();
            }

            // =========================================================

            int offsetTrapsName = 0x365d6;
            _trapsName = new string[9];
            for (int i = 0; i < 9; i++)
            {
                // Trap entries are 18 bytes apart, with the name pointer in their first four
                // bytes, and again 28 is added.
                int offsetName = (int)bufferSrc.ReadLong(offsetTrapsName + i * 18) + 28;
                _trapsName[i] = bufferSrc.ReadString(offsetName).Trim();
            }

            // =========================================================
            int offsetTrapsTriggeredText = 0x371ce;
            _trapsTriggeredText = new string[17];
            for (int i = 0; i < 17; i++)
            {
                _trapsTriggeredText[i] = bufferSrc.ReadString(offsetTrapsTriggeredText);
                // The messages are packed back to back, so moving past each string's length plus
                // one skips the byte that ends it.
                offsetTrapsTriggeredText += _trapsTriggeredText[i].Length + 1;
            }
        }

        //===========================================================================================
        public void ExtractAllSPEC(string path, string filename)
        {
            for (int i = 0; i < 8; i++)
            {
                string filenameI = string.Format("{0}{1}", filename, i);

                var file = _filesSPEC[i];
                file.Save(path, filenameI);
            }
        }

        //===========================================================================================
        public void ExtractAllMAPS(string path, string filename)
        {
            for (int i = 0; i < 8; i++)
            {
                string filenameI = string.Format("{0}{1}", filename, i);

                var file = _maps[i];
                file.Save(path, filenameI);
            }
        }
    }
}
