/*
 * Drives a signed-in app session through the menu's pages by sending it text commands and checking
 * the screen text it returns, then reads the server's store to see what each page saved or posted.
 * SignedIn seeds one customer with a known name, phone, referral ID and $10 credit, writes it to
 * the store and starts the session, and every test begins there. Text fields appear on screen as
 * "[Label: value]" and check boxes as "[ ] Label" or "[x] Label", which is what the assertions
 * match. Several tests stop the server partway through to check how a page behaves when its calls
 * fail.
 */
using System.IO;
using System.Linq;
using TelbeDex;
using Xunit;

namespace ZalmeRo.Tests
{
    /// <summary>
    /// The menu's pages: profile, payment method, referral and support.
    /// </summary>
    public class MenuPageTests
    {
        static AppSession SignedIn(out GbCustomer customer)
        {
            var session = new AppSession();
            customer = session.SeedCustomer("eve@example.com");
            customer.personal_info.name_first = "Eve";
            customer.personal_info.phone_number = "2175550101";
            customer.referral_id = "ZREVE123";
            customer.creditBalanceInDollar = 10m;
            // The fields are set after SeedCustomer, so the customer is saved again under its
            // login to put them in the server's store before Start; the profile, referral and
            // support tests assert on these exact values.
            session.Server.Store.Save(ZalmeRoServer.Store.Customers, customer.user_login, customer);
            session.Start();
            return session;
        }

        /// <summary>
        /// Reads the customer back from the server's store under the same login SignedIn used, so
        /// assertions see what the app sent rather than the local object.
        /// </summary>
        static GbCustomer Stored(AppSession session)
        {
            return session.Server.Store.Load<GbCustomer>(ZalmeRoServer.Store.Customers, "eve@example.com");
        }

        [Fact]
        public void ProfileIsSavedOnTheServerAndShowsTheTexts()
        {
            using (var session = SignedIn(out GbCustomer customer))
            {
                string screen = session.Do("menu", "tap Profile");
                Assert.Contains("[First Name: Eve]", screen);
                session.Do("type First Name Evelyn", "type Last Name Park", "type Phone Number 2175550199");
                // Unchecking Notifications disables its sub-options, so the tap on Promotions is
                // refused with an error and Promotions stays checked.
                Assert.Contains("[ ] Notifications", session.Do("tap Notifications"));
                Assert.Contains("error: [x] Promotions is disabled", session.Do("tap Promotions"));
                // Notifications is checked again so that the tap on Work Progress takes effect and
                // unchecks it.
                session.Do("tap Notifications");
                Assert.Contains("[ ] Work Progress", session.Do("tap Work Progress"));
                Assert.Contains("page: FrontPage", session.Do("tap Save"));

                // After Save the store holds the typed name and phone, Work Progress off, and
                // Promotions still on from the refused tap.
                GbCustomer stored = Stored(session);
                Assert.Equal("Evelyn", stored.personal_info.name_first);
                Assert.Equal("2175550199", stored.personal_info.phone_number);
                Assert.False(stored.notification_settings.work_progress);
                Assert.True(stored.notification_settings.promotions);

                screen = session.Do("menu", "tap Profile");
                Assert.Contains("[Last Name: Park]", screen);
                Assert.Contains("[ ] Work Progress", screen);
                // Each legal text is matched by its first line, trimmed because splitting on a
                // line feed leaves a carriage return behind when the file has CRLF line ends.
                string privacy = File.ReadAllText(Path.Combine(session.Server.ShippedDataFolder, "privacy_policy.txt"));
                Assert.Contains(privacy.Split('\n')[0].Trim(), session.Do("tap Privacy Policy"));
                session.Do("back");
                string terms = File.ReadAllText(Path.Combine(session.Server.ShippedDataFolder, "customer_term_conditions.txt"));
                Assert.Contains(terms.Split('\n')[0].Trim(), session.Do("tap Terms and Conditions"));

                // With the server stopped, opening Terms and Conditions again fails: the app stays
                // on the profile page and shows a network alert, so the text is fetched again
                // rather than reused from the earlier visit.
                session.Server.Stop();
                screen = session.Do("back", "tap Terms and Conditions");
                Assert.Contains("page: ProfilePage", screen);
                Assert.Contains("alert: Network disconnected", screen);
            }
        }

