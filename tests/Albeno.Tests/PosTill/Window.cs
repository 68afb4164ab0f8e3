using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.UI.Forms;
using Timer = System.Windows.Forms.Timer;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The till's main window in the domain the fixture makes for it, begun behind the licence check as TILL.md says:
    /// Master made as Program.Main makes it, Start() run to its licence check (the PIN and the start's messages
    /// answered), then what Start's failure path undid put back (fiscal started on its port, the reader on COM2,
    /// the card terminal and the scale where the setup has them, ReceiptObjectsFactory initialised), then Application.Run(master) on a thread of its own. The test drives
    /// Master's own handlers and keys on that thread; every modal dialog is answered from the script the test gave
    /// (<see cref="Answer"/>), or noted in <see cref="Unexpected"/> and closed.
    /// </summary>
    public sealed class Window : MarshalByRefObject
    {
        const BindingFlags F = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        Master master;
        Thread thread;
        readonly Dictionary<string, Queue<Action<Form>>> answers = new Dictionary<string, Queue<Action<Form>>>();
        readonly Dictionary<Form, DateTime> open = new Dictionary<Form, DateTime>();
        readonly List<string> seen = new List<string>(), unexpected = new List<string>(), errors = new List<string>();
        bool ended;

        public override object InitializeLifetimeService() => null;

        /// <summary>Starts the till (touch: the setup's mode set to TouchScreen) and returns once its window runs.</summary>
        public void Start(bool touch, string setup = null)
        {
            var running = new ManualResetEvent(false);
            Exception failed = null;
            thread = new Thread(() =>
            {
                try
                {
                    Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                    Application.ThreadException += (s, e) => { lock (errors) errors.Add(e.Exception.ToString()); };
                    var timer = new Timer { Interval = 100 };
                    timer.Tick += delegate { Look(); };
                    timer.Start();
                    Answer("InputPin", "=1234", "Authenticate");
                    Answer("Message", "Close");
                    IPosConfiguration configuration = SetupConfiguration(setup);
                    if (touch) configuration.Mode = PosModeType.TouchScreen;
                    master = new Master(configuration);
                    if (master.Start()) throw new InvalidOperationException("the licence check let the till start");
                    // A fiscal printer gets its port, as Master.StartupAndWposSposImport.cs gives it; the thermal printers start with none.
                    var printer = configuration.Printer as IFiscalPrinterConfiguration;
                    Errors error = master.Fiscal.Start(printer == null || configuration.Printer is IThermalPrinterSerialConfiguration ? null : new Serials.Port((uint)printer.Port, (uint)printer.BaudRate));
                    if (error != null) throw new InvalidOperationException("fiscal: " + error.Message);
                    object reader = Field(master, "readerPrimary");
                    error = (Errors)reader.GetType().GetMethod("Start").Invoke(reader, new object[] { new Serials.Port((uint)configuration.ReaderPrimary.Port, (uint)configuration.ReaderPrimary.BaudRate) });
                    if (error != null) throw new InvalidOperationException("reader: " + error.Message);
                    // The card terminal that Start's failure path disconnected, connected again (the Bull pad's disconnect ends on
                    // its own thread, within a moment: until then its connect fails, and leaves the port open).
                    var terminal = (IPosTerminal)Field(master, "posTerminal");
                    for (int attempt = 0; terminal != null; attempt++)
                    {
                        try
                        {
                            terminal.Connect();
                            break;
                        }
                        catch (Exception) when (attempt < 20)
                        {
                            terminal.Disconnect();
                            Thread.Sleep(100);
                        }
                    }
                    // The scale (Digi980) that Start's failure path stopped, started again on its port as Master.StartupAndWposSposImport.cs starts it.
                    ((Albeno.Pos.Devices.Scales.Scale)Field(master, "scale"))?.Start();
                    ReceiptObjectsFactory.Initialize(master.Fiscal, configuration.Printer as IThermalPrinterSerialConfiguration);
                    lock (answers) answers.Clear();
                    Take(seen);
                    master.Shown += delegate { running.Set(); };
                    Application.Run(master);
                }
                catch (Exception e)
                {
                    failed = e;
                }
                ended = true;
                running.Set();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            running.WaitOne(TimeSpan.FromMinutes(3));
            if (failed != null) throw new InvalidOperationException("the till did not start: " + failed);
        }

        /// <summary>The demo setup, or its variant Albeno.Pos.SETUP.setup read in its place (the reader knows one file name).</summary>
        static IPosConfiguration SetupConfiguration(string setup)
        {
            if (setup == null) return new PosConfigurationManagerFactory().Create().Get();
            string demo = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Albeno.Pos.setup");
            byte[] kept = System.IO.File.ReadAllBytes(demo);
            System.IO.File.Copy(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Albeno.Pos." + setup + ".setup"), demo, true);
            try
            {
                return new PosConfigurationManagerFactory().Create().Get();
            }
            finally
            {
                System.IO.File.WriteAllBytes(demo, kept);
            }
        }

        /// <summary>True once the window's loop has ended (End, or a crash).</summary>
        public bool Ended => ended;

        /// <summary>The next modal dialog of this class gets these steps: "=TEXT" types it (OnDigit, OnDecimal,
        /// OnLetter, OnArrow for '↑' '↓'; OnKeyPress on a plain form), "'TEXT" as key presses (OnKeyPress), "^X" Alt and that letter, "#N" touches its push or button labelled with string N (not when disabled), "Up"/"Down" are those arrows, "Close" closes it, any other step is a method
        /// of the dialog (a handler gets null, EventArgs.Empty).</summary>
        public void Answer(string dialog, params string[] steps)
        {
            Answer(dialog, form => Steps(form, steps));
        }

        /// <summary>The next modal dialog of this class gets this answer (from a test's steps in the till's domain, <see cref="Run"/>).</summary>
        internal void Answer(string dialog, Action<Form> answer)
        {
            lock (answers)
            {
                if (!answers.TryGetValue(dialog, out var queue)) answers[dialog] = queue = new Queue<Action<Form>>();
                queue.Enqueue(answer);
            }
        }

        /// <summary>Steps (as <see cref="Answer(string, string[])"/> takes them) taken on a dialog.</summary>
        internal static void Steps(Form form, params string[] steps)
        {
            foreach (string step in steps) if (!form.IsDisposed) Step(form, step);
        }

        /// <summary>The dialogs shown so far ("Type: texts"), those that came with no answer waiting, and what the
        /// window's thread threw; each call hands them over and starts a new list.</summary>
        public string[] Seen() => Take(seen);
        public string[] Unexpected() => Take(unexpected);
        public string[] Thrown() => Take(errors);

        static string[] Take(List<string> list)
        {
            lock (list)
            {
                var all = list.ToArray();
                list.Clear();
                return all;
            }
        }

        /// <summary>Keys typed at the window: digits, '.' and '*' as on the keypad, '\n' Enter, '\b' Delete, '\x1b' Escape, '↑' '↓' arrows,
        /// '^' and a letter Alt and that letter.</summary>
        public void Type(string keys)
        {
            for (int i = 0; i < keys.Length; i++)
            {
                char c = keys[i];
                if (c == '^')
                {
                    Keys letter = (Keys)keys[++i];
                    On(() => Call(master, "OnOperator", letter));
                    continue;
                }
                if (c == '↑' || c == '↓')
                {
                    On(() => Call(master, "OnArrow", c == '↑' ? Keys.Up : Keys.Down));
                    continue;
                }
                string key = c == '\n' ? "OnEnter" : c == '\b' ? "OnDelete" : c == '\x1b' ? "OnEscape" : c == '*' ? "OnMultiply"
                    : c == '.' || c == ',' ? "OnDecimal" : "OnDigit";
                On(() => Step(master, key == "OnDigit" ? "=" + c : key));
            }
        }

        /// <summary>Keys touched on one of the window's keypads (digitsStart, digitsMaster): digits, '.', '*', '\b' Delete, '\n' Enter.</summary>
        public void Touch(string keypad, string keys)
        {
            On(() =>
            {
                object digits = Member(master, keypad);
                int[] gets = (int[])digits.GetType().GetField("gets", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                MethodInfo get = digits.GetType().GetMethod("Get", F);
                foreach (char c in keys)
                    get.Invoke(digits, new object[] { Array.IndexOf(gets, c == '.' ? 1 : c == '\b' ? 2 : c == '\n' ? 3 : c == '*' ? 4 : (int)c) });
            });
        }

        /// <summary>A touch (press and release) at this point of one of the window's controls (shortcutsMaster …).</summary>
        public void TouchAt(string control, int x, int y)
        {
            On(() =>
            {
                object target = Member(master, control);
                var at = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
                foreach (string name in new[] { "OnMouseDown", "OnMouseUp" })
                    typeof(Control).GetMethod(name, F).Invoke(target, new object[] { at });
            });
        }

        /// <summary>A handler of the window (buttonCash_Clicked …), pressed as the cashier presses it: it fails unless a button
        /// wired to it is shown on the page shown and enabled (a control of the window whose event is the handler, or a button
        /// of the additional buttons' form, which the main window shows, with Other at hand); or another of its methods (OnEnd …),
        /// with no arguments.</summary>
        public void Press(string handler)
        {
            On(() =>
            {
                if (typeof(Master).GetMethods(F).Any(m => m.Name == handler && m.GetParameters().Length == 2 && m.GetParameters()[1].ParameterType == typeof(EventArgs))
                    && !Pressable(handler))
                    throw new InvalidOperationException("no button wired to " + handler + " is shown and enabled");
                Step(master, handler);
            });
        }

        bool Pressable(string handler)
        {
            if (Controls(master).Any(c => Wired(c, handler) && c.Visible && c.Enabled && OnPageShown(c))) return true;
            // Other (Alt+O on the keyboard, Ptr 1) shows the additional buttons' form with the buttons the main window shows
            // (Mono keeps a control's own Visible, the form hidden, in is_visible).
            var buttons = ((System.Collections.IEnumerable)Member(Member(master, "buttonsController"), "groups")).Cast<object>()
                .SelectMany(group => ((System.Collections.IDictionary)Member(group, "ButtonMap")).Values.Cast<object>());
            return buttons.Any(b => ((Delegate)Member(b, "Handler")).Method.Name == handler && Member(b, "Push") is Control push
                    && (bool)typeof(Control).GetField("is_visible", F).GetValue(push) && push.Enabled)
                && (handler != "buttonAdditional_Clicked" && Pressable("buttonAdditional_Clicked") || !Albeno.Pos.UI.Forms.Base.Touch && master.Ptr == 1);
        }

        /// <summary>A control's event (Clicked, PushChanged) calls this handler of the window.</summary>
        bool Wired(Control control, string handler)
        {
            for (Type type = control.GetType(); type != typeof(Control); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(F | BindingFlags.DeclaredOnly).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                    if (((Delegate)field.GetValue(control))?.GetInvocationList().Any(d => d.Target == master && d.Method.Name == handler) == true)
                        return true;
            return false;
        }

        /// <summary>The control is on the page in front (the log-on page, or the receipt's panels): at its middle, the window's
        /// first shown child is the one it is on.</summary>
        bool OnPageShown(Control control)
        {
            var middle = new System.Drawing.Point(control.Width / 2, control.Height / 2);
            for (; control.Parent != master; control = control.Parent) middle.Offset(control.Location);
            middle.Offset(control.Location);
            return master.Controls.Cast<Control>().FirstOrDefault(c => c.Visible && c.Bounds.Contains(middle)) == control;
        }

        /// <summary>A value of the window, by a path of fields and properties from Master (receiptsMaster.Receipt.Total).</summary>
        public string Read(string path)
        {
            return On(() =>
            {
                object value = master;
                foreach (string name in path.Split('.'))
                    value = value == null ? null : Member(value, name);
                return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
            });
        }

        /// <summary>Sets a value of the window, by a path as <see cref="Read"/> takes (pushReceiptList.Pushed: the List button pushed).</summary>
        public void Set(string path, object value)
        {
            On(() =>
            {
                int dot = path.LastIndexOf('.');
                object target = master;
                foreach (string name in path.Substring(0, dot).Split('.')) target = Member(target, name);
                target.GetType().GetProperty(path.Substring(dot + 1), F).SetValue(target, value, null);
            });
        }

        /// <summary>Closes the window (as the End button does after its questions) and waits for its loop to end.</summary>
        public void Close()
        {
            if (!ended) master.BeginInvoke(new Action(master.Close));
            thread.Join(TimeSpan.FromSeconds(30));
        }

        /// <summary>Lets the window's thread work off what is queued (a reader's packet, a BeginInvoke).</summary>
        public void Settle()
        {
            On(() => { Application.DoEvents(); return 0; });
        }

        /// <summary>A test's steps run in the till's domain, on the window's thread, with this window and a port for a service: a
        /// static method (its delegate crosses the domains), which hands back a plain value; what it throws comes back as its text.</summary>
        public object Run(Func<Window, int, object> steps, int port)
        {
            object[] result = On(() =>
            {
                try
                {
                    return new[] { steps(this, port), null };
                }
                catch (Exception e)
                {
                    return new object[] { null, e.ToString() };
                }
            });
            if (result[1] != null) throw new InvalidOperationException((string)result[1]);
            return result[0];
        }

        // Master's own objects, for the steps run in the till's domain.
        internal Master Master => master;
        internal Albeno.Pos.Hosts.Host Host => (Albeno.Pos.Hosts.Host)Member(master, "host");
        internal Albeno.Pos.UI.Controls.Receipts Receipts => (Albeno.Pos.UI.Controls.Receipts)Member(master, "receiptsMaster");
        internal Albeno.Pos.Discounts.ReceiptModifiersManager Modifiers => (Albeno.Pos.Discounts.ReceiptModifiersManager)Member(master, "receiptModifiersManager");
        internal IPosConfiguration Configuration => (IPosConfiguration)Member(master, "posConfiguration");
        internal T Get<T>(string name) => (T)Member(master, name);

        /// <summary>One of Master's own methods with these arguments (OnSetTransaction, a draft).</summary>
        internal void Do(string method, params object[] args) => Call(master, method, args);

        /// <summary>The bill's close as Master.buttonPaids_Clicked begins it: the modifiers on the receipt, its draft, the modifiers on the draft.</summary>
        internal Draft CloseBill()
        {
            Modifiers.ModifyReceipt(Albeno.Pos.Discounts.BillClosingType.Normal, Receipts.Receipt);
            Draft draft = Receipts.Draft();
            Modifiers.ModifyDraft(Albeno.Pos.Discounts.BillClosingType.Normal, draft);
            return draft;
        }

        T On<T>(Func<T> job) => (T)master.Invoke(job);

        void On(Action job) => master.Invoke(job);

        static object Field(object target, string name) => target.GetType().GetField(name, F).GetValue(target);

        internal static object Member(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, F | BindingFlags.DeclaredOnly);
                if (field != null) return field.GetValue(target);
                PropertyInfo property = type.GetProperty(name, F | BindingFlags.DeclaredOnly);
                if (property != null) return property.GetValue(target, null);
            }
            throw new MissingMemberException(target.GetType().Name, name);
        }

        static void Step(Form form, string step)
        {
            if (step.StartsWith("="))
            {
                foreach (char c in step.Substring(1))
                {
                    if (c == '↑' || c == '↓') Call(form, "OnArrow", c == '↑' ? Keys.Up : Keys.Down);
                    else if (c == '.' || c == ',') Call(form, "OnDecimal");
                    else if (char.IsLetter(c)) Call(form, "OnLetter", c);
                    // A plain form (KposCard, CardsAlter) takes its keys as a window does: characters, and Enter as a command key.
                    else if (c == '\n') Call(form, "ProcessCmdKey", new System.Windows.Forms.Message { Msg = 256 }, Keys.Return);
                    else if (form.GetType().GetMethod("OnDigit", F) == null) Call(form, "OnKeyPress", new KeyPressEventArgs(c));
                    else Call(form, "OnDigit", c);
                }
            }
            else if (step.StartsWith("'"))
            {
                // Typed as key presses, for a dialog that keeps what its keys type (UbpPayeeList's slip).
                foreach (char c in step.Substring(1)) Call(form, "OnKeyPress", new KeyPressEventArgs(c));
            }
            else if (step.StartsWith("^"))
            {
                Call(form, "OnOperator", (Keys)step[1]);
            }
            else if (step == "Up" || step == "Down")
            {
                Call(form, "OnArrow", step == "Up" ? Keys.Up : Keys.Down);
            }
            else if (step == "Close")
            {
                form.Close();
            }
            else if (step.StartsWith("#"))
            {
                // The dialog's push or button labelled with this string (its Ptr), touched.
                Control control = Controls(form).First(c => (c as Albeno.Pos.UI.Controls.Push)?.Ptr.ToString() == step.Substring(1) || (c as Albeno.Pos.UI.Controls.Button)?.Ptr.ToString() == step.Substring(1));
                // A hidden or disabled one does not answer a touch.
                if (!control.Enabled) Application.DoEvents();
                if (!control.Visible || !control.Enabled) throw new InvalidOperationException(step + (control.Visible ? " is disabled" : " is hidden"));
                if (control is Albeno.Pos.UI.Controls.Push push) push.Pushed = true;
                else
                {
                    // A touch raises the button's Clicked and the control's Click, which some dialogs listen to (InstantPayment's Scan).
                    ((EventHandler)control.GetType().GetField("Clicked", F).GetValue(control))?.Invoke(control, EventArgs.Empty);
                    typeof(Control).GetMethod("OnClick", F).Invoke(control, new object[] { EventArgs.Empty });
                }
            }
            else
            {
                Call(form, step);
            }
        }

        static void Call(Form form, string name, params object[] args)
        {
            for (Type type = form.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethods(F | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name && (args.Length > 0 ? m.GetParameters().Length == args.Length : m.GetParameters().Length == 0 || m.GetParameters().Length == 2 && m.GetParameters()[1].ParameterType == typeof(EventArgs)));
                if (method == null) continue;
                try
                {
                    method.Invoke(form, args.Length > 0 || method.GetParameters().Length == 0 ? args : new object[] { null, EventArgs.Empty });
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
                return;
            }
            throw new MissingMethodException(form.GetType().Name, name);
        }

        /// <summary>Each new modal dialog gets its answer (or is noted and closed); one still open 20 s after is closed.</summary>
        void Look()
        {
            foreach (var stuck in open.Where(s => s.Value < DateTime.Now && s.Key.Visible).ToList())
            {
                lock (unexpected) unexpected.Add(stuck.Key.GetType().Name + " still open: " + Texts(stuck.Key));
                open[stuck.Key] = DateTime.MaxValue;
                stuck.Key.Close();
            }
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && !open.ContainsKey(f)).ToList())
            {
                open[form] = DateTime.Now.AddSeconds(20);
                // A dialog only hidden when it closes (the additional buttons) gets its next answer when shown again.
                Form shown = form;
                EventHandler hidden = null;
                hidden = delegate { if (!shown.Visible) { open.Remove(shown); shown.VisibleChanged -= hidden; } };
                form.VisibleChanged += hidden;
                string name = form.GetType().Name;
                lock (seen) seen.Add(name + ": " + Texts(form));
                Action<Form> answer = null;
                lock (answers)
                    if (answers.TryGetValue(name, out var queue) && queue.Count > 0) answer = queue.Dequeue();
                if (answer == null)
                {
                    lock (unexpected) unexpected.Add(name + ": " + Texts(form));
                    answer = f => f.Close();
                }
                form.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        answer(form);
                    }
                    catch (Exception e)
                    {
                        lock (errors) errors.Add(name + " answer: " + e);
                    }
                    // Answered before its X window was mapped, a dialog hides with no VisibleChanged (Mono's X11 driver): one
                    // hidden by its answer is not open any more, and its next showing gets the next answer.
                    if (!form.Visible) open.Remove(form);
                }));
            }
            foreach (Form gone in open.Keys.Where(f => f.IsDisposed).ToList()) open.Remove(gone);
        }

        internal static IEnumerable<Control> Controls(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

        /// <summary>What a dialog shows: its own text fields and those of the till's forms it is made from (a message's header, text
        /// and footer; a choice dialog's chosen line) and its controls' texts.</summary>
        static string Texts(Control control)
        {
            var texts = new List<string>();
            for (Type type = control.GetType(); control is Form && type.Assembly != typeof(Form).Assembly; type = type.BaseType)
                texts.AddRange(type.GetFields(F | BindingFlags.DeclaredOnly).Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(control)));
            foreach (Control child in control.Controls)
            {
                texts.Add(child.Text);
                texts.Add(Texts(child));
            }
            return string.Join(" | ", texts.Where(t => !string.IsNullOrEmpty(t)));
        }
    }
}
