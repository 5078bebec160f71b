/*
 * Account flows are driven through the phone app process, with each test in its own AppSession
 * that has a fresh server data folder and phone storage. Customers are written straight into the
 * server's store, and saved logins into phone storage, before Start, so the app finds them on its
 * first screen. Each Do call returns the screen after its last command. Results are checked on
 * that screen text, on the server log (mails and request names) and on the records the server
 * stores. Every alert must be answered ("answer Ok") before the next input reaches the page.
 */
using System.IO;
using Com.Fenretix;
using FenretixCommon.Forms;
using TelbeDex;
using Xunit;

namespace ZalmeRo.Tests
{
    /// <summary>
    /// The account jobs, driven on the phone stand-in against the server stand-in.
    /// </summary>
    public class AccountTests
    {
        /// <summary>
        /// Keys the record by email and stores a hash of the password from the library's SHA-1
        /// helper; the tests below sign in with that same password and succeed, and a password that
        /// differs by one character fails.
        /// </summary>
        static void Register(AppSession session, string email, string password)
        {
            var customer = new GbCustomer { user_login = email, email = email, password_hash = FormsToPlatformTools.EncryptorHash_CalculateSha1Hash(password) };
            session.Server.Store.Save(ZalmeRoServer.Store.Customers, email, customer);
        }

        /// <summary>
        /// The caller must already be on the sign-in page with the terms agreed (see "tap Tab to
        /// Agree"); the returned text is the screen after the tap.
        /// </summary>
        static string SignIn(AppSession session, string email, string password)
        {
            session.Do("type Email " + email, "type Password " + password);
            return session.Do("tap Sign In");
        }

        [Fact]
        public void SignUpChecksTheFormThenThePasscodeAndPassword()
        {
            using (var session = new AppSession())
            {
                session.Start();
                // The two email fields differ only in their ending, so the first check to fire is
                // the mismatch; the format check comes next, and the passcode is only mailed once
                // both pass.
                session.Do("tap Sign Up", "type Email ann@example.com", "type Email Again ann@example.org",
                    "type First Name Ann", "type Last Name Lee", "type Phone Number 217-555-0101", "tap Tab to Agree");
                Assert.Contains("Emails are not the same", session.Do("tap Signup"));
                session.Do("answer Ok", "type Email ann@example", "type Email Again ann@example");
                Assert.Contains("Please enter a valid email address.", session.Do("tap Signup"));

                session.Do("answer Ok", "type Email ann@example.com", "type Email Again ann@example.com");
                Assert.Contains("A passcode was sent to ann@example.com", session.Do("tap Signup"));
                // LastPasscode pulls the last "passcode is N" out of this same log, so the mail
                // line must be there before the passcode is typed.
                Assert.Contains("MAIL to ann@example.com", session.ServerLog);
                // The passcode goes by mail only, never in the reply, and the server checks it.
                FenretixServerInterface.SetServerAddress(session.Server.BaseUrl, ServerInfo.App_Name);
                // Calls the server directly through the library. Its server address is static,
                // which is why the assembly turns off parallel tests.
                GbCustomer reply = new GbCustomerInterface().RequestPasswordResetByCustomerId("ann@example.com").value;
                Assert.Equal("ann@example.com", reply.user_login);
                Assert.DoesNotContain(session.LastPasscode(), FenretixServerInterface.ToXml(reply));
                Assert.Equal("", reply.password_hash);

                // Putting "1" in front of the mailed code makes it wrong while the password is
                // valid, so this shows the passcode is checked before the password rules.
                session.Do("type passcode 1" + session.LastPasscode(), "type New password abc12345");
                Assert.Contains("The one-time passcode is not valid.", session.Do("tap Submit"));
                session.Do("answer Ok", "type passcode " + session.LastPasscode(), "type New password abcdefgh");
                // The password rules run in this order: a letters-only password fails the
                // number-and-letter rule, "abc123" (6 characters) fails the length rule, and
                // "abc12345" passes both.
                Assert.Contains("Enter at least 1 number and 1 letter", session.Do("tap Submit"));
                session.Do("answer Ok", "type New password abc123");
                Assert.Contains("Password is too short", session.Do("tap Submit"));
                session.Do("answer Ok", "type New password abc12345");

                string screen = session.Do("tap Submit");
                Assert.Contains("page: FrontPage", screen);
                Assert.DoesNotContain("alert:", screen);
                Assert.Contains("GetPriceQuotePlanGroupForLocation from 'ann@example.com'", session.ServerLog);
                // The last name was typed before the failed attempts, so the stored record keeps
                // the form's values across the retries.
                Assert.Equal("Lee", session.Server.Store.Load<GbCustomer>(ZalmeRoServer.Store.Customers, "ann@example.com").personal_info.name_last);
            }
        }

