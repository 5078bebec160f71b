/*
 * Free quotes, locations and front-page prices are checked against records seeded into the
 * server's store. Lots are drawn by tapping map corners, and the yard size the server stores then
 * sets the expected price. Price recomputes that figure with the same rounding the screen shows.
 * Stopping and starting the server checks the network-error alert and the recovery after it.
 */
using System;
using TelbeDex;
using Xunit;

namespace ZalmeRo.Tests
{
    /// <summary>
    /// Free quote, locations and the front page's prices, on the phone stand-in against the server stand-in.
    /// </summary>
    public class LocationTests
    {
        /// <summary>
        /// SeedProperty puts number n at longitude -89.651 + (n − 1201) / 6 × 0.0005, so 1207 lies
        /// at -89.6505 and 1213 at -89.650, both at latitude 39.781.
        /// </summary>
        const string Maple1207 = "1207 Maple Street, Springfield, IL";
        const string Maple1213 = "1213 Maple Street, Springfield, IL";

        /// <summary>
        /// From the address page: pick the suggestion, then draw a 43 m by 33 m lot around it.
        /// </summary>
        static string PickAddressAndDrawLot(AppSession session, string typed, string suggestion)
        {
            // Two corners followed by Next must raise the three-or-more alert. After Ok, two more
            // corners close a rectangle around 1213's seeded point, taken in order around its
            // edge: 0.0003° of latitude (about 33 m) by 0.0005° of longitude (about 43 m).
            session.Do("type address " + typed, "tap " + suggestion, "tap Next", "map 39.78115 -89.65025", "map 39.78115 -89.64975");
            Assert.Contains("Please tap 3 or more to draw the boundry of the house", session.Do("tap Next"));
            return session.Do("answer Ok", "map 39.78085 -89.64975", "map 39.78085 -89.65025", "tap Next");
        }

        static string Price(decimal squareFeet, decimal ratePerSquareFoot)
        {
            // For example, 5000 sq ft at 0.008 gives 40, shown as "$40.00"; a midpoint such as
            // 0.125 rounds to 0.13.
            return Math.Round(squareFeet * ratePerSquareFoot, 2, MidpointRounding.AwayFromZero).ToString("$0.00");
        }

        [Fact]
        public void FreeQuotePricesTheDrawnLotAndAServiceLeadsToSignIn()
        {
            using (var session = new AppSession())
            {
                session.Start();
                session.Do("tap Free Quote");
                // Typing a partial address must list the full address as a suggestion.
                Assert.Contains("(" + Maple1213 + ")", session.Do("type address 1213 Map"));
                Assert.Contains("page: WizardCustomerCurrentPricePage", PickAddressAndDrawLot(session, "1213 Map", Maple1213));
                // Enters two current prices, then five yes/no answers; the Yes on the third sets
                // the fence answer, which is checked below.
                session.Do("type $ 45", "tap Next", "type $ 35", "tap Next", "tap No 1", "tap No 2", "tap Yes 3", "tap No 4", "tap No 5");

                string screen = session.Do("tap Save");
                // Records are keyed by the safe address with underscores; Store escapes the commas
                // in the file name.
                var property = session.Server.Store.Load<GbLandProperty>(ZalmeRoServer.Store.Properties, "1213_Maple_Street,_Springfield,_IL");
                // 43 m × 33 m is about 1,419 m², or about 15,270 sq ft, which lies inside this
                // range.
                Assert.InRange(property.job_yard_size.value, 15000m, 15800m);
                Assert.Equal(YesNoAnswerEnum.Yes, property.job_area_fence_by_customer);
                Assert.Contains("(Mowing X " + Price(property.job_yard_size.value, 0.008m) + ")", screen);
                // With no server, a refresh ends with a message.
                session.Server.Stop();
                // With the server stopped, a refresh must show the alert; after Ok, tapping a
                // service while signed out leads to the login page.
                Assert.Contains("alert: Network disconnected", session.Do("pull"));
                Assert.Contains("page: CustomerLoginPage", session.Do("answer Ok", "tap Mowing X"));
            }
        }

