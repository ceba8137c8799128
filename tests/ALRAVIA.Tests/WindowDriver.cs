using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;

namespace IXREFEN.ALRAVIA.Tests
{
    /// <summary>
    /// Plays a user's steps on modal windows: a window is opened by the code under test, and a
    /// timer finds the newest visible window and sets its controls and presses its buttons, so
    /// that ShowDialog returns through the window's own code.
    /// </summary>
    public static class WindowDriver
    {
        public const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>What the user does in one window, once it is on top (and ready)</summary>
        public class Step
        {
            public Func<Form, bool> Is;
            public Action<Form> Act;
        }

        public static Step On<T>(Action<T> act, Func<T, bool> ready = null) where T : Form
        {
            return new Step { Is = f => f is T && (ready == null || ready((T)f)), Act = f => act((T)f) };
        }

        /// <summary>A message box whose text holds the given part: the answer's button is pressed</summary>
        public static Step Box(DialogResult answer, string part = "")
        {
            return new Step
            {
                Is = f => f.GetType().Name == "MessageBoxForm",
                Act = f =>
                {
                    Assert.Contains(part, (string)f.GetType().GetField("msgbox_text", Members).GetValue(f));
                    f.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == answer.ToString()).PerformClick();
                }
            };
        }

        /// <summary>
        /// Runs open, which shows a modal window, while a timer plays the steps one per tick on the
        /// newest visible window. A failed step, or one not reached within 30 s, fails the test
        /// once every window was cancelled (boxes answered by default), so that open returns.
        /// </summary>
        public static void Drive(System.Action open, params Step[] steps)
        {
            int next = 0;
            bool posted = false;
            Form settled = null;
            System.Exception failure = null;
            DateTime deadline = DateTime.Now.AddSeconds(30);
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    Form top = null;
                    try { top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible); }
                    catch (InvalidOperationException) { return; }   // a window closed meanwhile
                    if (failure == null && DateTime.Now > deadline) failure = new TimeoutException("step " + next + " not reached; on top: " + top);
                    if (failure != null && top != null)
                    {
                        top.BeginInvoke((MethodInvoker)delegate
                        {
                            if (top.GetType().Name == "MessageBoxForm" && top.AcceptButton != null) top.AcceptButton.PerformClick();
                            else top.DialogResult = DialogResult.Cancel;
                        });
                    }
                    else if (top != settled)
                    {
                        // a window new on top waits a tick: its idle updates (OK's state) run first
                        settled = top;
                    }
                    else if (top != null && !posted && next < steps.Length && steps[next].Is(top))
                    {
                        // posted, not run here: Mono fires no tick while a Tick handler runs, and a
                        // step may open the next modal window
                        Step step = steps[next++];
                        posted = true;
                        top.BeginInvoke((MethodInvoker)delegate
                        {
                            posted = false;
                            try { step.Act(top); }
                            catch (System.Exception e) { failure = failure ?? e; }
                        });
                    }
                };
                timer.Start();
                open();
            }
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
            Assert.Equal(steps.Length, next);
        }

        /// <summary>A control or member of a window</summary>
        public static T Get<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, Members).GetValue(form);
        }

        /// <summary>A click: the button takes the focus, then is pressed</summary>
        public static void Click(Form form, string button)
        {
            Get<Button>(form, button).Focus();
            Get<Button>(form, button).PerformClick();
        }

        /// <summary>Presses OK, which must be offered</summary>
        public static void Ok(Form form)
        {
            Assert.True(Get<Button>(form, "btnOKNext").Enabled, form.GetType().Name + " offers no OK");
            Click(form, "btnOKNext");
        }
    }
}
