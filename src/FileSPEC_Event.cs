/*
 * Decodes one packed event record from a SPEC dump into public fields and can print or save it.
 * The constructor unpacks the data at `offset` with `UnpackerST`, then reads a fixed 238-byte
 * layout from the unpacked bytes: text fields of fixed width, items, cells to update, and the type
 * with its arguments. Checks on that layout throw a bare `Exception` on any mismatch. `Dump` uses
 * a `Game` to resolve item names and map texts. `CanBeQuest` and `Dump` both look up `_type` in
 * the two static tables, which run in parallel.
 */
using System;
using System.Text;
using System.IO;

namespace LegendOfFaerghailViewer
{
    public class FileSPEC_Event
    {
        private int      _specIndex, _index;
        public string    _correctAnswerText;
        public string    _replyText;
        public int       _isReplyTextWhenCorrect;
        public string    _inlineText;
        public int       _textIndexInTEXTx;
        public int       _type;
        public int       _arg1_isOneTimeForEvent;
        public int       _arg2_questIndex;
        public int       _arg3;
        public int       _pictureIndex;
        public int       _field_ED;
        public int       _itemToUse;
        public int       _neededMember;
        public int       _SUCCESS_npcIndex;
        /// <summary>
        /// Both fixed-size arrays are filled in full by the constructor loops.
        /// </summary>
        public int[]     _SUCCESS_itemsIndex = new int[3];
        public int       _SUCCESS_itemIndexSpecial;
        public int[]     _SUCCESS_cellsToUpdate = new int[4];
        public int       _SUCCESS_clearCellACellB;

        /// <summary>
        /// The decoded record is kept so that `Save` can write it out unchanged.
        /// </summary>
        byte[]           _unpacked = null;

        public FileSPEC_Event(byte[] dumpFileSPEC, int offset, int specIndex, int index)
        {
            this._specIndex =  specIndex;
            this._index = index;

            UnpackerST unpackerST = new UnpackerST();
            // `offset` advances only this constructor's local copy. It is then reset to 0 because
            // every field below is read from the unpacked bytes.
            _unpacked = unpackerST.ReadPictureMethodA(dumpFileSPEC, ref offset);

            offset = 0;
            // The answer text occupies a 14-byte field. `ReadString` has no length limit here, so
            // the read stops at the first zero byte.
            _correctAnswerText =               _unpacked.ReadString    (offset); offset += 14;
            _replyText =                       _unpacked.ReadString    (offset);
            int lengthReplyText =              _replyText.Length + 1;
            // Every byte after the reply text's terminator, up to the end of its 61-byte field,
            // must be zero. Otherwise the layout is assumed to be misread and the constructor
            // throws.
            for(int i = 0; i < 61 - lengthReplyText; i++) if(_unpacked[offset + lengthReplyText + i] != 0)  throw new Exception();
            offset += 61;
            _isReplyTextWhenCorrect =          _unpacked.ReadByte      (ref offset);
            _itemToUse =                       _unpacked.ReadWord      (ref offset);
            _neededMember =                    _unpacked.ReadWordSigned(ref offset);
            _inlineText =                      _unpacked.ReadString    (offset);
            int lengthInlineText =             _inlineText.Length + 1;
            // The inline text uses the same zero-padding check over a 121-byte field.
            for (int i = 0; i < 121 - lengthInlineText; i++) if (_unpacked[offset + lengthInlineText + i] != 0) throw new Exception();
            offset += 121;
            _textIndexInTEXTx =                _unpacked.ReadByteSigned(ref offset);
            // Four 32-bit cell entries. They are stored as `int`, so a top bit of 1 becomes
            // negative.
            for (int i = 0; i < 4; i++) _SUCCESS_cellsToUpdate[i] = (int)_unpacked.ReadLong(ref offset);
            _SUCCESS_itemIndexSpecial =        _unpacked.ReadWord(ref offset);
            for (int i = 0; i < 3; i++) _SUCCESS_itemsIndex[i] = _unpacked.ReadWord(ref offset);
            _type =                            _unpacked.ReadWord(ref offset);
            _arg1_isOneTimeForEvent =          _unpacked.ReadWord(ref offset);
            _arg2_questIndex =                 _unpacked.ReadWord(ref offset);
            // `CanBeQuest` is evaluated only when arg1 is above 2 (short-circuit), and such a
            // value is rejected for quest-capable types.
            if (_arg1_isOneTimeForEvent > 2 && CanBeQuest) throw new Exception();
            _arg3 =                            _unpacked.ReadWord(ref offset);
            _pictureIndex =                    _unpacked.ReadByteSigned(ref offset);
            _SUCCESS_npcIndex =                _unpacked.ReadByteSigned(ref offset);
            _SUCCESS_clearCellACellB =         _unpacked.ReadByte(ref offset);
            _field_ED =                        _unpacked.ReadByte(ref offset);

            // A record may require either an item or an answer text, but not both.
            if (_itemToUse != 0 && _correctAnswerText != "") throw new Exception();
            if (_type == 1)
            {
                // For type 1, nothing happens when exactly one of item or answer is set. Because
                // both-set already threw, a blank console line marks only the case where both are
                // empty.
                if ((_itemToUse != 0 && _correctAnswerText == "")
                 || (_itemToUse == 0 && _correctAnswerText != "")) {}
                else Console.WriteLine();
            }
            if (_field_ED != 0) throw new Exception();

            // The field sizes add up to 238 bytes (14+61+5+121+1+16+8+6+2+4). Any other total
            // means the reads went wrong.
            if(offset != 238) throw new Exception();
        }

