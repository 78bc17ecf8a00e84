/*
 * Shows a color as the button's own background and lets the user pick another from a drop-down
 * palette form. Both the main click and the split-arrow click open the same palette, seeded with
 * the current color, and a palette choice is written straight back.
 */
using System;
using System.Drawing;

namespace Solrilor.Controls
{
    /// <summary>
    /// Представляет кнопку с выпадающей панелью палитры цвета
    /// </summary>
    public class SplitColorButton : SplitButton
    {
        /// <summary>
        /// Инициализирует экземпляр SplitColorButton
        /// </summary>
        public SplitColorButton()
        {
            // A single palette form per button, filled once with the Office 2007 colors and reused
            // on every opening.
            _plate = new ColorPlateForm();
            _plate.ColorPlate.FillOffice2007Colors();
            
            Click += new EventHandler(SplitColorButton_Click);
            SplitButtonClicked += new EventHandler(SplitColorButton_SplitButtonClicked);
            // This subscription is the only path by which a palette choice reaches the button.
            _plate.ColorPlate.SelectedColorChanged += new EventHandler(ColorPlate_SelectedColorChanged);
        }

        private ColorPlateForm _plate;

        /// <summary>
        /// Получает или задает цвет
        /// </summary>
        public Color Color
        {
            // The color lives only in BackColor, so assigning BackColor directly changes this
            // value too.
            get { return BackColor; }
            set { BackColor = value; }
        }

        private void SplitColorButton_Click(object sender, EventArgs e)
        {
            ShowColorPlateForm();
        }

        private void SplitColorButton_SplitButtonClicked(object sender, EventArgs e)
        {
            ShowColorPlateForm();
        }

        private void ColorPlate_SelectedColorChanged(object sender, EventArgs e)
        {
            Color = _plate.ColorPlate.SelectedColor;
        }

        /// <summary>
        /// Высвобождает неуправляемые ресурсы и опционально высвобождает управляемые ресурсы.
        /// </summary>
        /// <param name="disposing">true, чтобы также освободить и управляемые ресурсы; false – только неуправляемые</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removes the three handlers added in the constructor, so the palette no longer
                // holds a delegate to this button.
                Click -= new EventHandler(SplitColorButton_Click);
                SplitButtonClicked -= new EventHandler(SplitColorButton_SplitButtonClicked);
                _plate.ColorPlate.SelectedColorChanged -= new EventHandler(ColorPlate_SelectedColorChanged);
            }
            base.Dispose(disposing);
        }

        private void ShowColorPlateForm()
        {
            // Seeding first keeps the palette in step with colors assigned through code.
            _plate.ColorPlate.SelectedColor = Color;
            // Left and Bottom are in the parent's coordinates, so the palette opens at the
            // button's lower-left corner.
            _plate.Show(this.Parent, new Point(this.Left, this.Bottom));
        }

    }
}
