/*
 * Pins the text produced by the TimeSpan, double, Exception and string extensions and by
 * JsonHelpers.ConvertJsonToDouble, including their null and zero cases.
 */
using System;
using LCAutoInvestor.Extensions;
using LCAutoInvestor.Internal;
using NUnit.Framework;

namespace LCAutoInvestor.Tests
{
    public class ExtensionTests
    {
        /// <summary>
        /// Zero parts are left out, minute and second drop their plural at 1, and an all-zero span
        /// still reads "0 seconds".
        /// </summary>
        [TestCase(1, 2, 0, 5, "1 days, 2 hours, 5 seconds")]
        [TestCase(0, 0, 3, 0, "3 minutes")]
        [TestCase(0, 0, 1, 1, "1 minute, 1 second")]
        [TestCase(0, 0, 0, 0, "0 seconds")]
        public void ToReadableString_ShowsOnlyTheUsedParts(int days, int hours, int minutes, int seconds, string readable)
        {
            Assert.That(new TimeSpan(days, hours, minutes, seconds).ToReadableString(), Is.EqualTo(readable));
        }

        /// <summary>
        /// SetCulture fixes the culture for this test, so the dollar sign, the thousands comma and
        /// the decimal point don't depend on the machine.
        /// </summary>
        [Test, SetCulture("en-NZ")]
        public void DoubleExtensions_FormatValuesAndNulls()
        {
            Assert.That(((double?)null).AsCurrency(), Is.EqualTo("$0.00"));
            Assert.That(((double?)null).AsPercentage(), Is.EqualTo("0%"));
            Assert.That(((double?)1234.5).AsCurrency(), Is.EqualTo("$1,234.50"));
            // Percentages round 9.456 to two decimals, while 12.5 is shown without a trailing
            // zero.
            Assert.That(((double?)9.456).AsPercentage(), Is.EqualTo("9.46%"));
            Assert.That(12.5.AsPercentage(), Is.EqualTo("12.5%"));
            Assert.That(9.0.AsCurrency(), Is.EqualTo("$9.00"));
        }

        [Test]
        public void FlattenException_WalksTheInnerExceptions()
        {
            var text = new InvalidOperationException("outer", new ArgumentException("inner")).FlattenException();

            Assert.That(text.IndexOf("outer", StringComparison.Ordinal), Is.LessThan(text.IndexOf("inner", StringComparison.Ordinal)));
            // A null exception flattens to an empty string rather than throwing.
            Assert.That(((Exception)null).FlattenException(), Is.Empty);
        }

        [TestCase("investor@example.com", true)]
        [TestCase("Jane <investor@example.com>", false)]
        [TestCase("not an address", false)]
        public void IsValidEmailAddress_WantsABareAddress(string address, bool valid)
        {
            Assert.That(address.IsValidEmailAddress(), Is.EqualTo(valid));
        }

        [Test]
        public void ConvertJsonToDouble_GivesZeroForANullOrAThrow()
        {
            Assert.That(JsonHelpers.ConvertJsonToDouble(() => null), Is.EqualTo(0));
            // A thrown FormatException is swallowed and read as 0, the same as a null result.
            Assert.That(JsonHelpers.ConvertJsonToDouble(() => throw new FormatException()), Is.EqualTo(0));
            Assert.That(JsonHelpers.ConvertJsonToDouble(() => 2.5), Is.EqualTo(2.5));
        }
    }
}
