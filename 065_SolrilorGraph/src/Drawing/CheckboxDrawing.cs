using System;
using Solrilor.Graph.Layout;
using System.Drawing;
using Solrilor.Utils;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Създава чекбоксче, на което може да се клика. Чекбоксчето е квадратно и по подразбиране е 4 на 4.
    /// </summary>
    public class CheckboxDrawing : BorderDrawingElement
    {
        /// <summary>
        /// The constructor sets the base styles, so the background setter fires
        /// OnBackgroundColorChanged, which keeps it at semi-transparent gray.
        /// </summary>
        public CheckboxDrawing()
        {
            // Стилове. Чекбоксчето е 4 на 4, има бяла рамка и сив фон.
            DockStyle = DockStyle.None;
            Width = 4;
            Height = 4;
            EnableSelection = true;
            EnableBorder = true;
            BorderThickness = 0.5f;
            BorderColor = Color.White;
            EnableBackground = true;
            BackgroundColor = Color.FromArgb(250, Color.Gray);
            CheckedState = true; // По подразбиране е маркиран.

            Click += CheckboxDrawing_Click;
        }

        /// <summary>
        /// Any assigned background colour is replaced here, so BackgroundColor cannot really be
        /// changed for a check box.
        /// </summary>
        protected internal override void OnBackgroundColorChanged()
        {
            // Фонът на чекбоксчето винаги остава сив.

            this._backgroundColor = Color.FromArgb(250, Color.Gray);
        }

        void CheckboxDrawing_Click(object sender, EventArgs e)
        {
            // При всеки клик промени състоянието от маркиран на не-маркиран.
            CheckedState = !CheckedState;
        }

        private bool _checkedState;

        /// <summary>
        /// Състояние на маркиране.
        /// </summary>
        public bool CheckedState
        {
            get { return _checkedState; }
            // There is no equality check, so the event fires and a redraw is requested even when
            // the value does not change, including once during construction.
            set {
                _checkedState = value;
                NeedsRedraw();
                RaiseCheckedStateChangedEvent();
            }
        }

        public event EventHandler CheckedStateChanged;

        private void RaiseCheckedStateChangedEvent()
        {
            if (CheckedStateChanged != null)
            {
                CheckedStateChanged(this, EventArgs.Empty);
            }
        }

        #region Updating & Drawing code
        // Зарежда ресурси нужни за рисуване.
        protected override void AllocateDrawingResources()
        {
            WhitePen = new Pen(Brushes.White, 0.5f);
            GreenPen = new Pen(Color.FromArgb(200, Color.Black), 0.6f);
        }

        // Освобождава ресурсите, така че да не заемат памет, когато не трябва.
        protected override void FreeDrawingResources()
        {
            // WhitePen is disposed without a null check, so this relies on
            // AllocateDrawingResources having run first.
            WhitePen.Dispose();
            if (GreenPen != null)
                GreenPen.Dispose();
        }

        // Рисува отметката на маркираното чекбоксче.
        private void DrawCheckedState(DrawingContext c)
        {
            PointF center = DrawingHelper.GetCenterPoint(InnerBounds);
            RectangleF irc = InnerBounds;
            // The mark is drawn inside a rectangle shrunk by 0.6 per side, so a 4 by 4 inner box
            // gives a 2.8 by 2.8 area.
            irc.Inflate(-0.6f, -0.6f);

            // Three points form the tick: the left middle, a lower point a quarter of the width
            // in, and the top right corner of the shrunk area.
            c.graphics.DrawLines(GreenPen, new PointF[] {   new PointF(center.X - irc.Width / 2, center.Y),
                                                            new PointF(center.X - irc.Width / 4, center.Y + irc.Height / 2),
                                                            new PointF(irc.Right, irc.Top)});
        }

        // Бяла писалка.
        Pen WhitePen;

        // Писалка за отметката.
        Pen GreenPen;

        protected override void OnDraw(DrawingContext c)
        {
            // Рисува се рамката.
            base.OnDraw(c);
            
            // Ако е маркирано, рисува се и маркировката.
            if (CheckedState)
            {
                DrawCheckedState(c);
            }
        }

        #endregion
    }
}
