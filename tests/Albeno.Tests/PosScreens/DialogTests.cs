using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Kpos2;
using Albeno.Pos.UI.Forms;
using Xunit;

namespace Albeno.Tests.PosScreens
{
    [CollectionDefinition("PosScreens", DisableParallelization = true)]
    public class PosScreensCollection { }

    /// <summary>
    /// 027's dialogs shown (under Xvfb) with the objects their callers in the till pass; each is answered the way
    /// the cashier's keys do it (Base.OnEnter, OnDigit, OnEscape) once it is on screen.
    /// </summary>
    [Collection("PosScreens")]
    public class DialogTests
    {
        internal static void Press(Form form, string key, params object[] args)
        {
            form.GetType().GetMethod(key, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(form, args);
        }

        /// <summary>A key pressed on the form: its WM_KEYDOWN as the message loop hands it on (PreProcessMessage: ProcessCmdKey, where
        /// the till's forms take Enter, Escape, F11, F12 and the arrows, then ProcessDialogKey).</summary>
        internal static void Key(Form form, Keys key)
        {
            var message = System.Windows.Forms.Message.Create(form.Handle, 0x100, (IntPtr)key, IntPtr.Zero);
            form.PreProcessMessage(ref message);
        }

        /// <summary>Characters typed on the form (KeyPress: Base hands digits and letters to OnDigit and OnLetter).</summary>
        internal static void Type(Form form, string text)
        {
            foreach (char c in text)
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyPressEventArgs(c) });
        }

