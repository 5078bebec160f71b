/*
 * Runs ordering in the app against its server and plays the provider's and admin's side by calling
 * the shared library's interfaces at that same server, then checks both the screens and the stored
 * jobs. SeedCustomer, SeedCard and SeedJob write records straight into the store, and the app
 * picks them up on Start or on a pull. ProviderCompletesTheJobs approves a provider for mowing,
 * has the admin assign jobs, and reports each job accepted, prepared and completed with photos, so
 * tests that need a rating page or a neighbour's photos place an order first and call it
 * afterwards. Jobs reads every stored job for the assertions.
 */
using System.Linq;
using Com.Fenretix;
using TelbeDex;
using Xunit;

namespace ZalmeRo.Tests
{
    /// <summary>
    /// Ordering and a job's life, on the phone stand-in against the server stand-in; the provider's
    /// and admin's part through the shared library's calls.
    /// </summary>
    public class OrderTests
    {
        /// <summary>
        /// Two addresses on one street; the neighbour test puts one customer at each.
        /// </summary>
        const string Maple1207 = "1207 Maple Street, Springfield, IL";
        const string Maple1213 = "1213 Maple Street, Springfield, IL";

        /// <summary>
        /// Returns every job in the server's store, so a test calling Single() on it asserts that
        /// exactly one job exists.
        /// </summary>
        static GbJobStatus[] Jobs(AppSession session)
        {
            return session.Server.Store.All<GbJobStatus>(ZalmeRoServer.Store.Jobs).ToArray();
        }

        /// <summary>
        /// A provider approved for mowing takes every requested job to completed, with photos.
        /// </summary>
        static void ProviderCompletesTheJobs(AppSession session)
        {
            // The library interfaces are pointed at this session's server before any of their
            // calls.
            FenretixServerInterface.SetServerAddress(session.Server.BaseUrl, ServerInfo.App_Name);
            var provider = new GbProvider { user_login = "pat@example.com" };
            // Mowing approval is set on the provider before registering, and the admin call then
            // records that approval ahead of AssignJobsToProviders.
            provider.GetJobTypeQualified(EnumJobServiceType.Mowing_X).jobTypeApproved = true;
            var providerInter = new GbProviderInterface();
            providerInter.RegisterGbProvider(provider);
            new GbAdminInterface().UpdateGbProviderJobTypeApprove(provider);
            new GbAdminInterface().AssignJobsToProviders();
            var at = new LatLng(39.781, -89.65);
            // The to-do list is fetched after assignment; each job is reported accepted, prepared
            // and completed in that order, all at one fixed position.
            foreach (GbJobStatus job in providerInter.GetJobToDoListExisting(provider.user_login, new FenretixLocation()).value.jobStatusList)
            {
                providerInter.ReportJobAccepted(provider.user_login, job, at);
                // Photo links are added to the job object before the report that carries them:
                // before photos with Prepared, after photos with Completed, and later pages show
                // them under the server's Images path.
                job.team_leader.job_before_image_link_list_remote.AddRange(new[] { "before_1.jpg", "before_2.jpg" });
                providerInter.ReportJobPrepared(provider.user_login, job, at);
                job.team_leader.job_after_image_link_list_remote.AddRange(new[] { "after_1.jpg", "after_2.jpg" });
                Assert.Equal(EnumJobStatusType.Completed, providerInter.ReportJobCompleted(provider.user_login, job, at).value.job_current_status);
            }
        }

        static string OpenMowingOrder(AppSession session)
        {
            // Tapping Mowing X first asks about lawn height; answering No opens the order page,
            // whose screen text is returned.
            Assert.Contains("Is your lawn taller than 4 inches?", session.Do("tap Mowing X"));
            return session.Do("answer No");
        }

