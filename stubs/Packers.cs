// Part of the stand-in generator for the game's own data files, which this project does not hold:
// packers for the formats that UnpackerST and UnpackerAmiga decode.
using System.Collections.Generic;

namespace LegendOfFaerghailViewer.StandIns
{
    public static class Packers
    {
        public const int Width = 120, Height = 119;

        /// <summary>
        /// Method A: the byte-count long (every byte after it), the number of tree nodes and the
        /// nodes as little-endian word pairs (child for bit 0, child for bit 1; a leaf is
        /// -(symbol)-1), then the symbols' codes, bits taken from the low bit up. A run of 3 to 255
        /// equal bytes becomes the byte, 0x90 and the run length; a 0x90 byte becomes 0x90 then 0;
        /// the end symbol is 0x100.
        /// </summary>
        public static byte[] PackMethodA(byte[] data)
        {
            var symbols = new List<int>();
            for (int i = 0; i < data.Length;)
            {
                int run = 1;
                while (i + run < data.Length && data[i + run] == data[i] && run < 255) run++;
                if (data[i] == 0x90) { symbols.Add(0x90); symbols.Add(0); run = 1; }
                else if (run >= 3) { symbols.Add(data[i]); symbols.Add(0x90); symbols.Add(run); }
                else { symbols.Add(data[i]); run = 1; }
                i += run;
            }
            symbols.Add(0x100);

            // Huffman tree: nodes are [weight, symbol or -1, left, right], merged lightest first.
            var nodes = new List<int[]>();
            var free = new List<int>();
            for (int s = 0; s <= 0x100; s++)
            {
                int weight = symbols.FindAll(x => x == s).Count;
                if (weight > 0 || (s == 0 && symbols.Count == 1)) { free.Add(nodes.Count); nodes.Add(new[] { weight, s, -1, -1 }); }
            }
            while (free.Count > 1)
            {
                free.Sort((a, b) => nodes[a][0] != nodes[b][0] ? nodes[a][0].CompareTo(nodes[b][0]) : a.CompareTo(b));
                nodes.Add(new[] { nodes[free[0]][0] + nodes[free[1]][0], -1, free[0], free[1] });
                free.RemoveRange(0, 2);
                free.Add(nodes.Count - 1);
            }

            // Internal nodes are numbered breadth first from the root, node 0.
            var order = new List<int> { free[0] };
            var codes = new Dictionary<int, string>();
            var paths = new Dictionary<int, string> { { free[0], "" } };
            var tree = new List<byte>();
            for (int k = 0; k < order.Count; k++)
            {
                int[] node = nodes[order[k]];
                foreach (int child in new[] { node[2], node[3] })
                {
                    string path = paths[order[k]] + (child == node[2] ? "0" : "1");
                    int word;
                    if (nodes[child][1] >= 0) { codes[nodes[child][1]] = path; word = -nodes[child][1] - 1; }
                    else { paths[child] = path; order.Add(child); word = order.Count - 1; }
                    tree.Add((byte)word); tree.Add((byte)(word >> 8));
                }
            }

            var packed = new List<byte>();
            int bit = 0;
            foreach (int s in symbols)
            {
                foreach (char c in codes[s])
                {
                    if (bit == 0) packed.Add(0);
                    if (c == '1') packed[packed.Count - 1] |= (byte)(1 << bit);
                    bit = (bit + 1) & 7;
                }
            }

            var result = new byte[4 + 2 + tree.Count + packed.Count];
            result.WriteLong(0, result.Length - 4);
            result[4] = (byte)order.Count;
            result[5] = (byte)(order.Count >> 8);
            tree.CopyTo(result, 6);
            packed.CopyTo(result, 6 + tree.Count);
            return result;
        }

        /// <summary>
        /// Method B: 4-bit colours, 120 pixels a row, as nibble runs, high nibble first. A control
        /// byte with the high bit set repeats the next colour (low 7 bits + 1) times; otherwise
        /// (control + 1) colours follow. A last zero byte is counted and read but never used.
        /// </summary>
        public static byte[] PackMethodB(int[] pixels)
        {
            var nibbles = new List<int>();
            for (int i = 0; i < pixels.Length;)
            {
                int run = 1;
                while (i + run < pixels.Length && pixels[i + run] == pixels[i] && run < 128) run++;
                if (run >= 2)
                {
                    nibbles.AddRange(new[] { 8 | (run - 1) >> 4, (run - 1) & 15, pixels[i] });
                    i += run;
                    continue;
                }
                int count = 1;
                while (i + count < pixels.Length && count < 128 && (i + count + 1 >= pixels.Length || pixels[i + count] != pixels[i + count + 1])) count++;
                nibbles.AddRange(new[] { (count - 1) >> 4, (count - 1) & 15 });
                for (int k = 0; k < count; k++) nibbles.Add(pixels[i + k]);
                i += count;
            }
            var result = new byte[(nibbles.Count + 1) / 2 + 1];
            for (int k = 0; k < nibbles.Count; k++)
                result[k / 2] |= (byte)(k % 2 == 0 ? nibbles[k] << 4 : nibbles[k]);
            return result;
        }

        /// <summary>
        /// The four bitplanes, 1904 bytes each, of a 120x119 picture in rows of 128 pixels, the
        /// leftmost pixel in the high bit: what the method A data unpacks to.
        /// </summary>
        public static byte[] Planar(int[] pixels)
        {
            var planes = new byte[4 * 1904];
            for (int p = 0; p < pixels.Length; p++)
                for (int plane = 0; plane < 4; plane++)
                    if ((pixels[p] >> plane & 1) != 0)
                        planes[plane * 1904 + p / Width * 16 + p % Width / 8] |= (byte)(0x80 >> p % Width % 8);
            return planes;
        }

        /// <summary>
        /// A picture that differs from one index to the next: bands of colour whose widths and
        /// slant depend on n.
        /// </summary>
        public static int[] Pattern(int n)
        {
            var pixels = new int[Width * Height];
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                    pixels[y * Width + x] = (x / (4 + n % 5) + y / (3 + n % 7) * (1 + n % 3) + n) % 16;
            return pixels;
        }
    }
}
