/*
 * Shows one level of a game map as a bitmap of 36 by 36 cells, next to a read-only text panel that
 * decodes the cell under the mouse pointer. SetMap clamps and stores the map and level indices,
 * updates the two spinners and the name label while _internal is set, rebuilds the level bitmap
 * and calls SetText. Moving the mouse over the map turns the pointer position into cell
 * coordinates and calls SetText again. SetText builds the description, may load an event picture
 * through SetPicture, and repaints both panels. The Maps, Level and SPEC properties read the
 * stored indices, so they only work once SetMap has set them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace LegendOfFaerghailViewer
{
    public class Form1 : Form
    {
        [DllImport("user32.dll")]
        static extern bool HideCaret(IntPtr hWnd);

        private DoubleBufferedPanel _mapUI;
        private TextBox _infoUI;
        private MenuStrip menuStrip1;
        private NumericUpDown _mapIndexUI;
        private Label label1;
        private Label label2;
        private NumericUpDown _levelIndexUI;
        private Label _mapNameUI;
        private DoubleBufferedPanel _pictureUI;

        private IContainer components = null;

        /// <summary>
        /// Both indices start at -1, so the first SetMap call can never match them and return
        /// early; the map panel also paints red while the level is still -1.
        /// </summary>
        int _mapIndex = -1;
        int _levelIndex = -1;
        /// <summary>
        /// Cell under the pointer, or -1/-1 when the pointer is outside the 36 by 36 grid; SetText
        /// only prints cell details when _cellX is not -1.
        /// </summary>
        int _cellX = -1;
        int _cellY = -1;
        
        /// <summary>
        /// Set while SetMap writes the spinner values, so their ValueChanged handlers ignore those
        /// changes and do not call SetMap again.
        /// </summary>
        bool _internal = false;
        
        Game _game;
        
        /// <summary>
        /// Rendered image of the current level, rebuilt on every effective SetMap call and drawn by
        /// _mapUI_Paint.
        /// </summary>
        Bitmap _bitmap;
        
        /// <summary>
        /// Event picture shown in the lower-right panel; SetPicture disposes the old one before
        /// replacing it, and null means none.
        /// </summary>
        Bitmap _bitmapPicture;
        
        UnpackerAmiga unpackerAmiga = new UnpackerAmiga();

        public Form1(Game game)
        {
            // Must run before SetMap, because SetMap writes to the spinners and the label that it
            // creates.
            InitializeComponent();
            
            _game = game;
            
            SetMap(0, 1);
        }

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            _infoUI = new TextBox();
            menuStrip1 = new MenuStrip();
            _mapIndexUI = new NumericUpDown();
            label1 = new Label();
            label2 = new Label();
            _levelIndexUI = new NumericUpDown();
            _mapNameUI = new Label();
            _pictureUI = new DoubleBufferedPanel();
            _mapUI = new DoubleBufferedPanel();
            ((ISupportInitialize)_mapIndexUI).BeginInit();
            ((ISupportInitialize)_levelIndexUI).BeginInit();
            SuspendLayout();
            //
            // _infoUI
            //
            _infoUI.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _infoUI.BackColor = SystemColors.Window;
            _infoUI.Location = new Point(36 * 24, 0 * 24 + 24);
            _infoUI.Margin = new Padding(0, 0, 0, 0);
            _infoUI.Multiline = true;
            _infoUI.Name = "_infoUI";
            _infoUI.ReadOnly = true;
            _infoUI.Size = new Size((1164 - 36 * 24), 602);
            _infoUI.TabIndex = 1;
            _infoUI.TextChanged += _infoUI_TextChanged;
            _infoUI.Click += _infoUI_Click;
            _infoUI.Enter += _infoUI_Enter;
            //
            // menuStrip1
            //
            menuStrip1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            menuStrip1.AutoSize = false;
            menuStrip1.BackColor = SystemColors.Control;
            menuStrip1.Dock = DockStyle.None;
            menuStrip1.Location = new Point(36 * 24, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new Size((1164 - 36 * 24), 24);
            menuStrip1.TabIndex = 2;
            menuStrip1.Text = "menuStrip1";
            //
            // _mapIndexUI
            //
            _mapIndexUI.Location = new Point(36 * 24 + 44, 0 * 24 + 1);
            _mapIndexUI.Maximum = new decimal(new int[] { 7, 0, 0, 0 });
            _mapIndexUI.Name = "_mapIndexUI";
            _mapIndexUI.ReadOnly = true;
            _mapIndexUI.Size = new Size(30, 20);
            _mapIndexUI.TabIndex = 3;
            _mapIndexUI.TextAlign = HorizontalAlignment.Right;
            _mapIndexUI.ValueChanged += _mapIndexUI_ValueChanged;
            //
            // label1
            //
            label1.AutoSize = true;
            label1.BackColor = SystemColors.Control;
            label1.Location = new Point(36 * 24 + 3, 0 * 24 + 3);
            label1.Name = "label1";
            label1.Size = new Size(35, 15);
            label1.TabIndex = 4;
            label1.Text = "Map:";
            //
            // label2
            //
            label2.AutoSize = true;
            label2.BackColor = SystemColors.Control;
            label2.Location = new Point(36 * 24 + 80, 0 * 24 + 3);
            label2.Name = "label2";
            label2.Size = new Size(39, 15);
            label2.TabIndex = 5;
            label2.Text = "Level:";
            //
            // _levelIndexUI
            //
            _levelIndexUI.Location = new Point(36 * 24 + 125, 0 * 24 + 1);
            _levelIndexUI.Maximum = new decimal(new int[] { 0, 0, 0, 0 });
            _levelIndexUI.Name = "_levelIndexUI";
            _levelIndexUI.ReadOnly = true;
            _levelIndexUI.Size = new Size(30, 20);
            _levelIndexUI.TabIndex = 6;
            _levelIndexUI.TextAlign = HorizontalAlignment.Right;
            _levelIndexUI.ValueChanged += _levelIndexUI_ValueChanged;
            //
            // _mapNameUI
            //
            _mapNameUI.AutoSize = true;
            _mapNameUI.BackColor = SystemColors.Control;
            _mapNameUI.Location = new Point(36 * 24 + 161, 0 * 24 + 3);
            _mapNameUI.Name = "_mapNameUI";
            _mapNameUI.Size = new Size(80, 15);
            _mapNameUI.TabIndex = 7;
            _mapNameUI.Text = "$MapName$";
            //
            // _pictureUI
            //
            _pictureUI.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            _pictureUI.BackColor = Color.Black;
            _pictureUI.Location = new Point(36 * 24 + 60, 26 * 24 + 2);
            _pictureUI.Margin = new Padding(0, 0, 0, 0);
            _pictureUI.Name = "_pictureUI";
            _pictureUI.Size = new Size(240, 238);
            _pictureUI.TabIndex = 1;
            _pictureUI.Paint += _pictureUI_Paint;
            //
            // _mapUI
            //
            _mapUI.Location = new Point(0, 0);
            _mapUI.Margin = new Padding(0, 0, 0, 0);
            _mapUI.Name = "_mapUI";
            _mapUI.Size = new Size(36 * 24, 36 * 24);
            _mapUI.TabIndex = 0;
            _mapUI.Paint += _mapUI_Paint;
            _mapUI.MouseMove += _mapUI_MouseMove;
            //
            // Form1
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.ControlDarkDark;
            ClientSize = new Size(36 * 24 + (1164 - 36 * 24), 36 * 24);
            Controls.Add(_pictureUI);
            Controls.Add(_mapNameUI);
            Controls.Add(_levelIndexUI);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(_mapIndexUI);
            Controls.Add(_infoUI);
            Controls.Add(_mapUI);
            Controls.Add(menuStrip1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MainMenuStrip = menuStrip1;
            Name = "Form1";
            Text = "Legend of Faerghail Map Viewer";
            Shown += Form1_Shown;
            ((ISupportInitialize)_mapIndexUI).EndInit();
            ((ISupportInitialize)_levelIndexUI).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// Clamps the map index to 7 and the level index to the map's last level. For example,
        /// SetMap(0, 1) on a map with a single level becomes level 0. Returns early when the
        /// clamped pair is already shown.
        /// </summary>
        private void SetMap(int mapIndex, int levelIndex)
        {
            if(mapIndex >= 8)
                mapIndex = 7;
            int max = _game._maps[mapIndex]._levels.Length - 1;
            if(levelIndex > max)
                levelIndex = max;
            
            if(mapIndex == _mapIndex && levelIndex == _levelIndex)
                return;
            
            // Stored before the spinners and the bitmap are touched, because the Level property
            // used below reads these fields.
            _mapIndex = mapIndex;
            _levelIndex = levelIndex;
            
            _internal = true;
            _mapIndexUI.Value = _mapIndex;
            // The maximum is set before the value so that the new level index is within the
            // spinner's range.
            _levelIndexUI.Maximum = max;
            _levelIndexUI.Value = _levelIndex;
            _mapNameUI.Text = _game._locationsName[_mapIndex];
            _internal = false;
            // Rebuilt after the indices change, since Level now returns the newly selected level.
            _bitmap = Level.CreateBitmap(_game);
            SetText();
        }

        private void _mapUI_Paint(object sender, PaintEventArgs e)
        {
            // Only true before the first SetMap has stored a level, when there is no bitmap yet.
            if(_levelIndex == -1)
            {
                e.Graphics.Clear(Color.Red);
                return;
            }
            
            e.Graphics.DrawImage(_bitmap, 0, 0);
            
            // Three nested frames (black, red, black) shrink by one pixel on each side to outline
            // the hovered cell. With a cell of -1 the frames lie wholly left of and above the
            // panel, so nothing is drawn.
            e.Graphics.DrawRectangle(Pens.Black, _cellX * FileMAP_Level._cellWidth, _cellY * FileMAP_Level._cellHeight, FileMAP_Level._cellWidth - 1, FileMAP_Level._cellHeight - 1);
            e.Graphics.DrawRectangle(Pens.Red, _cellX * FileMAP_Level._cellWidth + 1, _cellY * FileMAP_Level._cellHeight + 1, FileMAP_Level._cellWidth - 3, FileMAP_Level._cellHeight - 3);
            e.Graphics.DrawRectangle(Pens.Black, _cellX * FileMAP_Level._cellWidth + 2, _cellY * FileMAP_Level._cellHeight + 2, FileMAP_Level._cellWidth - 5, FileMAP_Level._cellHeight - 5);
        }
        
        private void _pictureUI_Paint(object sender, PaintEventArgs e)
        {
            // Draws the current event picture at the top-left; otherwise the panel is cleared to
            // black.
            if(_bitmapPicture != null)
            {
                e.Graphics.DrawImage(_bitmapPicture, 0, 0, 2);
            }
            else
            {
                e.Graphics.Clear(Color.Black);
            }
        }
        
        private FileMAP Maps
        {
            get { return _game._maps[_mapIndex]; }
        }
        
        private FileMAP_Level Level
        {
            get { return Maps._levels[_levelIndex]; }
        }
        
        /// <summary>
        /// SPEC data is chosen by map index only, so every level of a map shares the same special
        /// events.
        /// </summary>
        private FileSPEC SPEC
        {
            get { return _game._filesSPEC[_mapIndex]; }
        }
        
        private FileSPEC_Event SPEC_Event(int eventIndex)
        {
            return SPEC._filesSPEC_Event[eventIndex];
        }

        private void _mapUI_MouseMove(object sender, MouseEventArgs e)
        {
            // Integer division maps pixels to cells. Anything beyond the 36-cell grid is collapsed
            // to -1/-1 so it counts as one "outside" state.
            int x = e.X / FileMAP_Level._cellWidth;
            int y = e.Y / FileMAP_Level._cellHeight;
            
            if(x < 0 || x >= 36 || y < 0 || y >= 36)
            {
                x = -1;
                y = -1;
            }
            
            // The text is rebuilt only when the pointer enters a different cell, not on every
            // pixel of movement.
            if(x == _cellX && y == _cellY)
                return;
                                    
            _cellX = x;
            _cellY = y;
            
            SetText();
        }
        
        /// <summary>
        /// Rebuilds the whole info text for the current level and hovered cell, then refreshes both
        /// panels. It is called from SetMap and from mouse moves.
        /// </summary>
        public void SetText()
        {
            // Clears any previous picture first; only the special-event branch below sets a new
            // one.
            SetPicture(-1);
            
            StringBuilder sb = new StringBuilder();

            sb.AppendLineFormat("[Level] unk00: {0:X2}	StartingDir: {1}	StartingXY: {2}/{3}	", Level._unk00, Level._startingDirection, Level._startingCellX, Level._startingCellY);
            
            if(_cellX != -1)
            {
                // Row-major index into the 36-wide grid. For example, cell 3/2 gives 2*36+3 = 75
                // (0x4B).
                int offset = _cellY * 36 + _cellX;
                
                sb.AppendLineFormat("CurrentCellXY: {0}/{1} (offset: {2:X})", _cellX, _cellY, offset);
                // Cell 3/2 (offset 0x4B) prints 0x4FE57 and 0x503B2. The B address steps by 2 per
                // cell, which matches the four hex digits used for CellB.
                sb.AppendLineFormat("OffsetCellA: 0x{0:X} OffsetCellB: 0x{1:X})", (0x4fe0c + offset), (0x5031c + offset * 2));
                
                int cellA = Level._cellsA[_cellX, _cellY];
                int cellB = Level._cellsB[_cellX, _cellY];
                
                sb.AppendLineFormat("CellA: {0:X2} CellB: {1:X4}", cellA, cellB);
                sb.AppendLine();
                
                // Most cell types are matched on the exact CellA value. Any value not handled
                // below, such as 0x16, reaches the final throw.
                if(cellA == 0)
                {
					sb.AppendLine("[CellA: 00] Empty");
                    sb.AppendLine();
                    
					sb.AppendLineFormat("[CellB: {0:X4}] {1}", cellB, cellB == 0 ? "0: OK" : "?????");
                }
                else if(cellA == 1)
                {
                    sb.AppendLine("[CellA: 01] Trap");
                    
                    // Names and triggered texts past the end of their tables show as "-".
                    sb.AppendLineFormat("Name: {0}", cellB >= _game._trapsName.Length ? "-" : _game._trapsName[cellB]);
                    sb.AppendLineFormat("Triggered text: {0}", cellB >= _game._trapsTriggeredText.Length ? "-" : _game._trapsTriggeredText[cellB]);
                    sb.AppendLine();
                    
                    sb.AppendLineFormat("[CellB: {0:X4}] TODO", cellB);
                }
                else if(cellA == 2)
                {
                    sb.AppendLine("[CellA: 02] Chest");
                    sb.AppendLine();
                    
                    sb.AppendLineFormat("[CellB: {0:X4}] TODO", cellB);
                }
                else if(cellA == 3)
                {
                    sb.AppendLine("[CellA: 03] Event");
                    sb.AppendLine();
                    
                    // CellB values 0 to 10 are fixed simple events. Larger values index the map's
                    // special events.
                    if(cellB <= 10)
                    {
                        if(cellB == 0) sb.AppendLine("[CellB: 0000] Event (Simple): Empty");
                        else if(cellB == 1) sb.AppendLine("[CellB: 0001] Event (Simple): Secret Door");
                        else if(cellB == 2)
                        {
                            sb.AppendLine("[CellB: 0002] Event (Simple): Door To Wall");
                            sb.AppendLine("You feel a whisp of air from behind.");
                        }
                        else if(cellB == 3)
                        {
                            sb.AppendLine("[CellB: 0003] Event (Simple): Turn CW + Darkness");
                            sb.AppendLine("You feel rather light-headed.");
                        }
                        else if(cellB == 4)
                        {
                            sb.AppendLine("[CellB: 0004] Event (Simple): Door To Locked Door");
                            sb.AppendLine("You hear a door falling into the lock.");
                        }
                        else if(cellB == 5) sb.AppendLine("[CellB: 0005] Event (Simple): Push Back");
                        else if(cellB == 6) sb.AppendLine("[CellB: 0006] Event (Simple): Invisible Wall");
                        else if(cellB == 7) sb.AppendLine("[CellB: 0007] Event (Simple): Darkness");
                        else if(cellB == 8)
                        {
                            sb.AppendLine("[CellB: 0008] Event (Simple): Turn Back");
                            sb.AppendLine("You feel rather light-headed.");
                        }
                        else if(cellB == 9)
                        {
                            sb.AppendLine("[CellB: 0009] Event (Simple): Turn CCW");
                            sb.AppendLine("You feel rather light-headed.");
                        }
                        else if(cellB == 10)
                        {
                            // The meaning of this event depends on the map. Only maps 0, 6 and 7
                            // have a description here.
                            sb.AppendLine("[CellB: 000A] Event (Simple): Map Specific");
                            
                            sb.AppendFormat("{0}: ", _game._locationsName[_mapIndex]);
                            if(_mapIndex == 0)
                            {
                                sb.AppendLine("Obsolete: dream triggered with Event4, steps then rest");
                                sb.AppendLine(_game._filesTEXT[0]._texts[15]);
                            }
                            else if(_mapIndex == 6)
                            {
                                sb.AppendLine("Sun: When windows open, each party member +1 HP");
                                sb.AppendLine("The daylight does you good.");
                            }
                            else if(_mapIndex == 7)
                            {
                                sb.AppendLine("Lava: Each party member -1 HP");
                            }
                            else
                            {
                                sb.AppendLine("TODO");
                            }
                        }
                        else throw new Exception();
                    }
                    else
                    {
                        // Special event
                        int specialEventIndex = cellB - 0x0b;
                        // 0x0B maps to special event 0, so CellB 0x0E selects SPEC event 3 of the
                        // current map.
                        FileSPEC_Event fileSpecEvent = SPEC_Event(specialEventIndex);
                        
                        sb.AppendLine("[CellB >= 0x000B] Event (Special): TODO");
                        sb.Append(fileSpecEvent.Dump(_game, _mapIndex));
                        
                        // Loads the event's picture, replacing the blank that SetPicture(-1) set
                        // at the top of SetText.
                        SetPicture(fileSpecEvent._pictureIndex);
                    }
                }
                else if((cellA & 15) == 4 || (cellA & 15) == 5)
                {
                    // Stairs put the type in the low nibble and the target level in the high
                    // nibble. For example, 0x24 is stairs up to level 2, and a high nibble of 15
                    // is shown as Exit.
                    if((cellA & 15) == 4)
                        sb.AppendLine("[CellA: x4] Stairs Up");
                    else
                        sb.AppendLine("[CellA: x5] Stairs Down");
                    int upDownLevel = cellA >> 4;
                    // CellB packs the destination cell in the same row-major way as the offset.
                    // For example, 75 becomes cell 3/2.
                    int cellXto = cellB % 36;
                    int cellYto = cellB / 36;
                    
                    sb.AppendLineFormat("To level: {0}", upDownLevel == 15 ? "Exit" : upDownLevel.ToString());
                    sb.AppendLine();
                    
                    sb.AppendLineFormat("[CellB: {0:X4}] To cell XY: {1}/{2}", cellB, cellXto, cellYto);
                }
                else if(cellA == 6)
                {
					sb.AppendLine("[CellA: 06] Wall");
                    sb.AppendLine();
                    
					sb.AppendLineFormat("[CellB: {0:X4}] {1}", cellB, cellB == 0 ? "0: OK" : "?????");
                }
                else if(cellA == 7)
                {
					sb.AppendLine("[CellA: 07] Door (horizontal)");
                    sb.AppendLine();
                    
                    sb.AppendLineFormat("[CellB: {0:X4}] {1}", cellB, cellB == 0 ? "0: Unlocked" : "1: Locked");
                }
                else if(cellA == 8)
                {
					sb.AppendLine("[CellA: 08] Door (vertical)");
                    sb.AppendLine();
                    
                    sb.AppendLineFormat("[CellB: {0:X4}] {1}", cellB, cellB == 0 ? "0: Unlocked" : "1: Locked");
                }
                else if(cellA == 9)
                {
					sb.AppendLine("[CellA: 09] Dungeon");
                    sb.AppendLine();
                    
                    // Here CellB is used as an index into the location-name table.
                    sb.AppendLineFormat("[CellB: {0:X4}] {1}", cellB, _game._locationsName[cellB]);
                }
                else if(cellA == 10)
                {
					sb.AppendLine("[CellA: 0A] INN");
                    sb.AppendLine();
                    
                    sb.AppendLineFormat("[CellB: {0:X4}] INN n°{0}", cellB);
                }
                else if(cellA == 11)
                {
					sb.AppendLine("[CellA: 0B] Town");
                    sb.AppendLine();
                    
                    sb.AppendLineFormat("[CellB: {0:X4}] ?", cellB);
                }
                else if(cellA == 12)
                {
					sb.AppendLine("[CellA: 0C] Tree");
                    sb.AppendLine();
                    
					sb.AppendLineFormat("[CellB: {0:X4}] {1}", cellB, cellB == 0 ? "0: OK" : "?????");
                }
                else if(cellA == 13)
                {
					sb.AppendLine("[CellA: 0D] Wall 2 (pile of rubble, painting)");
                    sb.AppendLine();
                    
					sb.AppendLineFormat("[CellB: {0:X4}] {1}", cellB, cellB == 0 ? "0: OK" : "?????");
                }
                else throw new Exception();
            }
            
            _infoUI.Text = sb.ToString();
            _mapUI.Refresh();
            _pictureUI.Refresh();
        }
        /// <summary>
        /// Releases the previous picture and then either clears it (-1) or unpacks the given
        /// picture. The disk number depends on the map: 0 for map 0, 1 for maps 1 to 3, and 2 for
        /// maps 4 to 7.
        /// </summary>
        private void SetPicture(int pictureIndex)
        {
            if(_bitmapPicture != null)
                _bitmapPicture.Dispose();
            if(pictureIndex == -1)
            {
                _bitmapPicture = null;
            }
            else
            {
                int disk = -1;
                if(_mapIndex == 0)
                    disk = 0;
                else if(_mapIndex >= 1 && _mapIndex <= 3)
                {
                    disk = 1;
                }
                else if(_mapIndex >= 4 && _mapIndex <= 7)
                {
                    disk = 2;
                }
                _bitmapPicture = unpackerAmiga.UnpackPicts(disk, pictureIndex);
            }
        }

        /// <summary>
        /// Disabling the read-only text box makes it lose focus, and re-enabling it right away
        /// keeps it usable. This runs when the box is entered and when the form is first shown.
        /// </summary>
        private void Caret()
        {
            _infoUI.Enabled = false;
            _infoUI.Enabled = true;
        }

        /// <summary>
        /// Switching maps always starts at level 0. SetMap then sets the level spinner's maximum
        /// for the new map.
        /// </summary>
        private void _mapIndexUI_ValueChanged(object sender, EventArgs e)
        {
            if(_internal)
                return;
            
            SetMap((int)_mapIndexUI.Value, 0);
        }

        private void _levelIndexUI_ValueChanged(object sender, EventArgs e)
        {
            if(_internal)
                return;
            
            // Reads the map from its spinner as well, so the pair passed to SetMap is always
            // consistent.
            SetMap((int)_mapIndexUI.Value, (int)_levelIndexUI.Value);
        }

        private void _infoUI_Enter(object sender, EventArgs e)
        {
            Caret();
        }

        private void _infoUI_TextChanged(object sender, EventArgs e)
        {
        }

        private void Form1_Shown(object sender, EventArgs e)
        {
            Caret();
        }

        private void _infoUI_Click(object sender, EventArgs e)
        {
        }
    }
}