        [Fact]
        public void OrderNeedsACardAndTakesAPromotionCode()
        {
            using (var session = new AppSession())
            {
                session.SeedCustomer("ann@example.com", Maple1207);
                session.Start();
                string screen = OpenMowingOrder(session);
                Assert.Contains(Maple1207, screen);
                // With no neighbour orders the discount is 0%, so Normal costs the full $40.00.
                Assert.Contains("Neighborhood Discount: 0.00%", screen);
                Assert.Contains("(Normal $40.00)", screen);
                // Ordering without a card is stopped with a prompt whose OK leads to the payment
                // page.
                Assert.Contains("Payment method has not been entered", session.Do("tap Normal"));
                Assert.Contains("page: PaymentPage", session.Do("answer OK"));

                // The card is seeded while the payment page is open, and Cancel returns to the
                // order page.
                session.SeedCard("ann@example.com");
                session.Do("tap Cancel");
                session.Do("type Promotion Code BOGUS");
                Assert.Contains("Promotion code BOGUS is not valid.", session.Do("tap Apply"));
                session.Do("answer Ok", "type Promotion Code SPRING10");
                // SPRING10 takes 10% off: $40 × 0.9 = $36.00, and the stored job keeps the rate as
                // 0.1.
                Assert.Contains("(Normal $36.00)", session.Do("tap Apply"));

                screen = session.Do("tap Normal");
                // Placing the order asks about referring neighbours; answering No returns to the
                // front page showing the job as ordered.
                Assert.Contains("alert: New Order", screen);
                Assert.Contains("Would you like to refer to neighbor's and friends' ?", screen);
                Assert.Contains("(Mowing X Ordered)", session.Do("answer No"));
                GbJobStatus job = Jobs(session).Single();
                Assert.Equal(EnumJobStatusType.Requested, job.job_current_status);
                Assert.Equal(0.1m, job.price_life.quote.promotion_discount_rate.value);

                // A second order is opened, and with the server stopped Normal fails with the
                // generic error message.
                session.Do("tap Lawn Mowing");
                session.Server.Stop();
                Assert.Contains("An error occured, please try it again later", session.Do("tap Normal"));
            }
        }

        [Fact]
        public void AnOrderIsCancelledUntilTheWorkIsAccepted()
        {
            using (var session = new AppSession())
            {
                session.SeedCustomer("ann@example.com", Maple1207);
                // A seeded Requested job shows on the front page as ordered, and tapping it opens
                // its status page.
                GbJobStatus job = session.SeedJob("ann@example.com", Maple1207, EnumJobServiceType.Mowing_X, EnumJobStatusType.Requested);
                Assert.Contains("(Mowing X Ordered)", session.Start());
                string screen = session.Do("tap Mowing X");
                Assert.Contains("page: StatusPage", screen);
                Assert.Contains("Requested", screen);

                session.Do("tap menu_3dots", "answer Cancel Order");
                // Cancelling sets the stored job to Canceled, and the front page offers Mowing X
                // at its price again.
                Assert.Contains("(Mowing X $40.00)", session.Do("answer Yes"));
                Assert.Equal(EnumJobStatusType.Canceled, Jobs(session).Single().job_current_status);

                // A second job seeded as Accepted is fetched by pull, and the menu refuses to
                // cancel it.
                job = session.SeedJob("ann@example.com", Maple1207, EnumJobServiceType.Mowing_X, EnumJobStatusType.Accepted);
                session.Do("pull", "tap Mowing X");
                Assert.Contains("Work in in progress, it can't be canceled.", session.Do("tap menu_3dots"));

                // Accepted after the page showed it: the refusal is told on the status page.
                job = session.SeedJob("ann@example.com", Maple1207, EnumJobServiceType.Leaf_Blowing, EnumJobStatusType.Requested);
                session.Do("answer Ok", "tap ic_back", "pull", "tap Leaf Blowing");
                // The job is accepted in the store only after its page is open, so the app lets
                // the cancel go ahead and the refusal comes back in the server's reply, shown on
                // the status page.
                job.job_current_status = EnumJobStatusType.Accepted;
                session.Server.Store.Save(ZalmeRoServer.Store.Jobs, job.job_unique_id, job);
                session.Do("tap menu_3dots", "answer Cancel Order");
                screen = session.Do("answer Yes");
                Assert.Contains("page: StatusPage", screen);
                Assert.Contains("The work has already been accepted and can't be canceled.", screen);
            }
        }

