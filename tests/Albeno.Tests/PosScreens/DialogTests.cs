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
        private static void Press(Form form, string key, params object[] args)
        {
            form.GetType().GetMethod(key, BindingFlags.NonPublic | BindingFlags.Instance, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(form, args);
        }

        private static DialogResult Show(Form form, Action<Form> answer)
        {
            Exception error = null;
            form.Shown += delegate
            {
                form.BeginInvoke(new Action(() =>
                {
                    try { answer(form); }
                    catch (Exception e) { error = e; form.Close(); }
                }));
            };
            DialogResult result = form.ShowDialog();
            if (error != null) throw error;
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
        }

        [Fact]
        public void PopupsShowTheirTexts()
        {
            using (var owner = new Form())
            {
                owner.Show();
                var closer = new Timer { Interval = 300 };
                closer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                        form.Close();
                };
                closer.Start();
                Albeno.Pos.UI.Forms.Message.Show(owner, "Info", "Stampanje", "Kraj");
                CardsInsert.Show(owner, null, new Albeno.Pos.CardsServer.Card { AlterTrack = "1234567890", User = new Albeno.Pos.CardsServer.User { Name = "PETAR PETROVIC" } }, null);
                closer.Stop();

                WaitProgressBarBasic wait = WaitProgressBarBasic.Show("Molim sacekajte...", "Priprema stampaca ...", 0);
                wait.Update(null, "Brisanje artikala", 50);
                Assert.True(wait.Visible);
                wait.Close();

                var notificator = new Notificator { KolikoMiliSekundiPrikazDialoga = 100 };
                notificator.Show(owner);
                Application.DoEvents();
                notificator.Close();

                var display = (SecondDisplay)SecondaryDisplayFactory.Create(true);
                display.Show(Screen.PrimaryScreen);
                display.Display("MLEKO", "100,00", "2", "200,00", string.Empty, "200,00", string.Empty);
                display.Refresh();
                Assert.Equal(Screen.PrimaryScreen.Bounds, display.Bounds);
                display.Close();
            }
        }
    }
}
