/*
 * Checks the library's rules directly, with no app session: quote and price calculation, cent
 * rounding, the address key, email checks, polygon area, the password hash and the error code for
 * an unreachable server. MowingQuote builds a price life from an area, the first area rate and a
 * neighbour order count, and each pricing test starts from it. The last test points the library at
 * a closed port, so it changes the server address the interfaces use.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Com.Fenretix;
using FenretixCommon.Forms;
using TelbeDex;
using Xunit;

namespace ZalmeRo.Tests
{
    /// <summary>
    /// The rules the jobs rest on: prices, addresses, emails, areas, passwords, and the exchange's error codes.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Only the fields these calculations read are set; an area of 5000 at 0.008 gives the base
        /// price of 40.
        /// </summary>
        static GbServicePriceLife MowingQuote(decimal area, decimal rate, int neighbors)
        {
            var life = new GbServicePriceLife();
            life.quote.job_service_type = EnumJobServiceType.Mowing_X.ToString();
            life.quote.area_size.value = area;
            life.quote.area_price_rate_3[0].value = rate;
            life.quote.neighbor_order_counts = neighbors;
            return life;
        }

        [Fact]
        public void QuoteCountsTheCustomerAsOneMoreNeighbourAndSpendsReferralCredit()
        {
            var life = MowingQuote(5000m, 0.008m, 2);
            life.quote.customer_referral_credit_total = 5m;
            life.CalculateQuote();

            Assert.Equal(40m, life.quote.base_price);
            // Three orders: 20% less 80% of it twice leaves 7.2% off, then the $5 credit.
            Assert.Equal(0.072m, life.quote.neighbor_discount_rate.value);
            // 40 less 7.2% is 37.12, and the $5 credit brings it to 32.12.
            Assert.Equal(32.12m, life.quote.price_in_dollar);
            Assert.Contains("Credits: $5.00", life.quote.discountDescription);
        }

        [Fact]
        public void PromotionLeavesReferralCreditUnusedAndOtherJobsGetHalfTheNeighbourDiscount()
        {
            var life = MowingQuote(5000m, 0.008m, 1);
            life.quote.job_service_type = EnumJobServiceType.Lawn_Mowing.ToString();
            life.quote.promotion_discount_rate.value = 0.1m;
            life.quote.customer_referral_credit_total = 5m;
            life.CalculateQuote();

            // Two orders of a non Mowing_X job: half of 20%, less 80% of it, leaves 2% off.
            Assert.Equal(0.02m, life.quote.neighbor_discount_rate.value);
            // The asserted price holds when the two rates are added: 40 × (1 − 0.02 − 0.10) =
            // 35.20, where applying them one after the other would give 35.28; the $5 credit is
            // not taken.
            Assert.Equal(35.20m, life.quote.price_in_dollar);
            Assert.Contains("Referral Credits can't be used with other promotions", life.quote.discountDescription);
        }

        [Fact]
        public void PricesAreRoundedToCentsHalfAwayFromZero()
        {
            var life = MowingQuote(1000m, 0.012345m, 0);
            // The price is set to the quote object itself so CalculatePrice has an area and a rate
            // to work from.
            life.price = life.quote;
            life.CalculatePrice();

            // 1000 × 0.012345 = 12.345 rounds up to 12.35, and 0.125 rounds up to 0.13; rounding
            // half to even would give 12.34 and 0.12.
            Assert.Equal(12.35m, life.price.base_price);
            Assert.Equal(0.13m, StringTools.ConvertDecimalToCents(0.125m));
        }

        [Fact]
        public void SafeAddressJoinsWordsWithUnderscores()
        {
            var location = new FenretixLocation { address_full = "  104 Maple Street,  Springfield, IL " };

            // Leading and trailing spaces are dropped, a run of spaces becomes one underscore, and
            // commas stay.
            Assert.Equal("104_Maple_Street,_Springfield,_IL", location.GetSafeAddress());
        }

        [Fact]
        public void EmailNeedsOneAtANameAndADottedDomain()
        {
            Assert.True(EmailAddressValidator.EmailIsValid("someone@example.com"));
            // The failing cases are a missing at sign, a space in the name, a domain with no dot,
            // and an empty string.
            Assert.False(EmailAddressValidator.EmailIsValid("someone.example.com"));
            Assert.False(EmailAddressValidator.EmailIsValid("some one@example.com"));
            Assert.False(EmailAddressValidator.EmailIsValid("someone@example"));
            Assert.False(EmailAddressValidator.EmailIsValid(""));
        }

        [Fact]
        public void DrawnBoundaryAreaIsInSquareMetresAndFeet()
        {
            // A square of a thousandth of a degree on each side at the equator: about 111.3 m a side.
            var square = new List<LatLng> { new LatLng(0, 0), new LatLng(0, 0.001), new LatLng(0.001, 0.001), new LatLng(0.001, 0) };
            double squareMeters = GeodeticCalculator.ComputeConvexArea(square);

            // About 111.3 m squared is roughly 12,390 square metres, inside the range; the feet
            // figure is checked to whole units, and two points enclose no area.
            Assert.InRange(squareMeters, 12330, 12450);
            Assert.Equal(squareMeters * 10.7639, GeodeticCalculator.SquareMetersToSquareFeet(squareMeters), 0);
            Assert.Equal(0, GeodeticCalculator.ComputeConvexArea(square.GetRange(0, 2)));
        }

        [Fact]
        public void PasswordHashIsTheSha1InHex()
        {
            // The expected digest is fixed for this input, so a change of hash, text encoding or
            // letter case fails the test.
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", FormsToPlatformTools.EncryptorHash_CalculateSha1Hash("abc"));
        }

        [Fact]
        public void NoServerAnsweringGivesUnreachable()
        {
            // Port 0 makes the system pick a free port, and stopping the listener leaves nothing
            // answering there, so the call cannot connect.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            FenretixServerInterface.SetServerAddress("http://127.0.0.1:" + port, "ZalmeRo");

            var result = new GbCustomerInterface().GetGbCustomerById("someone@example.com");

            // The failure comes back as an error code with a null value instead of an exception.
            Assert.Equal(HttpPostErrorCode.Unreachable, result.error_code);
            Assert.Null(result.value);
        }
    }
}