        [Fact]
        public void StatusAndHistoryListTheCustomersJobs()
        {
            using (var session = new AppSession())
            {
                // Two locations, so the status page must list both addresses.
                session.SeedCustomer("ann@example.com", Maple1207, Maple1213);
                session.SeedCard("ann@example.com");
                FenretixServerInterface.SetServerAddress(session.Server.BaseUrl, ServerInfo.App_Name);
                new GbProviderInterface().RegisterGbProvider(new GbProvider { user_login = "pat@example.com" });
                // The provider's Leaf Blowing is rated 3 and 5; the live job shows the mean.
                foreach (var (status, rating) in new[] { (EnumJobStatusType.Completed, 3), (EnumJobStatusType.Completed, 5), (EnumJobStatusType.Assigned, 0) })
                {
                    GbJobStatus job = session.SeedJob("ann@example.com", Maple1213, EnumJobServiceType.Leaf_Blowing, status);
                    // The provider is set and the job saved before the rating is assigned, so
                    // ratings reach the store only through RateTheJob; the Assigned job keeps
                    // rating 0 and is never rated.
                    job.team_leader.provider_id = "pat@example.com";
                    session.Server.Store.Save(ZalmeRoServer.Store.Jobs, job.job_unique_id, job);
                    job.team_leader.job_rating = rating;
                    if (rating > 0) new GbCustomerInterface().RateTheJob("ann@example.com", job);
                }
                session.Start();
                OpenMowingOrder(session);
                // Tall is chosen for this order, and No declines the referral prompt.
                session.Do("tap Tall", "answer No");

                string screen = session.Do("menu", "tap Status");
                Assert.Contains("page: StatusAllPage", screen);
                Assert.Contains(Maple1207, screen);
                Assert.Contains(Maple1213, screen);
                // The two ratings give (3 + 5) / 2 = 4.0.
                Assert.Contains("Rating 4.0", screen);

                session.Do("back", "menu");
                screen = session.Do("tap History");
                Assert.Contains("Mowing_X", screen);
                Assert.Contains("Leaf_Blowing", screen);
                // History names the jobs by their enum names and shows quote and price side by
                // side.
                Assert.Contains("Quote: $44.00 Price: $44.00", screen);

                // With no server, Status tells so and shows no jobs.
                session.Server.Stop();
                session.Do("back", "answer Ok", "menu");
                screen = session.Do("tap Status");
                // When the server is down, Status shows a network alert and lists no addresses.
                Assert.Contains("alert: Network failure", screen);
                Assert.DoesNotContain(Maple1207, screen);
            }
        }

        [Fact]
        public void ProvidersGetTheOtherProvidersTheDefaultRatesAndTheirOwnQuestions()
        {
            using (var session = new AppSession())
            {
                FenretixServerInterface.SetServerAddress(session.Server.BaseUrl, ServerInfo.App_Name);
                var providerInter = new GbProviderInterface();
                foreach (string login in new[] { "pat@example.com", "kim@example.com" })
                    providerInter.RegisterGbProvider(new GbProvider { user_login = login });
                // The list excludes the asking provider, leaving only the other one.
                ProviderGroup others = providerInter.GetProviderList("pat@example.com", new FenretixLocation()).value;
                Assert.Equal("kim@example.com", others.providerList.Single().user_login);
                Assert.Equal("kim@example.com", providerInter.SelectProviderListForWork("pat@example.com", others).value.providerList.Single().user_login);

                GbServicePriceRateRangeTable rates = providerInter.GetGbDefaultServicePriceRatePlan("default").value;
                // The default plan's first area rate for Mowing_X is 0.008, the rate RulesTests
                // uses to get a $40 base on an area of 5000.
                Assert.Equal(0.008m, rates.servicePriceList.Single(r => r.job_service_type == "Mowing_X").area_price_rate_3[0].value);
                Assert.Contains(providerInter.GetFrequentQuestionListByProvider("pat@example.com").value.frquentQuestionList,
                    q => q.question.english == "Can I give up a job?");

                providerInter.RegisterGbSurveyor(new GbSurveyor { user_login = "sue@example.com" });
                // The update is a new object with only the first name set, and the store then
                // holds that name for the registered surveyor.
                var surveyor = new GbSurveyor { user_login = "sue@example.com" };
                surveyor.personal_info.name_first = "Sue";
                Assert.Equal(HttpPostErrorCode.Success, providerInter.UpdateGbSurveyorProfile(surveyor).error_code);
                Assert.Equal("Sue", session.Server.Store.Load<GbSurveyor>(ZalmeRoServer.Store.Surveyors, "sue@example.com").personal_info.name_first);
            }
        }