        [Fact]
        public void SignInShowsTheServersMessageForAWrongPassword()
        {
            using (var session = new AppSession())
            {
                Register(session, "bob@example.com", "bobpass77");
                // On a Spanish phone, signing in does not read as signing up.
                session.Start("es-ES");
                // A fresh process started with "es-ES"; the sign-in and sign-up labels must read
                // differently in Spanish.
                string spanish = session.Do("tap Sign In");
                Assert.Contains("(Iniciar sesión)", spanish);
                Assert.Contains("(Regístrate)", spanish);

                // Start quits the Spanish process first, and the empty language gives the default
                // US English.
                session.Start();
                session.Do("tap Sign In", "tap Tab to Agree");

                string screen = SignIn(session, "bob@example.com", "bobpass78");
                Assert.Contains("alert: Login failed", screen);
                Assert.Contains("Email or password is incorrect.", screen);

                // The email field still holds its value after the alert, so only the password is
                // typed again.
                screen = session.Do("answer Ok", "type Password bobpass77", "tap Sign In");
                Assert.Contains("page: FrontPage", screen);
            }
        }

        [Fact]
        public void ForgotPasswordReplacesThePassword()
        {
            using (var session = new AppSession())
            {
                Register(session, "cy@example.com", "oldpass11");
                session.Start();
                // The email is typed with capitals, unlike the lower-case key Register stored it
                // under, and the reset still succeeds; the mail goes to the address as typed.
                session.Do("tap Sign In", "type Email Cy@Example.com");
                Assert.Contains("A passcode was sent to Cy@Example.com", session.Do("tap Forgot Password"));
                session.Do("type passcode " + session.LastPasscode(), "type New password newpass22");
                Assert.Contains("page: FrontPage", session.Do("tap Submit"));

                // Logging out needs a Yes to the confirmation, then the terms must be agreed again
                // before SignIn can be used.
                session.Do("menu", "tap Logout", "answer Yes", "tap Tab to Agree");
                // Once reset, the old password fails and the new one signs in.
                Assert.Contains("alert: Login failed", SignIn(session, "cy@example.com", "oldpass11"));
                session.Do("answer Ok");
                Assert.Contains("page: FrontPage", SignIn(session, "cy@example.com", "newpass22"));
            }
        }

        [Fact]
        public void TermsShowTheServersTextAndCloseReturns()
        {
            using (var session = new AppSession())
            {
                session.Start();
                session.Do("tap Sign In");
                // The expected text comes from the server's shipped terms file; only its first
                // line is compared, and Trim removes a trailing carriage return left by split on
                // '\n'.
                string terms = File.ReadAllText(Path.Combine(session.Server.ShippedDataFolder, "customer_term_conditions.txt"));

                string screen = session.Do("tap Terms and Conditions");
                Assert.Contains(terms.Split('\n')[0].Trim(), screen);
                Assert.Contains("page: CustomerLoginPage", session.Do("tap Close"));
                // The same terms are reached from the sign-up page too.
                session.Do("back", "tap Sign Up");
                Assert.Contains(terms.Split('\n')[0].Trim(), session.Do("tap Terms and Conditions"));
            }
        }

        [Fact]
        public void LogoutAsksFirstAndTheNextStartIsTheFirstTimePage()
        {
            using (var session = new AppSession())
            {
                Register(session, "dee@example.com", "deepass33");
                // Writing the saved login before Start makes the app open signed in, on the front
                // page.
                session.SaveLogin(session.Server.Store.Load<GbCustomer>(ZalmeRoServer.Store.Customers, "dee@example.com"));
                session.Start();
                Assert.Contains("Are you sure to logout?", session.Do("menu", "tap Logout"));
                Assert.Contains("page: FrontPage", session.Do("answer Cancel"));

                Assert.Contains("page: CustomerLoginPage", session.Do("menu", "tap Logout", "answer Yes"));
                // After a confirmed logout, a new process shows the first-time page, so logout
                // clears the saved login that Start would otherwise find.
                Assert.Contains("page: FirstTimeUserPage", session.Start());
            }
        }
    }
}
