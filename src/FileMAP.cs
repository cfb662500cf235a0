using System;
using System.IO;

namespace LegendOfFaerghailViewer
{
    /// <summary>
    /// A MAPS file holds the map's levels back to back, FileMAP_Level._size bytes each: a byte
    /// unk00, a byte starting direction, a byte starting cell X, a byte starting cell Y, then CellA
    /// as 36*36 bytes and CellB as 36*36 big-endian words, both row-major (y*36 + x).
    /// </summary>
    public class FileMAP
    {
        public int _index;
        public byte[] _dump = null;
        public FileMAP_Level[] _levels = null;

        //===========================================================================================
        public FileMAP(String path, string filename, int index, FileSPEC fileSPEC)
        {
            _dump = ExtensionByte.CreateFromFile(Path.Combine(path, filename));
            _index = index;

            if (_dump.Length % FileMAP_Level._size != 0)
                throw new Exception();
            _levels = new FileMAP_Level[_dump.Length / FileMAP_Level._size];
            for (int i = 0; i < _levels.Length; i++)
                _levels[i] = new FileMAP_Level(_dump, i * FileMAP_Level._size, i, fileSPEC);
        }

        //===========================================================================================
        public void Save(string path, string filename)
        {
            foreach (FileMAP_Level level in _levels)
                level.Save(path, filename);
        }
    }
}