        /// <summary>Alt and a key (Base: Alt+letter is OnOperator, Alt+other OnAlt).</summary>
        internal static void Alt(Form form, Keys key)
        {
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(key | Keys.Alt) });
        }

        // Per test thread: the PosScreens and PosData collections run side by side, each with its own forms.
        [ThreadStatic] private static List<Exception> errorList;
        [ThreadStatic] private static List<Timer> waitingList;
        private static List<Exception> errors => errorList ?? (errorList = new List<Exception>());
        private static List<Timer> waiting => waitingList ?? (waitingList = new List<Timer>());

        /// <summary>
        /// The next form of type T that opens (one not open now) is answered by answer once it is on screen. The till's
        /// code opens it, so this waits for it from the message loop of the dialog that is open by then.
        /// </summary>
        internal static void When<T>(Action<T> answer) where T : Form
        {
            var before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            var timer = new Timer { Interval = 50, Tag = typeof(T).Name };
            List<Timer> pending = waiting;
            List<Exception> failed = errors;
            pending.Add(timer);
            timer.Tick += delegate
            {
                T form = Application.OpenForms.OfType<T>().LastOrDefault(f => !f.InvokeRequired && f.Visible && !before.Contains(f));
                if (form == null)
                    return;
                timer.Stop();
                pending.Remove(timer);
                form.BeginInvoke(new Action(() =>
                {
                    try { answer(form); }
                    catch (Exception e) { failed.Add(e); form.Close(); }
                }));
            };
            timer.Start();
        }

        /// <summary>Runs the till's code that opens dialogs (answered by When), then checks that each awaited dialog opened.</summary>
        internal static void Run(Action caller)
        {
            // A dialog left open (an answer that did not close it) is closed after a minute, and the test fails.
            var watchdog = new Timer { Interval = 20000 };
            watchdog.Tick += delegate
            {
                errors.Add(new TimeoutException("Dialogs still open: " + string.Join(", ", Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired && f.Visible).Select(Describe))));
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired && f.Modal).Reverse().ToList())
                    form.Close();
            };
            watchdog.Start();
            try
            {
                caller();
            }
            finally
            {
                watchdog.Stop();
                string[] missed = waiting.Select(t => t.Tag as string).ToArray();
                foreach (Timer timer in waiting)
                    timer.Stop();
                waiting.Clear();
                Exception error = errors.FirstOrDefault();
                errors.Clear();
                if (error != null)
                    throw new Exception("A dialog's answer failed", error);
                Assert.True(missed.Length == 0, "Did not open: " + string.Join(", ", missed));
            }
        }

        /// <summary>The texts a form shows: the strings it paints (its fields, those of its base classes too) and its controls' texts.</summary>
        private static List<string> Texts(Form form)
        {
            var texts = new List<string>();
            for (Type type = form.GetType(); type != typeof(Form); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    texts.AddRange(field.GetValue(form) is string text ? new[] { text } : field.GetValue(form) as string[] ?? new string[0]);
            Func<Control, IEnumerable<Control>> all = null;
            all = c => c.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(all(child)));
            texts.AddRange(all(form).Select(c => c.Text));
            return texts.Where(t => !string.IsNullOrEmpty(t)).ToList();
        }

        /// <summary>A form's type and the texts it holds (for a failure's message).</summary>
        private static string Describe(Form form)
        {
            return form.GetType().Name + " [" + string.Join(" | ", Texts(form)) + "]";
        }

        private static void Shows(Form form, params string[] expected)
        {
            foreach (string text in expected)
                Assert.True(Texts(form).Any(t => t.Contains(text)), Describe(form) + " does not show " + text);
        }

        internal static DialogResult Show(Form form, Action<Form> answer)
        {
            form.Shown += delegate
            {
                form.BeginInvoke(new Action(() =>
                {
                    try { answer(form); }
                    catch (Exception e) { errors.Add(e); form.Close(); }
                }));
            };
            DialogResult result = DialogResult.None;
            Run(() => result = form.ShowDialog());
            return result;
        }

        [Fact]
        public void ChoiceDialogsGiveTheCashiersChoice()
        {
            var document = new GenericDocumentChoice(564, new List<string> { "FA", "FK" });
            document.AddSpecial("PROFAKTURA", "PRO");
            Assert.Equal(DialogResult.OK, Show(document, f => Press(f, "OnEnter")));
            Assert.Equal(ThreeStateResultType.Ok, document.Result);
            Assert.Equal("FA", document.SelectedCode);

            var reasons = new DiscountForcedConfigurationCollection();
            reasons.Add(new DiscountForcedConfiguration { RazlogNaziv = "OSTECENO", ProcentiPopusta = new List<DiscountForcedPercentageConfiguration> { new DiscountForcedPercentageConfiguration(1, 10m, 1), new DiscountForcedPercentageConfiguration(2, 20m, 1) } });
            reasons.Add(new DiscountForcedConfiguration { RazlogNaziv = "ROK" });
            var list = new ForcedDiscountList(reasons, "CHECKOUT DISCOUNT", "Choose");
            Show(list, f => { Press(f, "OnArrow", Keys.Down); Press(f, "OnEscape"); });
            Assert.Null(list.DiscountForcedConfiguration);
            list = new ForcedDiscountList(reasons, "CHECKOUT DISCOUNT", "Choose");
            Show(list, f => Press(f, "OnEnter"));
            Assert.Same(reasons[0], list.DiscountForcedConfiguration);

            var percentage = new ForcedDiscountPercentage(reasons[0].ProcentiPopusta, "%", "MLEKO");
            Show(percentage, f => Press(f, "OnEnter"));
            Assert.Equal(10m, percentage.DiscountPercentage);

            var quantity = new ForcedDiscountQuantity(3m, "MLEKO");
            Show(quantity, f => Press(f, "OnEnter"));
            Assert.Equal(3m, quantity.Kolicina);

            var off = new DiscountDialog("MLEKO", 5m);
            Assert.Equal(DialogResult.OK, Show(off, f => { Press(f, "OnDigit", '1'); Press(f, "OnDigit", '5'); Press(f, "OnEnter"); }));
            Assert.Equal(15m, off.Result);

            var unused = new BarcodesNotUsed(new List<UnusedBarcode> { new UnusedBarcode("2900001000017", "No items for discount") });
            Assert.Equal(DialogResult.Cancel, Show(unused, f => Press(f, "OnEscape")));

            var selects = new SelectCollection();
            selects.Add(new Select(7, "AKCIJA"));
            var kpos = new Kpos2Select(selects);
            Assert.Equal(DialogResult.OK, Show(kpos, f => { Press(f, "OnDigit", '1'); Press(f, "OnDigit", '2'); Press(f, "OnEnter"); }));
            Assert.Equal("AKCIJA", kpos.Current.Name);
            Assert.Equal(12L, kpos.Buffer);

            var draft = new Draft();
            draft.Items.Add(new DraftItem(1, new Albeno.Pos.Devices.TradeItem("MLEKO", "8600000000017"), 2m, 100m, 0m, 1, 1, 0L, DateTime.Now, 1, DateTime.MinValue));
            var preview = new BillPreview(draft, "RSD", string.Empty, false);
            Show(preview, f => f.Close());

            Assert.Equal(DialogResult.Cancel, Show(new KposOption(50m, 10m, 5m, 45m, 1000m, 985m, 945m), f => f.GetType().GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, new object[] { new System.Windows.Forms.Message(), Keys.Escape })));

            using (var owner = new Form())
            {
                owner.Show();
                // The internal card pays the bill (570 after its discount from 600) up to its available amount; Enter proceeds.
                var card = new Albeno.Pos.CardsServer.Card { Owner = new Albeno.Pos.CardsServer.Owner { Name = "FIRMA DOO" }, User = new Albeno.Pos.CardsServer.User { Name = "ANA ANIC" },
                    CreditTypeId = 1, AvailableAmount = 400m, TransactionLimit = 1000m, DailyLimit = 1000m };
                When<Albeno.Pos.UI.Forms.Card>(f => Key(f, Keys.Enter));
                CardPaymentParameters split = null;
                Run(() => split = Albeno.Pos.UI.Forms.Card.Show(owner, card, 600m, 570m, false));
                Assert.True(split.Proceed);
                Assert.Equal(400m, split.Limit);
                Assert.Equal(170m, split.Leftover);

                // The payment form's VAT button for a buyer exempt from VAT: the tax line goes in once the cashier confirms (F11),
                // and a second time it is refused with a message.
                var payments = new PaymentCollection();
                var tax = new Payment(9, 120m, Albeno.Pos.Devices.PaymentType.Cash);
                var push = new Albeno.Pos.UI.Controls.PushCustomText("PDV: 120,00");
                When<Permit>(f => Key(f, Keys.F11));
                bool added = false;
                Run(() => added = new AddPaymentTaxValue(120m, payments, push, tax).Add(owner));
                Assert.True(added);
                payments.Add(tax);
                When<Albeno.Pos.UI.Forms.Message>(f => Key(f, Keys.Escape));
                Run(() => added = new AddPaymentTaxValue(120m, payments, push, tax).Add(owner));
                Assert.False(added);
            }
        }

        [Fact]
        public void TheCouponListOfAReceiptThatEarnsNoneIsEmpty()
        {
            // The Coupons button (MasterHandlers.buttonCoupons_Clicked) on a receipt that earns no coupon.
            When<Coupon>(f =>
            {
                using (var bitmap = new System.Drawing.Bitmap(f.Width, f.Height))
                using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                    Press(f, "OnPaint", new PaintEventArgs(graphics, f.ClientRectangle));
                f.Close();
            });
            Run(() => Coupon.Show(null, 0, new CouponsDisplayItemCollection()));
        }

        [Fact]
        public void PopupsShowTheirTexts()
        {
            using (var owner = new Form())
            {
                owner.Show();
                When<Albeno.Pos.UI.Forms.Message>(f => { Shows(f, "Info", "Stampanje", "Kraj"); Key(f, Keys.Escape); });
                Run(() => Albeno.Pos.UI.Forms.Message.Show(owner, "Info", "Stampanje", "Kraj"));
                When<CardsInsert>(f => { Shows(f, "PETAR PETROVIC", "1234567890"); Key(f, Keys.Escape); });
                Run(() => CardsInsert.Show(owner, null, new Albeno.Pos.CardsServer.Card { AlterTrack = "1234567890", User = new Albeno.Pos.CardsServer.User { Name = "PETAR PETROVIC" } }, null));

                // The notices of a gratis receipt and of a free gift (their texts chosen by the flag, with the total), closed with
                // Enter and Escape; the card holder's birthday greeting with the holder and the shop.
                When<Gratis>(f => { Assert.Equal(1234.50m, Field(f, "total")); Assert.Equal(true, Field(f, "gratis")); Key(f, Keys.Enter); });
                Run(() => Gratis.Show(owner, 1234.50m, 0, true));
                When<Gratis>(f => { Assert.Equal(false, Field(f, "gratis")); Key(f, Keys.Escape); });
                Run(() => Gratis.Show(owner, 99m, 0, false));
                When<MessageAlert>(f => { Shows(f, "ANA ANIC", "PRODAVNICA 1"); Key(f, Keys.Escape); });
                Run(() => MessageAlertDisplay.MessageAlertDisplayCarderInfo(owner, new Albeno.Pos.CardsServer.Card { User = new Albeno.Pos.CardsServer.User { Name = "Ana Anic", IsBirthday = true } }, "Prodavnica 1"));

                // A step's update without a header keeps the header and replaces the step.
                WaitProgressBarBasic wait = WaitProgressBarBasic.Show("Molim sacekajte...", "Priprema stampaca ...", 0);
                wait.Update(null, "Brisanje artikala", 50);
                Shows(wait, "Molim sacekajte...", "Brisanje artikala");
                Assert.DoesNotContain("Priprema stampaca ...", Texts(wait));
                wait.Close();

                // The print service's notice, as Master sets it, closes itself after its interval.
                var notificator = new Notificator { TextZaglavlje = "Info", TextPoruka = "Stampanje je preuzeo servis za stampu", KolikoMiliSekundiPrikazDialoga = 100 };
                notificator.Show(owner);
                Shows(notificator, "Info", "Stampanje je preuzeo servis za stampu");
                for (int i = 0; i < 300 && notificator.Visible; i++)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Assert.False(notificator.Visible);

                var display = (SecondDisplay)SecondaryDisplayFactory.Create(true);
                display.Show(Screen.PrimaryScreen);
                display.Display("MLEKO", "100,00", "2", "200,00", string.Empty, "200,00", string.Empty);
                Shows(display, "MLEKO", "100,00", "200,00");
                Assert.Equal(Screen.PrimaryScreen.Bounds, display.Bounds);
                display.Close();
            }
        }

        private static object Field(Form form, string name)
        {
            return form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }
    }
}