        [Fact]
        public void AddedLocationShowsPricesThatANeighboursOrderLowers()
        {
            using (var session = new AppSession())
            {
                // The customer starts with no locations and is saved as the phone's login.
                session.SeedCustomer("ann@example.com");
                session.Start();
                session.Do("tap Add NEW LOCATION");
                Assert.Contains("page: LocationInfoEditDetailsPage", PickAddressAndDrawLot(session, "1213 Map", Maple1213));
                string screen = session.Do("tap Save");
                Assert.Contains("(" + Maple1213 + ")", screen);
                decimal area = session.Server.Store.Load<GbLandProperty>(ZalmeRoServer.Store.Properties, "1213_Maple_Street,_Springfield,_IL").job_yard_size.value;
                Assert.Contains("(Mowing X " + Price(area, 0.008m) + ")", screen);

                // Another customer's property and Requested job are seeded at 1207, 43 m away,
                // straight into the store; a pull reloads prices.
                session.SeedProperty(Maple1207);
                session.SeedJob("bob@example.com", Maple1207, EnumJobServiceType.Mowing_X, EnumJobStatusType.Requested);
                // Two orders nearby (the neighbour's and this one) take 4% off.
                Assert.Contains("(Mowing X " + Price(area, 0.008m * 0.96m) + ")", session.Do("pull"));

                session.Do("tap Add NEW LOCATION", "type address 1213 Map", "tap " + Maple1213);
                // Picking an address already in the customer's list is refused at Next.
                Assert.Contains("You already have the address in your list", session.Do("tap Next"));
            }
        }

        [Fact]
        public void LocationsAreEditedAndRemovedUnlessAnOrderIsPending()
        {
            using (var session = new AppSession())
            {
                session.SeedCustomer("ann@example.com", Maple1207, Maple1213);
                // The Requested job keeps 1213 pending, so deleting that location must be refused.
                GbJobStatus job = session.SeedJob("ann@example.com", Maple1213, EnumJobServiceType.Leaf_Blowing, EnumJobStatusType.Requested);
                session.Start();
                string screen = session.Do("menu", "tap Locations");
                Assert.Contains(Maple1207, screen);
                Assert.Contains(Maple1213, screen);

                // Opens the first location's edit page; Yes on the first question sets the pet
                // answer, checked in the stored record.
                session.Do("tap edit_button 1", "tap Yes 1");
                Assert.Contains("page: LocationInfoListPage", session.Do("tap Save"));
                Assert.Equal(YesNoAnswerEnum.Yes, session.Server.Store.Load<GbLandProperty>(ZalmeRoServer.Store.Properties, "1207_Maple_Street,_Springfield,_IL").job_area_pet_by_customer);

                session.Do("tap edit_button 2", "tap menu_3dots", "answer Yes");
                Assert.Contains("Pending orders exist", session.Do("answer Yes"));

                // Completing the job directly in the store lifts the block, without restarting the
                // app.
                job.job_current_status = EnumJobStatusType.Completed;
                session.Server.Store.Save(ZalmeRoServer.Store.Jobs, job.job_unique_id, job);
                session.Do("answer OK", "tap menu_3dots", "answer Yes");
                screen = session.Do("answer Yes");
                Assert.Contains(Maple1207, screen);
                Assert.DoesNotContain(Maple1213, screen);
                // Close leaves the list, and the deleted address is gone from that screen too.
                Assert.DoesNotContain(Maple1213, session.Do("tap Close"));
            }
        }

        [Fact]
        public void FrontPageCentresOnAnAddressAndTellsWhatIsNotOffered()
        {
            using (var session = new AppSession())
            {
                session.SeedCustomer("ann@example.com", Maple1207);
                // The seeded 5000 sq ft yard at 0.008 gives $40.00 on the first screen.
                Assert.Contains("(Mowing X $40.00)", session.Start());

                // The pin longitude follows from SeedProperty: -89.651 + (1207 − 1201) / 6 ×
                // 0.0005 = -89.6505.
                Assert.Contains("pin: " + Maple1207 + " (39.781,-89.6505)", session.Do("tap " + Maple1207));
                Assert.Contains("toast: Driveway coating is not offered in your area yet.", session.Do("tap Driveway Coating"));
                Assert.Contains("opened: http://www.zalmero.example/", session.Do("tap Website"));

                // Splitting on the request name gives one more part than there are requests, so a
                // larger count after the pull means it asked the server again.
                int quotes = session.ServerLog.Split("GetPriceQuotePlanGroupForLocation").Length;
                Assert.Contains("(Mowing X $40.00)", session.Do("pull"));
                Assert.True(session.ServerLog.Split("GetPriceQuotePlanGroupForLocation").Length > quotes);

                // With no server the load ends with a message, and a later pull loads again.
                session.Server.Stop();
                Assert.Contains("alert: Network disconnected", session.Do("pull"));
                // The server is started again at the same address, so the pull after Ok loads the
                // prices.
                session.Server.Start();
                Assert.Contains("(Mowing X $40.00)", session.Do("answer Ok", "pull"));
            }
        }
    }
}
