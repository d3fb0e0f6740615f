/*
 * A label that shows either a permanent message or a queue of timed messages, one at a time. A 500
 * ms timer drives the queue. On each tick it keeps the current message until it expires, then
 * shows the next queued one, or falls back to the permanent text. Every change of text shows or
 * hides the label and fits its width to the text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Evvador.Windows.Controls
{
    public class NotificationArea : Label
    {
        /// <summary>
        /// Holds the text and display duration of one queued message. Expiry is set only when the
        /// message is dequeued for display.
        /// </summary>
        internal class NotificationMessage
        {
            private DateTime m_expiry;
            private TimeSpan m_duration;
            private string m_message = string.Empty;

            public NotificationMessage(string message, TimeSpan duration)
            {
                m_message = message;
                m_duration = duration;
            }

            public string Message
            {
                get { return m_message; }
                set { m_message = value; }
            }

            public DateTime Expiry
            {
                get { return m_expiry; }
                set { m_expiry = value; }
            }

            public TimeSpan Duration
            {
                get { return m_duration; }
                set { m_duration = value; }
            }
        }


        /// <summary>
        /// Never reset to null after it expires. An expired message simply stops blocking the tick.
        /// </summary>
        private NotificationMessage m_currentNotification = null;
        private Queue<NotificationMessage> m_queue = new Queue<NotificationMessage>();

        private string m_permanentMessage = string.Empty;

        private Color m_queuedMessageBackColor = Color.White;
        private Color m_permanentBackColor = Color.Beige;

        public NotificationArea()
        {
            // The timer starts at once and keeps ticking while the control exists. A queued
            // message therefore appears at the next tick, up to 500 ms after it is added.
            Timer timer = new Timer();
            timer.Enabled = true;
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
            // The timer stops with the control, so it never ticks on a disposed one.
            this.Disposed += delegate { timer.Dispose(); };
        }

        public Color QueuedMessageBackColor
        {
            get { return m_queuedMessageBackColor; }
            set { m_queuedMessageBackColor = value; }
        }

        public Color PermanentBackColor
        {
            get { return m_permanentBackColor; }
            set { m_permanentBackColor = value; }
        }



        void timer_Tick(object sender, EventArgs e)
        {
            // if the current message hasn't expired yet then do nothing
            if (m_currentNotification != null && m_currentNotification.Expiry > System.DateTime.Now)
            {
                return;
            }

            if (m_queue.Count > 0)
            {
                m_currentNotification = m_queue.Dequeue();
                // Expiry counts from when the message is shown, not from when it was queued. A
                // negative duration therefore yields an expiry already past, and the message is
                // replaced at the next tick.
                m_currentNotification.Expiry = System.DateTime.Now.Add(m_currentNotification.Duration);
                this.BackColor = QueuedMessageBackColor;
                this.Text = m_currentNotification.Message;
            }
            else
            {
                // Runs on every idle tick and rewrites the permanent text each time, so a queued
                // message never stays after it expires.
                this.BackColor = PermanentBackColor;
                this.Text = m_permanentMessage;
            }
        }

        /// <summary>
        /// Clears only the permanent text. Queued messages still in the queue keep appearing, and
        /// any message on screen is blanked at once.
        /// </summary>
        public void Clear()
        {
            m_permanentMessage = string.Empty;
            this.Text = m_permanentMessage;
        }

        public void AddMessage(string message, TimeSpan duration)
        {
            // A zero duration sets the permanent text and shows it at once, even over a queued
            // message. If that message has not expired, ticks keep returning early, so the
            // permanent text stays until the next tick after expiry.
            if (duration == TimeSpan.Zero)
            {
                m_permanentMessage = message;
                this.Text = message;
            }
            else
            {
                // A timed message that is null or empty is dropped, because showing it would hide
                // the label.
                if (!string.IsNullOrEmpty(message))
                {
                    m_queue.Enqueue(new NotificationMessage(message, duration));
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // An empty text hides the label. This covers Clear and an empty permanent message.
            this.Visible = (this.Text != string.Empty);
            autoResize();
            base.OnTextChanged(e);
        }

        private void autoResize()
        {
            // A 1×1 bitmap gives a Graphics object only for measuring the text. Both are disposed
            // right after the measurement.
            Image fakeImage = new Bitmap(1, 1);
            Graphics graph = Graphics.FromImage(fakeImage);

            SizeF stringSize = graph.MeasureString(base.Text, base.Font);
            graph.Dispose();
            fakeImage.Dispose();

            // Only the width is adjusted; the height stays as it is. The width is the measured
            // text width plus the right padding from AppearanceOptions.
            this.Width = (int)stringSize.Width + AppearanceOptions.Instance.TextPadding.Right;
        }


    }
}