        [Fact]
        public void CompletedWorkIsRatedAndItsChargeAskedFor()
        {
            using (var session = new AppSession())
            {
                session.SeedCustomer("ann@example.com", Maple1207);
                session.SeedCard("ann@example.com");
                session.Start();
                OpenMowingOrder(session);
                session.Do("tap Normal", "answer No");
                // The order is placed in the app first so the provider has a job to complete.
                ProviderCompletesTheJobs(session);

                // A pull brings up the completed job's rating page with an after photo link and
                // its $40.00 price.
                string screen = session.Do("pull");
                Assert.Contains("page: RateWorkPage", screen);
                Assert.Contains("/Images/after_1.jpg>", screen);
                Assert.Contains("Price: $40.00", screen);
                session.Do("tap o");
                // A rating the server did not get keeps the page.
                session.Server.Stop();
                screen = session.Do("tap Rate The Work");
                Assert.Contains("page: RateWorkPage", screen);
                Assert.Contains("alert: Network failure", screen);
                // With the server back, the retried rating is stored as 5 and the app asks to
                // settle the $40.00 balance.
                session.Server.Start();
                screen = session.Do("answer OK", "tap Rate The Work");
                Assert.Equal(5, Jobs(session).Single().team_leader.job_rating);
                Assert.Contains("Your account has an outstanding balance of $40.00", screen);

                // Paying the balance fails and sends the customer to the payment page.
                Assert.Contains("Payment process failed. Please enter another card", session.Do("answer Yes"));
                Assert.Contains("page: PaymentPage", session.Do("answer Ok"));

                // Back on the front page it asks again, and No keeps the balance.
                Assert.Contains("outstanding balance of $40.00", session.Do("tap Cancel"));
                Assert.Contains("outstanding balance of $40.00", session.Do("answer No"));
                // Declining keeps the balance, and no record of type payment is stored.
                Assert.DoesNotContain(session.Server.Store.All<GbPayment>(ZalmeRoServer.Store.Payments), p => p.type == "payment");
            }
        }

        [Fact]
        public void NeighboursCompletedWorkShowsOnTheOrderPage()
        {
            using (var session = new AppSession())
            {
                // A neighbour's order at the other address is placed and completed first.
                session.SeedCustomer("bob@example.com", Maple1213);
                session.SeedCard("bob@example.com");
                session.Start();
                OpenMowingOrder(session);
                session.Do("tap Normal", "answer No");
                ProviderCompletesTheJobs(session);

                // A second customer is seeded and the app started again, so the order page opens
                // for that customer.
                session.SeedCustomer("ann@example.com", Maple1207);
                session.Start();
                string screen = OpenMowingOrder(session);
                // The order page shows the neighbour's after photo; tapping a photo's full URL
                // opens the neighbour's work page with its before photos.
                Assert.Contains("/Images/after_2.jpg>", screen);
                screen = session.Do("tap " + session.Server.BaseUrl + "/Images/after_1.jpg");
                Assert.Contains("page: NeighborWorkPage", screen);
                Assert.Contains("/Images/before_2.jpg>", screen);
            }
        }
    }
}
