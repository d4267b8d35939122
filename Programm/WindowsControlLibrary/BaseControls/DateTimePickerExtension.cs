/*
 * Adds segment-aware keyboard and mouse handling to a WinForms DateTimePicker once Init has hooked
 * its events. To learn which date part has the caret, DetectLength saves the current value and
 * sends an Up keystroke. The ValueChanged handler then compares the old and new values to set the
 * current component, and restores the saved value. KeyDown gathers typed digits in a shared
 * counter and sends Right to move to the next part once the component's digit count is reached.
 * Clicks, Left/Right/Space key releases and focus entry all restart detection, and a CustomFormat
 * equal to NullFormat turns detection and auto-advance off.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WindowsControlLibrary.Misc;

namespace WindowsControlLibrary.BaseControls
{
    public class DateTimePickerExtension
    {
        /// <summary>
        /// When the picker's CustomFormat equals this single space, DetectLength sends no probe
        /// keystroke and KeyDown does not auto-advance.
        /// </summary>
        public const string NullFormat = " ";

        DateTimePicker dateTimePicker;

        public DateTimePickerExtension(DateTimePicker dateTimePicker)
        {
            this.dateTimePicker = dateTimePicker;
        }

        /// <summary>
        /// True from sending the probe Up key until ResetDetecting runs; while set, the key
        /// handlers ignore input, so the probe keystroke is not treated as typing.
        /// </summary>
        public bool IsDetecting { get; private set; }

        /// <summary>
        /// Digits typed into the current component so far; cleared when the component's length is
        /// reached or a probe is classified.
        /// </summary>
        List<byte> counter = new List<byte>();
        private Component currentComponent = Component.None;

        /// <summary>
        /// Value before the probe Up key; non-null marks a probe whose ValueChanged has not yet
        /// been handled.
        /// </summary>
        DateTime? detectPrevValue = null;
        Form parentForm;

        /// <summary>
        /// Holds value of this.ParentForm
        /// </summary>
        public Form ParentForm
        {
            // Looks up the form once and caches it; a null result is not cached, so the lookup
            // repeats on later reads.
            get
            {
                if (parentForm == null)
                {
                    parentForm = this.dateTimePicker.FindForm();
                }
                return parentForm;
            }
        }
        /// <summary>
        /// Number of digits that completes the current component: 4 for year, 0 when none was
        /// detected, 2 for day and every other part.
        /// </summary>
        public int length
        {

            get
            {
                switch (currentComponent)
                {
                    case Component.None:

                        return 0;
                    case Component.Year:

                        return 4;
                    default:
                        return 2;
                }
            }
        }

        /// <summary>
        /// Must be called before the extension has any effect; calling it again would attach every
        /// handler a second time.
        /// </summary>
        public void Init()
        {
            this.dateTimePicker.ValueChanged += new EventHandler(this.dateTimePicker_ValueChanged);
            dateTimePicker.KeyDown += new KeyEventHandler(dateTimePicker_KeyDown);
            dateTimePicker.KeyUp += new KeyEventHandler(dateTimePicker_KeyUp);
            dateTimePicker.KeyPress += new KeyPressEventHandler(dateTimePicker_KeyPress);

            dateTimePicker.MouseUp += new MouseEventHandler(dateTimePicker_MouseUp);
            dateTimePicker.MouseDown += new MouseEventHandler(dateTimePicker_MouseDown);
            dateTimePicker.MouseWheel += new MouseEventHandler(dateTimePicker_MouseWheel);

            dateTimePicker.Enter += new EventHandler(dateTimePicker_Enter);

        }
        void DetectLength()
        {
            WriteTrace("DetectLength");
            // Restores any unfinished probe first, so a new probe starts from the real value.
            ResetDetecting();

            if (dateTimePicker.CustomFormat != NullFormat)
            {
                IsDetecting = true;

                detectPrevValue = dateTimePicker.Value;
                counter.Clear();
 WriteTrace("SendUP");
                // SendKeys queues the keystroke, so the resulting ValueChanged arrives later and
                // does the classification.
                SendKeys.Send("{UP}");
               
            }
        }
        /// <summary>
        /// Replacement value chosen in KeyDown for an out-of-range day; ValueChanged applies and
        /// clears it.
        /// </summary>
        DateTime? newValue = null;
        void ResetDetecting()
        {
            while (detectPrevValue != null)
            {
                 WriteTrace("ResetDetecting");
                var val = detectPrevValue.Value;
                // Cleared before assigning, so the ValueChanged raised by the assignment skips the
                // classification branch.
                detectPrevValue = null;
                

                WriteTrace("ResetValue");
                dateTimePicker.Value = val;
               
            }

            IsDetecting = false;
        }
        void WriteTrace(string Key)
        {
        }
        private void dateTimePicker_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Swallows '.' and ',' only when no digits are pending and no probe is running.
            if (!IsDetecting && counter.Count == 0)
            {
                if (e.KeyChar == '.' || e.KeyChar == ',')
                {
                    e.Handled = true;
                }
            }
        }

        void dateTimePicker_KeyUp(object sender, KeyEventArgs e)
        {
            if (!IsDetecting)
            {
                WriteTrace("KeyUp_" + e.KeyCode);
                if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right || e.KeyCode == Keys.Space)
                {
                    DetectLength();
                }
            }
        }
        void dateTimePicker_KeyDown(object sender, KeyEventArgs e)
        {
            if (!IsDetecting)
            {
                // Space moves on to the next component; its key release then starts a new
                // detection in KeyUp.
                if (e.KeyCode == Keys.Space)
                {
                    SendKeys.Send("{RIGHT}");
                    return;
                }
                var ziffer = GuiTools.GetZiffer(e.KeyCode);
                if (ziffer != null)
                {
                    var z = (byte)ziffer;
                    counter.Add(z);

                    // Example: in February 2021, typing 3 then 0 gives 30, which is above the 28
                    // days but within 31. newValue becomes 30 January 2021 with the same time of
                    // day; January has 31 days, so the constructor accepts it.
                    if (currentComponent == Component.Day && counter.Count == 2)
                    {
                        var zahl = counter[0] * 10 + counter[1];
                        var testValue = dateTimePicker.Value;
                        if (zahl > DateTime.DaysInMonth(testValue.Year, testValue.Month) && zahl <= 31)
                        {
                            // darf nicht sein
                            var cDate = dateTimePicker.Value;
                            newValue = new DateTime(cDate.Year, 1, zahl, cDate.Hour, cDate.Minute, cDate.Second, cDate.Millisecond);
                        }
                    }
                    // With length 0, every digit clears the counter at once and no Right is sent.
                    if (counter.Count >= length)
                    {
                        if (counter.Count == this.length && length > 0 && dateTimePicker.CustomFormat != NullFormat)
                        {
                            WriteTrace("KeyUp>SendRight");
                            SendKeys.Send("{RIGHT}");
                        }
                        counter.Clear();

                    }
                }


            }
        }

        void dateTimePicker_MouseWheel(object sender, MouseEventArgs e)
        {
            // A zero delta counts as a downward turn.
            if (e.Delta > 0)
            {
                SendKeys.Send("{UP}");
            }
            else
            {
                SendKeys.Send("{DOWN}");
            }
        }

        void dateTimePicker_MouseDown(object sender, MouseEventArgs e)
        {
            dateTimePicker.Focus();

        }

        void dateTimePicker_MouseUp(object sender, MouseEventArgs e)
        {
            WriteTrace("MouseUp_" + e.Button);
            if (e.Button == MouseButtons.Left)
            {
                // Only left-button releases rerun detection.
                DetectLength();
            }

        }

        void dateTimePicker_Enter(object sender, EventArgs e)
        {
            WriteTrace("Enter");
            dateTimePicker.Format = DateTimePickerFormat.Time;
            dateTimePicker.Format = DateTimePickerFormat.Custom;

            // Detection reruns each time the control gains focus.
            DetectLength();
        }

        void dateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            WriteTrace("ValueChanged");
            if (this.detectPrevValue != null)
            {
                // An unchanged value means the probe moved nothing, so no component is recorded.
                if (detectPrevValue == this.dateTimePicker.Value)
                {
                    currentComponent = Component.None;

                }
                else
                {
                    // Year is tested first. Day needs the day to change while the month stays the
                    // same, and any other change, such as month or time, gives Other. Example:
                    // 2020-02-28 stepped to 2020-02-29 gives Day, so two digits are expected.
                    if (detectPrevValue.Value.Year != this.dateTimePicker.Value.Year)
                    {
                        currentComponent = Component.Year;


                    }
                    else if (detectPrevValue.Value.Day != this.dateTimePicker.Value.Day && detectPrevValue.Value.Month == this.dateTimePicker.Value.Month)
                    {
                        currentComponent = Component.Day;
                    }
                    else
                    {
                        currentComponent = Component.Other;
                    }

                }



                this.counter.Clear();
                // Restores the value saved before the probe, so the probe leaves no lasting
                // change.
                this.ResetDetecting();
            }
            if (newValue != null)
            {
                // Applies the day correction chosen in KeyDown on the next value change.
                dateTimePicker.Value = newValue.Value;

                newValue = null;
            }
        }



        /// <summary>
        /// Date part the caret was found on by the last probe; Other covers every part but year and
        /// day.
        /// </summary>
        private enum Component
        {
            None, Year, Day, Other
        }

    }
}