        [Fact]
        public void PaymentTakesDigitsAndTheBillingStandInDeclines()
        {
            using (var session = SignedIn(out GbCustomer customer))
            {
                session.Do("menu", "tap Payment");
                // The number field takes digits only: typing 4242x after 4242 still leaves 4242.
                Assert.Contains("[Credit Card Number: 4242]", session.Do("type Credit Card Number 4242", "type Credit Card Number 4242x"));
                // The month field holds two characters, so typing 081 leaves 08.
                Assert.Contains("[Expiration Month: 08]", session.Do("type Expiration Month 08", "type Expiration Month 081"));
                session.Do("type Credit Card Number 4242424242424242", "type Expiration Year 2029", "type Security Code 123", "type Zip Code 62704");
                // A complete card is refused on Save with a decline toast, and nothing is written
                // to the cards store under the customer's login.
                Assert.Contains("toast: Your card was declined (billing stand-in).", session.Do("tap Save"));
                Assert.Null(session.Server.Store.Load<Com.Fenretix.CreditCardEntry>(ZalmeRoServer.Store.Cards, "eve@example.com"));

                // A card placed straight into the store shows when the page opens again, with the
                // number masked down to its last four digits.
                session.SeedCard("eve@example.com");
                string screen = session.Do("tap Cancel", "menu", "tap Payment");
                Assert.Contains("[Credit Card Number: (********4242)]", screen);
                Assert.Contains("[Expiration Year: (2029)]", screen);
            }
        }

        [Fact]
        public void ReferralShowsTheIdAndCreditAndMailsTheMessage()
        {
            using (var session = SignedIn(out GbCustomer customer))
            {
                string screen = session.Do("menu", "tap Refer to Friends");
                Assert.Contains("My Referral ID: ZREVE123", screen);
                Assert.Contains("Credit: $10.00", screen);
                screen = session.Do("tap Send Email");
                Assert.Contains("opened: mailto:", screen);
                // Single requires exactly one line carrying the mailto body; the body is
                // percent-encoded, so it is unescaped before matching the referral ID and its CRLF
                // breaks.
                string opened = screen.Split('\n').Single(line => line.StartsWith("opened: mailto:?body="));
                Assert.Contains("Please enter: ZREVE123\r\n\r\nin Promotion Code", System.Uri.UnescapeDataString(opened));
            }
        }

        [Fact]
        public void SupportShowsTheQuestionsAndPostsAMessage()
        {
            using (var session = SignedIn(out GbCustomer customer))
            {
                string screen = session.Do("menu", "tap Support");
                Assert.Contains("How is my price calculated?", screen);
                Assert.Contains("(Call Me At 2175550101)", screen);
                // Typing only a space leaves an empty message, and Call Me At refuses it with a
                // toast.
                Assert.Contains("toast: Please enter subject or message in the message box.", session.Do("type Contact Us ", "tap Call Me At"));

                session.Do("type Contact Us Please mow on Fridays.");
                Assert.Contains("toast: Message has been posted.", session.Do("tap Email me to"));
                // Posting stores exactly one question, whose extra value starts with the message
                // and adds the chosen way of contact.
                var question = Assert.Single(session.Server.Store.All<Com.Fenretix.User>(ZalmeRoServer.Store.Questions));
                Assert.StartsWith("Please mow on Fridays.", question.extra_value);
                Assert.Contains("Prefered contact by Email", question.extra_value);

                // With no server the page still opens, without the questions.
                session.Server.Stop();
                session.Do("tap Close", "answer Ok", "menu");
                screen = session.Do("tap Support");
                Assert.Contains("(Call Me At 2175550101)", screen);
                Assert.DoesNotContain("How is my price calculated?", screen);
            }
        }

        [Fact]
        public void EachMenuPageGoesBackToTheFrontPage()
        {
            using (var session = SignedIn(out GbCustomer customer))
            {
                // Each of the seven items must open a page other than the front page, and its back
                // icon must return there; menu is sent first each time because the previous back
                // left the front page showing.
                foreach (string item in new[] { "Profile", "Payment", "Locations", "Status", "History", "Refer to Friends", "Support" })
                {
                    Assert.DoesNotContain("page: FrontPage", session.Do("menu", "tap " + item));
                    Assert.Contains("page: FrontPage", session.Do("tap ic_back"));
                }
            }
        }
    }
}
