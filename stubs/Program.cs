// The stand-in generator's start: writes the stand-ins for the game's own files (see
// StandInFiles) into src/Resources/ and Amiga/, or into the two folders given.
namespace LegendOfFaerghailViewer.StandIns
{
    static class Program
    {
        static void Main(string[] args)
        {
            StandInFiles.WriteResources(args.Length > 0 ? args[0] : "src/Resources");
            StandInFiles.WriteAmiga(args.Length > 1 ? args[1] : "Amiga");
        }
    }
}
