/*
 * Draws an image centred on a grid column's header, on top of the normal header painting.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Privaro.WinForms
{
    /// <summary>
    /// A column header that shows an image, centred.
    /// </summary>
    public class DGVColumnHeader : DataGridViewColumnHeaderCell
    {
        private readonly Image image;

        public DGVColumnHeader(Image image)
        {
            this.image = image;
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates dataGridViewElementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The normal header (background, border, text) is painted first, so the image lies
            // over it.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            if (image != null)
            {
                // Drawn at the image's own pixel size, not scaled. Integer halves centre it: a 16
                // by 16 image in a 100 by 24 cell lands at X+42, Y+4, and an image larger than the
                // cell gets negative offsets.
                graphics.DrawImage(image, cellBounds.X + (cellBounds.Width - image.Width) / 2, cellBounds.Y + (cellBounds.Height - image.Height) / 2, image.Width, image.Height);
            }
        }
    }
}
