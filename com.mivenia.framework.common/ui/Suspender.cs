using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace com.mivenia.framework.common
{
    /// <summary>
    /// Disables a window's controls while it works in the background, until EndSuspension or
    /// Dispose enables them again. One suspension is in force at a time.
    /// </summary>
    public class Suspender : IDisposable
    {
        private static Suspender s_current;
        private readonly Control _control;
        private readonly Cursor _cursor;
        private readonly List<Control> _disabled = new List<Control>();

        private Suspender(Control control)
        {
            _control = control;
            _cursor = control.Cursor;
            foreach (Control child in control.Controls)
            {
                if (!child.Enabled) continue;
                child.Enabled = false;
                _disabled.Add(child);
            }
        }

        public static Suspender Suspend(Control control)
        {
            EndSuspension();
            s_current = new Suspender(control);
            return s_current;
        }

        /// <summary>
        /// Suspends the control and shows the wait cursor over it until disposed.
        /// </summary>
        public static IDisposable ShowSandTimerAndSuspend(Control control)
        {
            var suspender = Suspend(control);
            control.Cursor = Cursors.WaitCursor;
            return suspender;
        }

        public static void EndSuspension()
        {
            if (s_current != null) s_current.Dispose();
        }

        /// <summary>
        /// Lets this control work on during the suspension.
        /// </summary>
        public void RemoveControl(Control control)
        {
            if (_disabled.Remove(control)) control.Enabled = true;
        }

        public void Dispose()
        {
            foreach (var control in _disabled)
            {
                control.Enabled = true;
            }
            _disabled.Clear();
            _control.Cursor = _cursor;
            if (s_current == this) s_current = null;
        }
    }
}
