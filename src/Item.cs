/*
 * Parses one fixed 32-byte item record from a byte buffer, moves the caller's offset past it, and
 * formats it as a single line of text. The unk fields are named after their byte offset within the
 * record. The constructor throws when the class mask uses more than 12 bits or the type is above
 * 11, which keeps the type a valid index into the 12 names that Dump uses.
 */
using System;
using System.Text;

namespace LegendOfFaerghailViewer
{
    public class Item
    {
        /// <summary>
        /// Indexed by _type, and entry 7 has no label after its number.
        /// </summary>
        static public string[] _typesString = new string[]
        {
            "00_Usable", "01_Weapon", "02_Armour", "03_Shield", "04_Ammos", "05_Staff", "06_Scroll", "07", "08_Ring", "09_Potion", "10_Special", "11_Ranged"
        };

        public int _index;
        public string _name;
        public int _unk10;
        public int _unk11;
        public int _unk12;
        public int _unk13;
        public int _weight;
        public int _armourProtectionPercent;
        public int _unk17;
        public int _unk18;
        public int _unk19;
        public int _unk1A;
        public int _unk1B;
        public int _usableByClasses;
        public int _type;
        public int _unk1F;

        public Item(byte[] dump, ref int offset, int index)
        {
            _index = index;
            // The name always takes 16 bytes whatever the length of its text, and the offset moves
            // on by 0x10 either way.
            _name = dump.ReadString(offset, 0x10);
            offset += 0x10;
            _unk10 = dump.ReadByte(ref offset);
            _unk11 = dump.ReadByte(ref offset);
            _unk12 = dump.ReadByte(ref offset);
            _unk13 = dump.ReadByte(ref offset);
            _weight = dump.ReadWord(ref offset);
            _armourProtectionPercent = dump.ReadByte(ref offset);
            _unk17 = dump.ReadByte(ref offset);
            _unk18 = dump.ReadByte(ref offset);
            _unk19 = dump.ReadByte(ref offset);
            _unk1A = dump.ReadByte(ref offset);
            _unk1B = dump.ReadByte(ref offset);
            _usableByClasses = dump.ReadWord(ref offset);
            if (_usableByClasses > 0xFFF)
                throw new Exception();
            _type = dump.ReadByte(ref offset);
            if (_type > 0xB)
                throw new Exception();
            _unk1F = dump.ReadByte(ref offset);
        }

        public string Dump()
        {
            StringBuilder b = new StringBuilder();
            // Fixed field widths make the lines for different items line up in columns.
            b.AppendFormat("#{0,3}  ", _index);
            b.AppendFormat("Name: {0,-16}  ", _name);
            b.AppendFormat("Unk10: {0,3}  ", _unk10);
            b.AppendFormat("Unk11: {0,3}  ", _unk11);
            b.AppendFormat("Unk12: {0,3}  ", _unk12);
            b.AppendFormat("Unk13: {0,3}  ", _unk13);
            b.AppendFormat("Weight: {0,4}  ", _weight);
            b.AppendFormat("Armour: {0,3}  ", _armourProtectionPercent);
            b.AppendFormat("Unk17: {0,3}  ", _unk17);
            b.AppendFormat("Unk18: {0,3}  ", _unk18);
            b.AppendFormat("Unk19: {0,3}  ", _unk19);
            b.AppendFormat("Unk1A: {0,3}  ", _unk1A);
            b.AppendFormat("Unk1B: {0,3}  ", _unk1B);
            // Shown as 16 binary digits, so a mask of 5 prints as 0000000000000101.
            b.AppendFormat("UsableBy: {0,3}  ", Convert.ToString(_usableByClasses, 2).PadLeft(16, '0'));
            b.AppendFormat("Type: {0,-10}  ", _typesString[_type]);
            b.AppendFormat("Unk1F: {0,3}  ", _unk1F);
            return b.ToString();
        }
    }
}