        public string   Dump(Game game, int mapIndex)
        {
            StringBuilder dump = new StringBuilder();

            dump.AppendLineFormat("_correctAnswerText: {0}", _correctAnswerText);
            dump.AppendLineFormat("_replyText: {0}", _replyText);
            dump.AppendLineFormat("_isReplyTextWhenCorrect: {0}", _isReplyTextWhenCorrect);
            // `_itemToUse` indexes `game._items` directly, and so does each `_SUCCESS_itemsIndex`
            // entry below.
            dump.AppendLineFormat("_itemToUse: #{0} {1}", _itemToUse, game._items[_itemToUse]._name);
            dump.AppendLineFormat("_neededMember: {0}", _neededMember);

            dump.AppendLineFormat("_inlineText: {0}", _inlineText);
            dump.AppendLineFormat("_textIndexInTEXTx: {0}", _textIndexInTEXTx);
            // -1 (read as a signed byte) means the event has no text in the map's TEXT file.
            if(_textIndexInTEXTx != -1)
            {
                dump.AppendLine(game._filesTEXT[mapIndex]._texts[_textIndexInTEXTx]);
            }

            for (int i = 0; i < 4; i++)
            {
                // The top 16 bits are a cell index on a 36-wide grid, followed by a middle byte
                // and a low byte. For example, 0x00490203 gives index 73, which is X 1 and Y 2,
                // with Unk 2 and CellA 3.
                int cellIndex = _SUCCESS_cellsToUpdate[i] >> 16;
                int unk = _SUCCESS_cellsToUpdate[i] >> 8 & 0xFF;
                int cellA = _SUCCESS_cellsToUpdate[i] & 0xFF;
                dump.AppendFormat("_cellsToUpdate [{0}]: 0x{1:X}", i, _SUCCESS_cellsToUpdate[i]);
                if(_SUCCESS_cellsToUpdate[i] != 0)
                {
                    dump.AppendLineFormat(" CelXY: {0}/{1} Unk: {2} CellA: {3}", cellIndex % 36, cellIndex / 36, unk, cellA);
                }
                else dump.AppendLine();
            }
            
            dump.AppendFormat("_itemIndexSpecial: #{0}", _SUCCESS_itemIndexSpecial);
            // An index at or past the item count prints ????? instead of a name.
            if (_SUCCESS_itemIndexSpecial >= game._items.Length) dump.AppendLine(" ?????");
            else dump.AppendLineFormat(" {0}", game._items[_SUCCESS_itemIndexSpecial]._name);


            for (int i = 0; i < 3; i++)
            {
                dump.AppendLineFormat("_itemsIndex [{0}]: #{1} {2}", i, _SUCCESS_itemsIndex[i], game._items[_SUCCESS_itemsIndex[i]]._name);
            }
            string[] typeParts = _typesString[_type].Split('|');
            string typeName = typeParts[0];
            // "02|DRINK|HEAL" shows as "DRINK HEAL". An entry without '|', such as "00", shows
            // just its number.
            if (typeParts.Length > 1) typeName = typeParts[1] + " " + typeParts[2];
            dump.AppendLineFormat("_type: 0x{0:X2} {1} CanBeQuest: {2}", _type, typeName, CanBeQuest.ToString());
            dump.AppendLineFormat("_arg1_isOneTimeForSpecialEvent: {0} 0x{0:X}", _arg1_isOneTimeForEvent);
            dump.AppendLineFormat("_arg2_questIndex: {0} 0x{0:X}", _arg2_questIndex);
            dump.AppendLineFormat("_arg3: {0}", _arg3);
            dump.AppendLineFormat("_pictureIndex: {0}", _pictureIndex);
            dump.AppendLineFormat("_npcIndex: {0}", _SUCCESS_npcIndex);
            dump.AppendLineFormat("_clearCellACellB: {0}", _SUCCESS_clearCellACellB);
            dump.AppendLineFormat("_field_ED: {0}", _field_ED);

            return dump.ToString();
        }

