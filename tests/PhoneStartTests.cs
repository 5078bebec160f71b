/*
 * Checks what the app opens with: with nothing saved on the phone it shows the first-time page and
 * its three choices; once a login is saved, Start opens the front page and rewrites the local
 * customer file from the server.
 */
using System.IO;
using TelbeDex;
using Xunit;

namespace ZalmeRo.Tests
{
    public class PhoneStartTests
    {
        [Fact]
        public void NewPhoneShowsTheFirstTimePageAndASavedLoginTheMainPage()
        {
            using (var session = new AppSession())
            {
                string screen = session.Start();
                Assert.Contains("page: FirstTimeUserPage", screen);
                Assert.Contains("Yard Services with Neighborhood Discounts", screen);
                Assert.Contains("(Free Quote)", screen);
                Assert.Contains("(Sign In)", screen);
                Assert.Contains("(Sign Up)", screen);

                var saved = new GbCustomer { user_login = "ann@example.com", password_hash = "x" };
                session.SaveLogin(saved);
                // The name is set only after SaveLogin, so only the server's copy has it, and the
                // local file can hold it only if Start fetched it.
                saved.personal_info.name_first = "Ann";
                session.Server.Store.Save(ZalmeRoServer.Store.Customers, saved.user_login, saved);

                screen = session.Start();
                Assert.Contains("page: FrontPage", screen);
                Assert.Contains("(Add NEW LOCATION)", screen);
                // The start refreshed the saved customer from the server.
                Assert.Contains("<name_first>Ann</name_first>", File.ReadAllText(Path.Combine(session.Storage, "zalmero_customer.txt")));
            }
        }
    }
}
