/*
 * Loads a SPEC file and splits it into up to 250 event records, found through a table of 4-byte
 * offsets at the start of the file, where a zero offset leaves that slot null. Save hands the path
 * and name on to each loaded event in turn and skips empty slots.
 */
using System;

namespace LegendOfFaerghailViewer
{
    public class FileSPEC
    {
        public int _index;
        public byte[] _dump = null;
        public FileSPEC_Event[] _filesSPEC_Event = null;

        //===========================================================================================
        public FileSPEC(String path, string filename, int index)
        {
            _dump = ExtensionByte.CreateFromFile(System.IO.Path.Combine(path, filename));
            _index = index;

            _filesSPEC_Event = new FileSPEC_Event[250];
            for (int i = 0; i < 250; i++)
            {
                // Entry i of the offset table sits at byte i * 4, and its value is an offset into
                // the same dump, which each event is given whole.
                int offsetEvent = (int)_dump.ReadLong(i * 4);
                if (offsetEvent == 0)
                    continue;
                _filesSPEC_Event[i] = new FileSPEC_Event(_dump, offsetEvent, _index, i);
                if (_filesSPEC_Event[i] == null)
                    throw new Exception();
            }
        }

        //===========================================================================================
        public void Save(string path, string filename)
        {
            for (int i = 0; i < 50; i++)
            {
                if (_filesSPEC_Event[i] == null)
                    continue;
                _filesSPEC_Event[i].Save(path, filename);
            }
        }
    }
}
