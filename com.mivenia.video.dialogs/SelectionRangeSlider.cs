/*
 * A WinForms slider that shows a range from Minimum to Maximum as a salmon background, the
 * selected sub-range as a lavender band, and the current value as a vertical bar. A mouse press
 * uses MoveMode to pick which of the three to move. Moving the mouse with the left button held
 * maps its X position onto the range and assigns the result through the matching property, which
 * raises SelectionChanged or ValueChanged and repaints. Painting and the mouse handlers use the
 * same linear scale between 0..Width and Minimum..Maximum. Setting Maximum resets the other
 * values, so it must be set first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace com.mivenia.video.dialogs
{
    [Description("Slider control with selection range")]
    public class SelectionRangeSlider : UserControl
    {
        /// <summary>
        /// Codes accepted by MoveMode. The setter ignores anything outside 1..4, so _moveMode
        /// always holds one of these.
        /// </summary>
        public const int MoveModeValue = 1;
        public const int MoveModeMin = 2;
        public const int MoveModeMax = 3;
        public const int MoveModeAutomatic = 4;

        /// <summary>
        /// This is read on each mouse press, so a change takes effect at the next press, not during
        /// a drag already under way.
        /// </summary>
        public int MoveMode
        {
            get { return _moveMode; }
            set
            {
                if (value >= MoveModeValue && value <= MoveModeAutomatic)
                {
                    _moveMode = value;
                }
            }
        }

        private int _minimum;
        int _maximum = 100;
        private int _selectedMinimum;
        int _selectedMaximum = 100;
        private int _value;

        private int _moveMode = MoveModeValue;

        private IContainer components;

        [Description("Minimum value of the slider")]
        public int Minimum
        {
            get { return _minimum; }
            set
            {
                _minimum = value;
                Invalidate();
            }
        }

        [Description("Maximum value of the slider")]
        public int Maximum
        {
            get { return _maximum; }
            set
            {
                // Setting Maximum selects the whole range and zeroes Minimum, SelectedMinimum and
                // Value without raising any event, so a Minimum set earlier is lost.
                _maximum = _selectedMaximum = value;
                _minimum = _selectedMinimum = _value = 0;
                Invalidate();
            }
        }

        [Description("Minimum value of the selection range")]
        public int SelectedMinimum
        {
            get { return _selectedMinimum; }
            set
            {
                // This setter does no clamping; only the mouse path keeps the selection ends
                // ordered and inside the range.
                _selectedMinimum = value;
                if (SelectionChanged != null)
                {
                    // True tells handlers that the minimum end changed; SelectedMaximum passes
                    // false.
                    SelectionChanged(true);
                }
                Invalidate();
            }
        }

        [Description("Maximum value of the selection range")]
        public int SelectedMaximum
        {
            get { return _selectedMaximum; }
            set
            {
                _selectedMaximum = value;
                if (SelectionChanged != null)
                {
                    SelectionChanged(false);
                }
                Invalidate();
            }
        }

        [Description("Current value")]
        public int Value
        {
            get { return _value; }
            set
            {
                _value = value;
                if (ValueChanged != null)
                {
                    ValueChanged(this, null);
                }
                Invalidate();
            }
        }

        [Description("Fired when SelectedMinimum or SelectedMaximum changes")]
        public event SelectionChangedDelegate SelectionChanged;

        [Description("Fired when Value changes")]
        public event EventHandler ValueChanged;

        public SelectionRangeSlider()
        {
            InitializeComponent();
            // Every drag step repaints, so double buffering keeps the control from flickering.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            Paint += SelectionRangeSliderPaint;
            MouseDown += SelectionRangeSliderMouseDown;
            MouseMove += SelectionRangeSliderMouseMove;
            Resize += SelectionRangeSliderResize;
        }

        private void SelectionRangeSliderResize(object sender, EventArgs e)
        {
            // All drawn positions scale with Width, so a resize must redraw.
            Invalidate();
        }

        public void ResetSelection()
        {
            _selectedMinimum = _minimum;
            _selectedMaximum = _maximum;
            if (SelectionChanged != null)
            {
                // Both ends change here, but the event is raised once, flagged as a minimum
                // change.
                SelectionChanged(true);
            }
            Invalidate();
        }

        void SelectionRangeSliderPaint(object sender, PaintEventArgs e)
        {
            // background
            e.Graphics.FillRectangle(Brushes.LightSalmon, ClientRectangle);
            // Returning here avoids dividing by zero in the scale below, leaving only the
            // background.
            if (Maximum == Minimum)
            {
                return;
            }

            // selection range
            var selectionArea = new Rectangle(
                (_selectedMinimum - Minimum) * Width / (Maximum - Minimum), 
                0, 
                (_selectedMaximum - _selectedMinimum) * Width / (Maximum - Minimum), 
                Height);
            // With Minimum 0, Maximum 100 and Width 200, a selection of 20..60 fills x from 40
            // with width 80.
            e.Graphics.FillRectangle(Brushes.Lavender, selectionArea);

            // The same scale as the selection, so Value 25 on a 200-pixel, 0..100 slider draws at
            // x 50.
            var x = (Value - Minimum) * Width / (Maximum - Minimum);
            var minY = 5;
            var maxY = Height - 5;
            var minPoint = new Point(x, minY);
            var maxPoint = new Point(x, maxY);
            // An 8-pixel bar, gray when the control is disabled.
            using (var pen = new Pen(
                Enabled ? Color.Tomato : Color.LightGray, 8))
            {
                e.Graphics.DrawLine(pen, maxPoint, minPoint);
            }
        }

        private enum MovingMode
        {
            MovingValue,
            MovingMin,
            MovingMax,
        }

        public delegate void SelectionChangedDelegate(bool minimumChanged);

        void SelectionRangeSliderMouseDown(object sender, MouseEventArgs e)
        {
            // Integer division truncates: with a range of 0..100 and Width 200, X 51 gives 25.
            var val = Minimum + e.X * (Maximum - Minimum) / Width;
            var dmin = Math.Abs(val - SelectedMinimum);
            var dmax = Math.Abs(val - SelectedMaximum);
            switch (_moveMode)
            {
                case MoveModeValue:
                    _movingMode = MovingMode.MovingValue;
                    break;
                case MoveModeMin:
                    _movingMode = MovingMode.MovingMin;
                    break;
                case MoveModeMax:
                    _movingMode = MovingMode.MovingMax;
                    break;
                case MoveModeAutomatic:
                    // Automatic mode moves only the nearer selection end. The current value is
                    // never chosen, even when it is nearest; a tie goes to the minimum.
                    _movingMode = dmin <= dmax ? MovingMode.MovingMin : MovingMode.MovingMax;
                    break;
            }
            // A press alone moves the chosen item, because e.Button is already Left. Other buttons
            // only pick the mode.
            SelectionRangeSliderMouseMove(sender, e);
        }

        /// <summary>
        /// Set on mouse press and kept through the following moves of the drag.
        /// </summary>
        private MovingMode _movingMode;

        void SelectionRangeSliderMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            var val = Minimum + e.X * (Maximum - Minimum) / Width;
            // Positions past either edge are dropped rather than clamped, so a fast drag out of
            // the control leaves the last in-range value.
            if (val < Minimum || val > Maximum)
            {
                return;
            }
            // A drag stops each end of the selection at the other.
            switch (_movingMode)
            {
                case MovingMode.MovingValue:
                    Value = val;
                    break;
                case MovingMode.MovingMin:
                    SelectedMinimum = Math.Min(val, SelectedMaximum);
                    break;
                case MovingMode.MovingMax:
                    SelectedMaximum = Math.Max(val, SelectedMinimum);
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "SelectionRangeSlider";
            Size = new Size(200, 10);
            ResumeLayout(false);
        }
    }
}
