using Albeno.Pos.Validation;
using Xunit;

namespace Albeno.Tests.Discounts
{
    /// <summary>The Luhn check that LoyaltyLoyaltyCardValidator.Identify runs on a typed internal card number,
    /// made as the validator makes it.</summary>
    public class LuhnTests
    {
        [Theory]
        [InlineData("79927398713", true)]
        [InlineData("79927398710", false)] // wrong check digit
        [InlineData("1230", true)]         // check digit 0: the sum is a multiple of ten
        [InlineData("7992739871a", false)] // not digits
        public void CheckDigitDecides(string number, bool valid) => Assert.Equal(valid, LuhnValidator.CreateInstance().Validate(number));
    }
}
