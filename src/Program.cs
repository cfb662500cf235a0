/*
 * Starts the viewer: Main loads the game's SPEC and MAPS data from the Amiga folder, then runs the
 * map window with that data. The remaining static helpers are not called by Main. They compare
 * bitmap lists through IsSame, writing into a destination list or removing from a given list, and
 * print an HTML table of picture file names to the console.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace LegendOfFaerghailViewer
{
    static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Both extractions must finish before Form1 is built, because its constructor calls
            // SetMap, which reads the loaded maps.
            Game game = new Game();
            
            // Amiga
            game.ExtractAllSPEC("Amiga", "SPEC");
            
            // Amiga
            game.ExtractAllMAPS("Amiga", "MAPS");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1(game));
        }
        
        /// <summary>
        /// Removes only the first entry for which IsSame returns true; the list is left unchanged
        /// if no entry matches.
        /// </summary>
        public static void RemoveBitmapInList(Bitmap bitmap, List<Bitmap> bitmaps)
        {
            for(int i = 0; i < bitmaps.Count; i++)
            {
                Bitmap b1 = bitmaps[i];
                if(bitmap.IsSame(b1))
                {
                    bitmaps.Remove(b1);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Each source bitmap is checked against the destination as it grows. Duplicates inside the
        /// source list are therefore also added only once.
        /// </summary>
        public static void AddRangeIfUnique(List<Bitmap> bitmapsSrc, List<Bitmap> bitmapsDst)
        {
            foreach(Bitmap b1 in bitmapsSrc)
            {
                bool found = false;
                
                foreach(Bitmap b2 in bitmapsDst)
                {
                    if(b1.IsSame(b2))
                    {
                        found = true;
                        break;
                    }
                }
                
                if(!found)
                {
                    bitmapsDst.Add(b1);
                }
            }
        }
        
        /// <summary>
        /// Prints one outer table row. Each cell of that row holds a nested table whose rows show
        /// the index, the left picture and the right picture. With mergeDiv 2, maxBy4 is ceil(max /
        /// 2.0), so the entries split into two nested tables. For example, with 5 entries rows 1-3
        /// go in the first table and rows 4-5 in the second.
        /// </summary>
        public static void WriteHtml(string nameLeft, string nameRight, List<string> stringsLeft, List<string> stringsRight)
        {
            int max = Math.Max(stringsLeft.Count, stringsRight.Count);
            
            int mergeDiv = 2;
            int maxBy4 = (int)Math.Ceiling(max / (4.0f / mergeDiv));
            
            Console.WriteLine("<table class=\"NoBorder\" style=\"width: 100%;\">");
            Console.WriteLine("  <tr>");
            
            int cur4 = 0;
            for(int i = 0; i < max; i++)
            {
                if(cur4 == 0)
                {
                    Console.WriteLine("    <th class=\"NoBorder\" style=\"padding: 5px;\">");
                    Console.WriteLine("<table class=\"NoBorder\" style=\"width: 100%;\">");
                    Console.WriteLine("  <tr>");
                    Console.WriteLine("    <th class=\"NoBorder\" style=\"padding: 5px;\">&nbsp;</th>");
                    Console.WriteLine("    <th class=\"NoBorder\" style=\"padding: 5px;\">" + nameLeft + "<br /></th>");
                    Console.WriteLine("    <th class=\"NoBorder\" style=\"padding: 5px;\">" + nameRight + "<br /></th>");
                    Console.WriteLine("  </tr>");
                }
                                
                Console.WriteLine("  <tr>");
                Console.WriteLine("    <th class=\"NoBorder\" style=\"padding: 5px;\">#" + (i + 1) + "</th>");
                // A list shorter than the other just leaves its cell out of the remaining rows.
                if(i < stringsLeft.Count)
                {
                    WriteHtml_Cell(stringsLeft[i]);
                }
                if(i < stringsRight.Count)
                {
                    WriteHtml_Cell(stringsRight[i]);
                }
                Console.WriteLine("  </tr>");
                    
                // Closes the nested table after maxBy4 rows or at the last entry, so a short final
                // group is still closed. With no entries at all, only the empty outer row is
                // printed.
                if(cur4 == maxBy4 - 1 || i == max - 1)
                {
                    cur4 = 0;
                    Console.WriteLine("</table>");
                    Console.WriteLine("    </th>");
                }
                else
                {
                    cur4++;
                }
            }
           
            Console.WriteLine("  </tr>");
            Console.WriteLine("</table>");
        }
        
        /// <summary>
        /// A null name produces the NoPicture placeholder. Otherwise the link and the 120 by 119
        /// thumbnail both point at Images/Pictures/ followed by the name.
        /// </summary>
        public static void WriteHtml_Cell(string filename)
        {
            if(filename != null)
            {
                Console.WriteLine("    <th class=\"NoBorder\" style=\"padding: 5px;\">");
                Console.WriteLine("      <a class=\"Picture\" href=\"Images/Pictures/" + filename + "\"><img width=\"120\" height=\"119\" src=\"Images/Pictures/" + filename + "\" alt=\"" + filename + "\" /></a>");
                Console.WriteLine("    </th>");
            }
            else
            {
                Console.WriteLine("    <th class=\"NoBorder\" style=\"padding: 5px;\"><a class=\"Picture\" href=\"Images/NoPicture.png\"><img width=\"120\" height=\"119\" src=\"Images/NoPicture.png\" alt=\"No Picture\" /></a></th>");
            }
        }
        
        // ST PictureIndex => Amiga PictureIndex
        public static int[] _stToAmigaPicts = new int[]
        {
            22, 82, 23, 55, 94, 24,  1, 25,108,  2,
           109, 52,  6, 58, 96, 59, 76, 26, 12, 97,
            13, 27, 60, 74, 17, 62, 63, 43, 29, 18,
            61, 31, 47, 10, 65,105, 30,  8, 81, 77,
            91, 32, 48, 84, 95,  0, 83, 85, 88, 89,
            15,  7, 98, 87, 21, 49, 54, 66, 11, 67,
           100, 33, 34,  9,101, 90,  5, 53, 80, 19,
            35,102, 68, 69,106, 79,103, 16, 51,  3,
            36, 71, 78, 72, 86, 46, 37, 50,104, 38,
           107, 73, 92,  4, 39, 14, 20, 42, 40, 41
        };
    }
}
