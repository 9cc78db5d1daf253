/*
 * Checks Price against two currencies whose second argument gives 1 dollar as 100 yen. Sums and
 * differences take the left side's currency. "^" converts a price, and == and < compare across
 * currencies.
 */
using System;
using Coffee.Data;
using Xunit;

namespace Coffee.Tests
{
    /// <summary>
    /// Guards Price: arithmetic and comparison convert the right side into the left side's
    /// currency through the base currency, and text follows the currency's format.
    /// </summary>
    public class PriceTests
    {
        static readonly CurrencyData Yen = CurrencyData.Create(1, "Yen", 1, "#,0円", DateTime.UtcNow, DateTime.UtcNow);
        static readonly CurrencyData Dollar = CurrencyData.Create(2, "Dollar", 100, "$#,0.00", DateTime.UtcNow, DateTime.UtcNow);

        [Fact]
        public void ArithmeticAndComparisonWorkInTheLeftSidesCurrency()
        {
            var dollars = Price.Create(2, Dollar);
            var yen = Price.Create(50, Yen);

            // 50 yen is 0.5 dollars, so the sum is 2.5 in dollars. Reversed, 2 dollars become 200
            // yen, and 50 - 200 gives -150.
            var sum = dollars + yen;
            Assert.Equal(2.5m, sum.Value);
            Assert.Same(Dollar, sum.Currency);
            Assert.Equal(-150m, (yen - dollars).Value);
            Assert.Equal(200m, (dollars ^ Yen).Value);
            Assert.True(dollars == Price.Create(200, Yen));
            Assert.True(yen < dollars);
        }

        [Fact]
        public void TextFollowsTheCurrencyFormatAndTheShortFormParsesBack()
        {
            var price = Price.Create(1234567, Yen);

            Assert.Equal("1,234,567円", price.ToString());
            Assert.Equal("1,234,567", price.ToString(false));
            Assert.Equal("$12,345.67", price.ToString(Dollar));
            // With one decimal the short form is 1.2M, so parsing it back gives 1,200,000 and
            // loses the 34,567.
            string shortText = price.ToShortString(1);
            Assert.Equal("1.2M 円", shortText);
            Assert.Equal(1200000m, Price.Parse(shortText, Yen).Value);
        }
    }
}