        /// <summary>
        /// `_type` must be in 0..0x19, because the table has 26 entries.
        /// </summary>
        public bool     CanBeQuest { get { return _typesCanBeQuest[_type]; } }

        public void     Save(string path, string filename)		
        {
            // The name is the given filename, then the index padded to three digits, then index+11
            // in two hex digits. For example, "SPEC" with index 5 becomes "SPEC_005_10".
            _unpacked.WriteToFile(Path.Combine(path, string.Format("{0}_{2:000}_{3:X2}", filename, _specIndex, _index, _index + 11)));
        }

        /// <summary>
        /// Indexed by `_type`. Each entry is the hex type number, optionally followed by two
        /// '|'-separated words that `Dump` joins into a label.
        /// </summary>
        public static string[] _typesString = new string[]{
            "00",
            "01",
            "02|DRINK|HEAL",
            "03|DRINK|CURE",
            "04|PARTY|TIRED",
            "05",
            "06|PULL|SWORD",
            "07|TP|LEVEL",
            "08|PAY|GOLD",
            "09|BUY|SPADE",
            "0A|WATER|SINK",
            "0B|TP|",
            "0C|CLEAR|CELL",
            "0D|INC.|STAT",
            "0E|CHECK|PROT",
            "0F|ENEMY|",
            "10|SARCO|PHAGUS",
            "11|USE|ITEM",
            "12|TP|DAMAGE",
            "13|SWAP|CW",
            "14|REMOVE|PUSH",
            "15|WALL|INV",
            "16|WALL|SHOW",
            "17|TOUCH|STONE",
            "18|FIT|STAFF",
            "19|ELEM|ENTAL"};

        /// <summary>
        /// Runs in parallel with `_typesString`, one flag per type. It is read by `CanBeQuest`,
        /// which the constructor's arg1 check uses.
        /// </summary>
        public static bool[] _typesCanBeQuest = new bool[] {
            true,  //00
            true,  //01
            true,  //02|DRINK|HEAL
            true,  //03|DRINK|CURE
            true,  //04|PARTY|TIRED
            true,  //05
            true,  //06|PULL|SWORD
            false, //07|TP|LEVEL
            false, //08|PAY|GOLD
            true,  //09|BUY|SPADE
            true,  //0A|WATER|SINK
            false, //0B|TP|
            false, //0C|CLEAR|CELL
            false, //0D|INC.|STAT
            true,  //0E|CHECK|PROT
            false, //0F|ENEMY|
            true,  //10|SARCO|PHAGUS
            true,  //11|USE|ITEM
            false, //12|TP|DAMAGE
            true,  //13|SWAP|CW
            true,  //14|REMOVE|PUSH
            true,  //15|WALL|INV
            true,  //16|WALL|SHOW
            false, //17|TOUCH|STONE
            true,  //18|FIT|STAFF
            true,  //19|ELEM|ENTAL
        };
    }
}
