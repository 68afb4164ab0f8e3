using System.Reflection;
using Xunit;

namespace Albeno.Tests.Discounts
{
    /// <summary>The Luhn check that LoyaltyLoyaltyCardValidator.Identify runs on a typed internal card number
    /// (LuhnValidator is internal to the till: created here the way the validator creates it).</summary>
    public class LuhnTests
    {
        private static bool Validate(string number)
        {
            var luhn = Assembly.Load("Albeno.Pos").GetType("Albeno.Pos.Validation.LuhnValidator")
                .GetMethod("CreateInstance").Invoke(null, null);
            return (bool)luhn.GetType().GetMethod("Validate").Invoke(luhn, new object[] { number });
        }

        [Theory]
        [InlineData("79927398713", true)]
        [InlineData("79927398710", false)] // wrong check digit
        [InlineData("1230", true)]         // check digit 0: the sum is a multiple of ten
        [InlineData("7992739871a", false)] // not digits
        public void CheckDigitDecides(string number, bool valid) => Assert.Equal(valid, Validate(number));
    }
}
