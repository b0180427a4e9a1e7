/*
 * Shows a list of same-size pictures side by side in one DataGridView cell and outlines in red the
 * picture under the mouse pointer. The constructor joins the pictures into one bitmap that becomes
 * the cell's Value, sizing every slot from the first picture. Mouse enter, leave and move events
 * invalidate the cell, so Paint runs again and works out from the cursor which slot is pointed at.
 * That slot is kept in SelectedImageIndex, and the empty flag keeps it tracked but stops the
 * outline.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Privaro.WinForms
{
    public class DataGridViewMultiImagesCell
        : DataGridViewImageCell
    {
        public Boolean Empty { get => _empty; }
        private int _imgCount;
        private int _imgWidth;
        private int _imgHeight;
        private bool _empty = false;
        private List<Image> _listImage;
        public List<Image> ListImage { get => _listImage; }
        /// <summary>
        /// -1 means no picture is pointed at; Paint and the mouse handlers set it, and callers may
        /// set it too.
        /// </summary>
        private int _selectedImageIndex = -1;
        public int SelectedImageIndex { get => _selectedImageIndex; set => _selectedImageIndex = value; }

        public DataGridViewMultiImagesCell()
            : base()
        {

        }

        public DataGridViewMultiImagesCell(List<Image> listImage)
            : base()
        {
            // With a null list nothing is set, so the count stays 0 and Paint never outlines a
            // picture.
            if (listImage != null)
            {
                _listImage = listImage;
                _imgCount = _listImage.Count;
                _imgWidth = _listImage[0].Width;
                _imgHeight = _listImage[0].Height;
                this.Value = ConcatImage();
            }
        }

        public DataGridViewMultiImagesCell(List<Image> listImage, bool empty)
            : this(listImage)
        {
            // The empty flag is kept only when a list was given; otherwise it stays false.
            if (listImage != null)
            {
                _empty = empty;
            }
        }


        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // C'est tout sauf complètement bourrin, ça va à l'encontre de toute la logique du datagridview


            cellStyle.SelectionBackColor = cellStyle.BackColor;
            // Together with the line above, this makes a selected cell look the same as an
            // unselected one.
            cellStyle.SelectionForeColor = cellStyle.ForeColor;

            // The cursor is turned into grid client coordinates, the same space as cellBounds.
            Point pointClient = DataGridView.PointToClient(Cursor.Position);
            if (cellBounds.Contains(pointClient))
            {
                int slotWidth = _imgWidth + 4;
                // The strip lies where the cell's alignment puts it, centred by default.
                int left = cellBounds.X + GetContentBounds(rowIndex).X;
                // Each picture owns a slot _imgWidth + 4 pixels wide, so with 16-pixel pictures a
                // pointer 45 pixels right of the strip's left edge gives 45 / 20 = 2; left of the
                // strip nothing counts as pointed at.
                int index = pointClient.X < left ? -1 : (pointClient.X - left) / slotWidth;
                // Drawing happens only when the pointed slot changed or the pointer sits on the
                // cell's top or bottom pixel row; otherwise this call draws nothing.
                if (_selectedImageIndex != index
                    || pointClient.Y <= cellBounds.Y + 1
                    || pointClient.Y >= cellBounds.Y + cellBounds.Height - 1)
                {
                    base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

                    // A pointer right of the last slot clears the selection, while -1 (left of the
                    // strip) is stored as is.
                    if (index < _imgCount)
                    {
                        _selectedImageIndex = index;
                        if (!_empty && index >= 0 && index < _imgCount)
                        {
                            // With 16-pixel pictures, slot 2 and a 30-pixel-high cell, this is a
                            // 19 by 19 box at left + 40, cellBounds.Y + 4.
                            Rectangle rect = new Rectangle(_selectedImageIndex * slotWidth + left, cellBounds.Y + (cellBounds.Height - _imgHeight - 5) / 2, _imgWidth + 3, _imgHeight + 3);
                            graphics.DrawRectangle(Pens.Red, rect);
                        }
                    }
                    else
                    {
                        _selectedImageIndex = -1;
                    }
                }
            }
            else
            {
                // Outside the cell the plain image is drawn with no outline.
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            }
        }


        protected override void OnMouseEnter(int rowIndex)
        {
            // Resetting here makes the next Paint see a change for any slot and redraw.
            _selectedImageIndex = -1;
            DataGridView.InvalidateCell(this);
        }
        protected override void OnMouseLeave(int rowIndex)
        {
            _selectedImageIndex = -1;
            DataGridView.InvalidateCell(this);
        }

        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            // Every move asks for a repaint; Paint decides whether anything changed.
            DataGridView.InvalidateCell(this);
        }


        private Image ConcatImage()
        {
            // The strip is _imgCount slots of _imgWidth + 4 wide and as tall as the first picture.
            Bitmap strip = new Bitmap(_imgCount * (_imgWidth + 4), _listImage[0].Height);

            using (Graphics g = Graphics.FromImage(strip))
            {
                for (int i = 0; i < _imgCount; i++)
                {
                    // Each picture starts 2 pixels into its slot, so with 16-pixel pictures the
                    // third one sits at x = 42.
                    g.DrawImage(_listImage[i], (_imgWidth + 4) * i + 2, 0);
                }
            }
            return strip;
        }
    }
}
