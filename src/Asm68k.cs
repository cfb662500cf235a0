namespace LegendOfFaerghailViewer
{
    /// <summary>
    /// Register operations of the 68000 that the game's routines are written with, on values held
    /// in a long so that a 32-bit register never goes negative.
    /// </summary>
    public class Asm68k
    {
        // LSL.L: a logical left shift of a 32-bit register; the bits shifted out are lost.
        public void LSLl(ref long value, int count)
        {
            value = (value << count) & 0xFFFFFFFFL;
        }
    }
}
