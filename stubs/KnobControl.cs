// Stand-in for the outside KnobControl library, which no registry serves: a small working knob
// with only the members Form1 uses, written from its callers.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace KnobControl
{
    public delegate void ValueChangedEventHandler(object Sender);

    /// <summary>
    /// A dial turned by dragging, by the mouse wheel and by the arrow and page keys. Angles are in
    /// degrees, clockwise from the right, as Graphics.DrawArc takes them.
    /// </summary>
    public class KnobControl : UserControl
    {
        public enum knobPointerStyle { line }

        private int value;
        private int minimum;
        private int maximum = 100;
        private Color backColor = Color.Gray;
        private bool dragging;

        public event ValueChangedEventHandler ValueChanged;

        public KnobControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            Size = new Size(70, 70);
        }

        /// <summary>
        /// Kept within Minimum..Maximum. Every assignment raises ValueChanged, also one that leaves
        /// the value as it was.
        /// </summary>
        public int Value
        {
            get { return value; }
            set
            {
                this.value = Math.Max(minimum, Math.Min(maximum, value));
                Invalidate();
                if (ValueChanged != null) ValueChanged(this);
            }
        }
        public int Minimum { get { return minimum; } set { minimum = value; Invalidate(); } }
        public int Maximum { get { return maximum; } set { maximum = value; Invalidate(); } }
        public int SmallChange { get; set; }
        public int LargeChange { get; set; }
        public int ScaleDivisions { get; set; }
        public int ScaleSubDivisions { get; set; }
        public float StartAngle { get; set; }
        public float EndAngle { get; set; }
        public knobPointerStyle KnobPointerStyle { get; set; }
        public bool ShowLargeScale { get; set; }
        public bool ShowSmallScale { get; set; }
        public Color knobBackColor { get { return backColor; } set { backColor = value; Invalidate(); } }
        public Color PointerColor { get; set; }
        public Color ScaleColor { get; set; }
        /// <summary>Wheel steps over the whole range.</summary>
        public int MouseWheelBarPartitions { get; set; }
        public bool DisplayValue { get; set; }
        /// <summary>Height of the value's text, in pixels.</summary>
        public float DisplayValueFontSize { get; set; }

        private float AngleOf(float v)
        {
            float range = Math.Max(1, maximum - minimum);
            return StartAngle + (v - minimum) / range * (EndAngle - StartAngle);
        }

        private PointF OnCircle(float angle, float radius)
        {
            double a = angle * Math.PI / 180;
            return new PointF(ClientSize.Width / 2f + radius * (float)Math.Cos(a), ClientSize.Height / 2f + radius * (float)Math.Sin(a));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            float r = (Math.Min(ClientSize.Width, ClientSize.Height) - 2) / 2f;
            float dial = r * 0.72f;
            using (Brush b = new SolidBrush(backColor))
                g.FillEllipse(b, ClientSize.Width / 2f - dial, ClientSize.Height / 2f - dial, 2 * dial, 2 * dial);
            int sub = Math.Max(1, ScaleSubDivisions);
            int marks = Math.Max(1, ScaleDivisions - 1) * sub;
            using (Pen p = new Pen(ScaleColor))
            {
                for (int i = 0; i <= marks; i++)
                {
                    bool large = i % sub == 0;
                    if (large ? !ShowLargeScale : !ShowSmallScale) continue;
                    float a = StartAngle + (EndAngle - StartAngle) * i / marks;
                    g.DrawLine(p, OnCircle(a, large ? r * 0.8f : r * 0.9f), OnCircle(a, r));
                }
            }
            using (Pen p = new Pen(PointerColor, 3))
                g.DrawLine(p, OnCircle(AngleOf(value), dial * 0.45f), OnCircle(AngleOf(value), dial));
            if (DisplayValue)
            {
                using (Font f = new Font(Font.FontFamily, Math.Max(1, DisplayValueFontSize), GraphicsUnit.Pixel))
                using (Brush b = new SolidBrush(ScaleColor))
                using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                    g.DrawString(value.ToString(), f, b, new RectangleF(0, 0, ClientSize.Width, ClientSize.Height), sf);
            }
        }

        /// <summary>
        /// The value under the mouse. In the gap between EndAngle and StartAngle the nearer end
        /// is taken.
        /// </summary>
        private int ValueAt(Point pt)
        {
            double a = Math.Atan2(pt.Y - ClientSize.Height / 2.0, pt.X - ClientSize.Width / 2.0) * 180 / Math.PI;
            while (a < StartAngle) a += 360;
            while (a >= StartAngle + 360) a -= 360;
            if (a > EndAngle) a = (a - EndAngle < StartAngle + 360 - a) ? EndAngle : StartAngle;
            return minimum + (int)Math.Round((a - StartAngle) / (EndAngle - StartAngle) * (maximum - minimum));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            dragging = e.Button == MouseButtons.Left;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging) Value = ValueAt(e.Location);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragging = false;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            int step = Math.Max(1, (maximum - minimum) / Math.Max(1, MouseWheelBarPartitions));
            Value = value + Math.Sign(e.Delta) * step;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Right) Value = value + SmallChange;
            else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Left) Value = value - SmallChange;
            else if (e.KeyCode == Keys.PageUp) Value = value + LargeChange;
            else if (e.KeyCode == Keys.PageDown) Value = value - LargeChange;
        }
    }
}
