using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The card terminal's archive (PosTerminalArchive_Clicked): a transaction logged in the till's database (the setup's
    /// server, the central stand-in) as the card payment logs it (sp_InsertTrTerminalTransakcija) is found by its terminal
    /// id for today and its slip printed again.
    /// </summary>
    [Collection("PosTill")]
    public class PosTerminalArchiveTests
    {
        readonly TillFixture fixture;

        public PosTerminalArchiveTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ALoggedTransactionIsFoundByItsTerminalAndPrintedAgain()
        {
            using (var connection = new SqlConnection("Data Source=127.0.0.1,1533;Initial Catalog=hubie_pos;User ID=sa;Password=sa"))
            using (var command = new SqlCommand("sp_InsertTrTerminalTransakcija", connection) { CommandType = CommandType.StoredProcedure })
            {
                connection.Open();
                command.Parameters.AddWithValue("@fk_PrijavaRada", 1L);
                command.Parameters.AddWithValue("@TransactionId", 1);
                command.Parameters.AddWithValue("@TransactionName", "SALE");
                command.Parameters.AddWithValue("@CardType", "VISA");
                command.Parameters.AddWithValue("@CardNumber", "************1234");
                command.Parameters.AddWithValue("@TransactionNumber", "000017");
                command.Parameters.AddWithValue("@AuthorizationCode", "654321");
                command.Parameters.AddWithValue("@Amount", 65m);
                command.Parameters.AddWithValue("@DatumVreme", DateTime.Now);
                command.Parameters.AddWithValue("@StateError", (byte)1);
                command.Parameters.AddWithValue("@Fk_ZaglavljeRacuna", 0L);
                command.Parameters.AddWithValue("@TransactionIdentifier", "EP17");
                command.Parameters.AddWithValue("@Sequence", (short)17);
                command.Parameters.AddWithValue("@TransactionFlag", "00");
                command.Parameters.AddWithValue("@TransactionNameHeader", "PRODAJA");
                command.Parameters.AddWithValue("@TID", "BULL0001");
                command.Parameters.AddWithValue("@MidNumber", "MID01");
                command.Parameters.AddWithValue("@ECRProtocolType", (byte)1);
                command.ExecuteNonQuery();
            }
            // Today's archive of card payments: the choice's date is today; the terminal ids (Tab, the first one, Enter)
            // list the transaction, and Enter prints its slip again (a Bull terminal's, printed by the till).
            Window till = fixture.LogOn();
            int printed = fixture.Printer.Text.Length;
            till.Answer("PosTransactionArchiveChoise", "OnEnter", "Close");
            till.Answer("PosTransactionPrintLogOptional", "OnTab", "Down", "OnEnter", "Close");
            till.Answer("PosTransactionPrintLogList", "OnEnter", "Close");
            till.Press("PosTerminalArchive_Clicked");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            Assert.True(fixture.Until(() => fixture.Printer.Text.Substring(printed).Contains("654321")), string.Join("\n", till.Seen()));
        }
    }
}
