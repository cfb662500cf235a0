using System.Drawing;

namespace LegendOfFaerghailViewer
{
    /// <summary>
    /// A palette read from big-endian 0x0RGB colour words: 4 bits a channel on the Amiga, 3 bits a
    /// channel on the ST. Each channel is scaled to 0..255.
    /// </summary>
    public class Palette
    {
        public enum LookupTypeEnum { Amiga, ST }

        public Color[] _colors;

        public Palette(byte[] buffer, int offset, int nbColors, LookupTypeEnum lookupType)
        {
            int max = lookupType == LookupTypeEnum.Amiga ? 15 : 7;
            _colors = new Color[nbColors];
            for (int i = 0; i < nbColors; i++)
            {
                int rgb = buffer.ReadWord(offset + i * 2);
                _colors[i] = Color.FromArgb((rgb >> 8 & max) * 255 / max, (rgb >> 4 & max) * 255 / max, (rgb & max) * 255 / max);
            }
        }
    }
}
