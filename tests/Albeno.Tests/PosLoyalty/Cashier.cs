using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>
    /// The cashier in front of the till's dialogs while a job runs (under Xvfb): each dialog the till
    /// shows is answered, once it is on screen, with the keys the cashier presses (the handlers Base
    /// dispatches the keyboard to: OnDigit, OnDecimal, OnEnter, OnEscape). A dialog with no answer
    /// waiting is noted in <see cref="Unexpected"/> and closed, so a job that asks more than the test
    /// expects ends instead of hanging.
    /// </summary>
    internal sealed class Cashier : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 100 };
        private readonly Dictionary<string, Queue<Action<Form>>> answers = new Dictionary<string, Queue<Action<Form>>>();
        private readonly Dictionary<Form, DateTime> seen = new Dictionary<Form, DateTime>();

        /// <summary>Names (and texts) of the dialogs that came with no answer waiting, or that an answer did not close within 15 s (then closed).</summary>
        internal readonly List<string> Unexpected = new List<string>();

        internal Cashier()
        {
            timer.Tick += delegate { Look(); };
            timer.Start();
        }

        /// <summary>The next dialog of this class (its type name) gets this answer.</summary>
        internal Cashier Answer(string dialog, Action<Form> answer)
        {
            if (!answers.TryGetValue(dialog, out var queue)) answers[dialog] = queue = new Queue<Action<Form>>();
            queue.Enqueue(answer);
            return this;
        }

        private void Look()
        {
            foreach (var stuck in seen.Where(s => s.Value < DateTime.Now && s.Key.Visible).ToList())
            {
                Unexpected.Add(stuck.Key.GetType().Name + " still open: " + Texts(stuck.Key));
                seen[stuck.Key] = DateTime.MaxValue;
                stuck.Key.Close();
            }
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && !seen.ContainsKey(f)).ToList())
            {
                seen[form] = DateTime.Now.AddSeconds(15);
                string name = form.GetType().Name;
                Action<Form> answer = answers.TryGetValue(name, out var queue) && queue.Count > 0 ? queue.Dequeue() : null;
                if (answer == null)
                {
                    Unexpected.Add(name + ": " + Texts(form));
                    form.BeginInvoke(new Action(form.Close));
                }
                else
                {
                    form.BeginInvoke(new Action(() => answer(form)));
                }
            }
        }

        /// <summary>The texts a dialog shows, in its controls.</summary>
        internal static string Texts(Control control)
        {
            var texts = new List<string>();
            foreach (Control child in control.Controls)
            {
                if (!string.IsNullOrEmpty(child.Text)) texts.Add(child.Text);
                string inner = Texts(child);
                if (inner.Length > 0) texts.Add(inner);
            }
            return string.Join(" | ", texts);
        }

        /// <summary>One of the keys Base dispatches (OnEnter, OnEscape, …), pressed on the dialog.</summary>
        internal static void Press(Form form, string key, params object[] args)
        {
            MethodInfo handler = form.GetType().GetMethod(key, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null);
            handler.Invoke(form, args);
        }

        /// <summary>Digits and a decimal point typed on the dialog.</summary>
        internal static void Type(Form form, string text)
        {
            foreach (char c in text)
            {
                if (c == '.' || c == ',') Press(form, "OnDecimal");
                else Press(form, "OnDigit", c);
            }
        }

        public void Dispose()
        {
            timer.Stop();
            timer.Dispose();
        }
    }
}
