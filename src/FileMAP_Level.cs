using System;
using System.Drawing;
using System.IO;

namespace LegendOfFaerghailViewer
{
    /// <summary>
    /// One level of a MAPS file: its header and its 36x36 cells, indexed [x, y].
    /// </summary>
    public class FileMAP_Level
    {
        public static int _cellWidth = 24;
        public static int _cellHeight = 24;
        /// <summary>
        /// 4 header bytes, one CellA byte per cell and one CellB word per cell: 4 + 1296 + 2592 =
        /// 3892 bytes for each level.
        /// </summary>
        public const int _size = 4 + 36 * 36 + 36 * 36 * 2;

        private int _index;
        public int _unk00;
        public int _startingDirection;
        public int _startingCellX;
        public int _startingCellY;
        public int[,] _cellsA = new int[36, 36];
        public int[,] _cellsB = new int[36, 36];

        byte[] _dump = null;

        /// <summary>
        /// One colour for each CellA kind; stairs are told by the low nibble.
        /// </summary>
        static Color[] _kindsColor = new Color[] {
            Color.FromArgb(48, 48, 48), //00 Empty
            Color.Red,                  //01 Trap
            Color.Gold,                 //02 Chest
            Color.Magenta,              //03 Event
            Color.Cyan,                 //x4 Stairs Up
            Color.DodgerBlue,           //x5 Stairs Down
            Color.Gray,                 //06 Wall
            Color.SaddleBrown,          //07 Door (horizontal)
            Color.Peru,                 //08 Door (vertical)
            Color.MediumPurple,         //09 Dungeon
            Color.Orange,               //0A INN
            Color.Yellow,               //0B Town
            Color.ForestGreen,          //0C Tree
            Color.DarkSlateGray,        //0D Wall 2
        };

        public FileMAP_Level(byte[] dumpFileMAP, int offset, int index, FileSPEC fileSPEC)
        {
            _index = index;
            _dump = dumpFileMAP.Extract(offset, _size);

            // From here on, offsets count from the start of _dump, not from the MAPS file.
            offset = 0;
            _unk00 =             _dump.ReadByte(ref offset);
            _startingDirection = _dump.ReadByte(ref offset);
            _startingCellX =     _dump.ReadByte(ref offset);
            _startingCellY =     _dump.ReadByte(ref offset);
            for (int y = 0; y < 36; y++)
            {
                for (int x = 0; x < 36; x++)
                {
                    // CellA lies row by row after the header. For example, cell (2, 2) is at 4 + 2
                    // * 36 + 2 = 78.
                    _cellsA[x, y] = _dump.ReadByte(4 + y * 36 + x);
                    // CellB words start after all 1296 CellA bytes, at 1300 + (y * 36 + x) * 2.
                    _cellsB[x, y] = _dump.ReadWord(4 + 36 * 36 + (y * 36 + x) * 2);
                    // A special event cell must name an event of the map's SPEC file.
                    if (_cellsA[x, y] == 3 && _cellsB[x, y] >= 0x0b && fileSPEC._filesSPEC_Event[_cellsB[x, y] - 0x0b] == null)
                        throw new Exception();
                }
            }
        }

        public Bitmap CreateBitmap(Game game)
        {
            // 36 cells of 24 pixels gives an 864 by 864 bitmap.
            Bitmap bitmap = new Bitmap(36 * _cellWidth, 36 * _cellHeight);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // The black background shows between cells as a one-pixel grid.
                graphics.Clear(Color.Black);
                for (int y = 0; y < 36; y++)
                {
                    for (int x = 0; x < 36; x++)
                    {
                        int kind = _cellsA[x, y];
                        // A stairs cell keeps a level in its high nibble, so 0x24 and 0xF4 both
                        // draw as kind 4. Any other CellA above 0x0D falls outside _kindsColor and
                        // throws.
                        if ((kind & 15) == 4 || (kind & 15) == 5)
                            kind &= 15;
                        using (Brush brush = new SolidBrush(_kindsColor[kind]))
                            graphics.FillRectangle(brush, x * _cellWidth, y * _cellHeight, _cellWidth - 1, _cellHeight - 1);
                    }
                }
            }
            return bitmap;
        }

        public void Save(string path, string filename)
        {
            // The file name is filename and the level index padded to 3 digits, e.g. "MAPS0_001".
            _dump.WriteToFile(Path.Combine(path, string.Format("{0}_{1:000}", filename, _index)));
        }
    }
}
