// Part of the server stand-in (the real ZalmeRo server can't be had): the message titles for jobs,
// the provider side, admin and billing. Billing answers declined unless a test set BillingPaid.
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Fenretix;
using TelbeDex;

namespace ZalmeRoServer
{
    public partial class Handlers
    {
        const string Declined = "Payment declined by the billing stand-in.";

        static readonly EnumJobStatusType[] LiveStates =
        {
            EnumJobStatusType.Requested, EnumJobStatusType.Assigned, EnumJobStatusType.Accepted,
            EnumJobStatusType.OnTheWay, EnumJobStatusType.Started,
        };

        void RegisterJobTitles()
        {
            // Customer side
            On<GbJobStatus>("CreateJobSchedule", CreateOrder);
            On<GbJobStatus>("CreateAutoServiceOrder", CreateOrder);
            On<GbJobStatus>("CancelJobSchedule", CancelOrder);
            On<string>("GetJobStatusListByCustomerId", (id, s) => Group(AllJobs().Where(j => j.customer_id == Login(id) &&
                (IsLive(j) || (j.job_current_status == EnumJobStatusType.Completed && !IsRated(j))))));
            On<string>("GetJobStatusListOfNeighborFriendByCustomerId", (id, s) => NeighborFriendJobs(Login(id)));
            On<string>("GetJobHistoryListByCustomerId", (id, s) => Group(AllJobs().Where(j => j.customer_id == Login(id))));
            On<string>("GetJobHistoryListByProviderId", (id, s) => Group(AllJobs().Where(j => j.team_leader.provider_id == Login(id))));
            On<GbServiceOrder>("GetGbJobStatusByServiceOrder", (o, s) => AllJobs()
                .Where(j => j.jobServiceType == o.jobType && j.landPropertySafeAddress == o.landPropertySafeAddress)
                .OrderByDescending(IsLive).FirstOrDefault() ?? Fail(new GbJobStatus(), "No order of that service is recorded at that address."));
            On<GbJobStatus>("RateTheJob", RateTheJob);

            // Provider side
            On<GbJobStatus>("ReportJobAccepted", (j, s) => Report(j, s, EnumJobStatusType.Accepted));
            On<GbJobStatus>("ReportJobOnTheWay", (j, s) => Report(j, s, EnumJobStatusType.OnTheWay));
            On<GbJobStatus>("ReportJobPrepared", (j, s) => Report(j, s, EnumJobStatusType.Started));
            On<GbJobStatus>("ReportJobCompleted", (j, s) => Report(j, s, EnumJobStatusType.Completed));
            On<GbJobStatus>("ReportJobGiveUp", GiveUp);
            On<GbJobStatus>("ReportJobSafety", (j, s) => KeepAsSent(Store.Safety, "safety", j));
            On<FenretixLocation>("GetJobToDoListNew", (l, s) => Group(AllJobs().Where(j => j.job_current_status == EnumJobStatusType.Requested && j.team_leader.provider_id == "")));
            On<FenretixLocation>("GetJobToDoListExisting", (l, s) => Group(AllJobs().Where(j => j.team_leader.provider_id == Login(s) &&
                j.job_current_status != EnumJobStatusType.Completed && j.job_current_status != EnumJobStatusType.Canceled)));
            On<FenretixLocation>("GetJobToReviewList", (l, s) => Group(AllJobs().Where(j => j.job_current_status == EnumJobStatusType.Completed && !IsRated(j))));
            On<FenretixLocation>("GetNewSiteForEstimateList", (l, s) => new GbLandPropertyGroup
            {
                landPropertyList = Store.All<GbLandProperty>(Store.Properties).Where(p => p.site_estimate_performed_date == DateTime.MinValue).ToList(),
            });

            // Admin
            On<GbAdminCommandToServer>("SendAdminCommandToServer", (c, s) => AdminCommand(c));
            On<GbProviderGroup>("GetGbProviderGroupAll", (g, s) => { g.providerList = Store.All<GbProvider>(Store.Providers); return g; });
            On<GbLandPropertyGroup>("GetGbJobSiteGroupAll", (g, s) => { g.landPropertyList = Store.All<GbLandProperty>(Store.Properties); return g; });
            On<GbJobStatusGroup>("GetGbJobStatusGroupAll", (g, s) => { g.jobStatusList = AllJobs(); return g; });
            On<GbCustomerGroup>("GetGbCustomerGroupAll", (g, s) => { g.customerList = Store.All<GbCustomer>(Store.Customers); return g; });
            On<GbJobStatusGroup>("Admin_GetGbNewOrderStatusList", (g, s) => { g.jobStatusList = AllJobs().Where(j => j.job_current_status == EnumJobStatusType.Requested).ToList(); return g; });
            On<GbProvider>("UpdateGbProviderJobTypeApprove", (p, s) => ApproveJobTypes(p));
            On<GbJobStatus>("Admin_AceeptJobStatusForProvider", (j, s) => AdminAccept(j));
            On<GbJobStatus>("Admin_CloseJobStatusForProvider", (j, s) => AdminClose(j));

            // Billing and cards
            On<CreditCardEntry>("UpdateCreditCardEntryByCustomerId", (e, s) => UpdateCard(e, s));
            On<CreditCardEntry>("GetCreditCardEntryByCustomerId", (e, s) =>
                Store.Load<CreditCardEntry>(Store.Cards, Login(e.customer_id != "" ? e.customer_id : s)) ?? new CreditCardEntry { customer_id = e.customer_id });
            On<CreditCardEntry>("ValidatePaymentMethodByCustomerId", (e, s) => _server.BillingPaid ? Succeed(e, "The payment method is valid.") : Fail(e, Declined));
            On<GbPayment>("MakePaymentByCustomerId", (p, s) => MakePayment(p, Login(s != "" ? s : p.user_id)));
            On<GbInstantPayment>("MakePaymentByAdmin", (p, s) => MakePayment(p.payment, Login(p.payment.user_id != "" ? p.payment.user_id : p.credit_card_entry.customer_id)));
            On<GbPaymentGroup>("PayWagesForProviderList", (g, s) => PayWages(g));
            On<string>("ValidateAccountBalanceByCustomerId", (id, s) => Balance(Login(id != "" ? id : s)));
            On<string>("GetPaymentListByCustomerId", (id, s) => Payments(Login(id)));
            On<string>("GetEarningListByProviderId", (id, s) => Payments(Login(id)));
        }

        // ---------------------------------------------------------------- helpers

        static bool IsLive(GbJobStatus job)
        {
            return LiveStates.Contains(job.job_current_status);
        }

        static bool IsRated(GbJobStatus job)
        {
            return job.team_leader.job_rated_time != DateTime.MinValue;
        }

        static DateTime CompletedTime(GbJobStatus job)
        {
            return job.team_leader.job_completed_time != DateTime.MinValue ? job.team_leader.job_completed_time : job.job_current_status_time;
        }

        /// <summary>
        /// Every job, newest first.
        /// </summary>
        List<GbJobStatus> AllJobs()
        {
            return Store.All<GbJobStatus>(Store.Jobs).OrderByDescending(j => j.record_time).ThenByDescending(j => j.job_unique_id, StringComparer.Ordinal).ToList();
        }

        static GbJobStatusGroup Group(IEnumerable<GbJobStatus> jobs)
        {
            return new GbJobStatusGroup { jobStatusList = jobs.ToList() };
        }

        GbJobStatus LoadJob(GbJobStatus sent)
        {
            return Store.Load<GbJobStatus>(Store.Jobs, sent.job_unique_id);
        }

        void SaveJob(GbJobStatus job)
        {
            Store.Save(Store.Jobs, job.job_unique_id, Plain(job));
        }

        /// <summary>
        /// Once ordered, the customer is counted among the neighbour orders and the quote is
        /// worked out again for the chosen height (CalculateQuoteAfterOrder); the price and the
        /// cost start as that quote.
        /// </summary>
        static void PriceTheOrder(GbServicePriceLife life)
        {
            life.quote.neighbor_order_counts += 1;
            life.CalculateQuoteAfterOrder();
            life.price = Store.Clone(life.quote);
            life.cost = Store.Clone(life.quote);
        }

        /// <summary>
        /// When the work is completed: the final price, with the customer's referral credit, and
        /// the provider's cost. Rating charges that price.
        /// </summary>
        void PriceTheWork(GbJobStatus job)
        {
            var customer = Store.Load<GbCustomer>(Store.Customers, job.customer_id);
            job.price_life.price.customer_referral_credit_total = customer != null ? customer.creditBalanceInDollar : 0;
            job.price_life.CalculatePrice();
            job.price_life.CalculateCost();
        }

        // ---------------------------------------------------------------- customer side

        object CreateOrder(GbJobStatus sent, string sender)
        {
            string login = Login(sender != "" ? sender : sent.customer_id);
            if (Store.Load<GbCustomer>(Store.Customers, login) == null) return Fail(sent, "Please sign in to place an order.");
            if (sent.jobServiceType == EnumJobServiceType.Unknown || string.IsNullOrEmpty(sent.landPropertySafeAddress))
                return Fail(sent, "The order needs a service and an address.");
            if (AllJobs().Any(j => j.customer_id == login && j.jobServiceType == sent.jobServiceType &&
                j.landPropertySafeAddress == sent.landPropertySafeAddress && IsLive(j)))
                return Fail(sent, "You already have this order.");

            DateTime now = DateTime.Now;
            sent.job_unique_id = NewId(Store.Jobs, "job");
            sent.job_completion_id = "";
            sent.customer_id = login;
            sent.job_current_status = EnumJobStatusType.Requested;
            sent.job_service_requested_time = sent.job_current_status_time = sent.record_time = now;
            sent.job_canceled = DateTime.MinValue;
            sent.team_leader = new GbJobStatusForTeamMember();
            sent.price_life = sent.price_life ?? new GbServicePriceLife();
            PriceTheOrder(sent.price_life);
            SaveJob(sent);
            return Succeed(sent, "Your order has been received.");
        }

        object CancelOrder(GbJobStatus sent, string sender)
        {
            var job = LoadJob(sent);
            if (job == null) return Fail(sent, "The order was not found.");
            if (job.customer_id != Login(sender != "" ? sender : sent.customer_id)) return Fail(job, "The order was placed from another account.");
            if (job.job_current_status == EnumJobStatusType.Canceled) return Fail(job, "The order is already canceled.");
            if (job.job_current_status != EnumJobStatusType.Requested && job.job_current_status != EnumJobStatusType.Assigned)
                return Fail(job, "The work has already been accepted and can't be canceled.");
            job.job_current_status = EnumJobStatusType.Canceled;
            job.job_canceled = job.job_current_status_time = DateTime.Now;
            SaveJob(job);
            return Succeed(job, "Your order has been canceled.");
        }

        /// <summary>
        /// Completed jobs of other customers at properties within 400 m of this customer's
        /// properties, or of the customers whose phone numbers are in this customer's friend list.
        /// </summary>
        object NeighborFriendJobs(string login)
        {
            var customer = Store.Load<GbCustomer>(Store.Customers, login);
            if (customer == null) return Fail(new GbJobStatusGroup(), "No account is registered with " + login + ".");
            var properties = PropertiesByAddress();
            var mine = customer.landPropertySafeAddressList.Where(properties.ContainsKey).Select(a => properties[a]).ToList();
            var phones = new HashSet<string>(customer.friendPhoneNumberList.Select(SystemCrossTools.GetPhoneNumberSafeString).Where(p => p != ""));
            var friends = new HashSet<string>(Store.All<GbCustomer>(Store.Customers)
                .Where(c => phones.Contains(SystemCrossTools.GetPhoneNumberSafeString(c.personal_info.phone_number))).Select(c => c.user_login));
            return Group(AllJobs().Where(j => j.job_current_status == EnumJobStatusType.Completed && j.customer_id != login &&
                (friends.Contains(j.customer_id) || mine.Any(p => Near(properties, j.landPropertySafeAddress, p)))));
        }

        object RateTheJob(GbJobStatus sent, string sender)
        {
            var job = LoadJob(sent);
            if (job == null) return Fail(new GbPayment(), "The work was not found.");
            string login = Login(sender != "" ? sender : sent.customer_id);
            if (job.customer_id != login) return Fail(new GbPayment(), "The work was ordered from another account.");
            if (job.job_current_status != EnumJobStatusType.Completed) return Fail(new GbPayment(), "The work is not completed yet.");
            if (IsRated(job)) return Fail(new GbPayment(), "The work has already been rated.");

            DateTime now = DateTime.Now;
            job.team_leader.job_rating = sent.team_leader.job_rating;
            job.team_leader.job_rated_time = now;

            GbServicePriceLife life = job.price_life;
            var customer = Store.Load<GbCustomer>(Store.Customers, login);
            if (customer != null && life.price.referral_credit_applied.value > 0)
            {
                customer.creditBalanceInDollar -= life.price.referral_credit_applied.value;
                Store.Save(Store.Customers, login, customer);
            }
            SaveJob(job);
            RateTheProvider(job);

            string what = job.jobServiceType.ToString().Replace("_", " ") + " at " + job.landPropertySafeAddress.Replace("_", " ") +
                " on " + SystemCrossTools.GetDateUSAString(CompletedTime(job));
            var charge = new GbPayment
            {
                user_id = job.customer_id, type = "charge", amount = life.price.price_in_dollar, job_status_id = job.job_unique_id,
                job_completion_id = job.job_completion_id, landPropertySafeAddress = job.landPropertySafeAddress,
                description = what, details = life.price.finalPriceDescription, record_time = now,
            };
            Store.Save(Store.Payments, "charge_" + job.job_unique_id, charge);
            if (job.team_leader.provider_id != "")
            {
                Store.Save(Store.Payments, "wage_" + job.job_unique_id, new GbPayment
                {
                    user_id = job.team_leader.provider_id, type = "wage", amount = life.cost.price_in_dollar, job_status_id = job.job_unique_id,
                    job_completion_id = job.job_completion_id, landPropertySafeAddress = job.landPropertySafeAddress,
                    description = what, record_time = now,
                });
            }
            return Succeed(charge, "Thank you for rating the work.");
        }

        /// <summary>
        /// The provider's rating for the job's service: the mean of the ratings of that provider's
        /// rated jobs of that service.
        /// </summary>
        void RateTheProvider(GbJobStatus job)
        {
            var provider = Store.Load<GbProvider>(Store.Providers, job.team_leader.provider_id);
            if (provider == null || provider.GetJobTypeQualified(job.jobServiceType) == null) return;
            provider.GetJobTypeQualified(job.jobServiceType).jobTypeWorkRating = AllJobs()
                .Where(j => j.team_leader.provider_id == provider.user_login && j.jobServiceType == job.jobServiceType && IsRated(j))
                .Average(j => (double)j.team_leader.job_rating);
            Store.Save(Store.Providers, provider.user_login, provider);
        }

        // ---------------------------------------------------------------- provider side

        object Report(GbJobStatus sent, string sender, EnumJobStatusType status)
        {
            var job = LoadJob(sent);
            if (job == null) return Fail(sent, "The work was not found.");
            if (job.team_leader.provider_id == "" || job.team_leader.provider_id != Login(sender)) return Fail(sent, "This work is not assigned to you.");
            if (job.job_current_status == EnumJobStatusType.Completed || job.job_current_status == EnumJobStatusType.Canceled)
                return Fail(job, "The work is already " + job.job_current_status.ToString().ToLowerInvariant() + ".");
            SetStatus(job, sent.team_leader ?? new GbJobStatusForTeamMember(), status);
            SaveJob(job);
            return Succeed(job, "The work is now " + status + ".");
        }

        /// <summary>
        /// Sets the job's status and the team leader's time and location for that stage, and keeps
        /// the photos and notes the provider sent.
        /// </summary>
        void SetStatus(GbJobStatus job, GbJobStatusForTeamMember sent, EnumJobStatusType status)
        {
            DateTime now = DateTime.Now;
            GbJobStatusForTeamMember t = job.team_leader;
            job.job_current_status = status;
            job.job_current_status_time = now;
            switch (status)
            {
                case EnumJobStatusType.Accepted: t.job_accepted_time = now; t.job_accepted_location = sent.job_accepted_location ?? new LatLng(); break;
                case EnumJobStatusType.OnTheWay: t.job_ontheway_time = now; t.job_ontheway_location = sent.job_ontheway_location ?? new LatLng(); break;
                case EnumJobStatusType.Started: t.job_started_time = now; t.job_started_location = sent.job_started_location ?? new LatLng(); break;
                case EnumJobStatusType.Completed: t.job_completed_time = now; t.job_completed_location = sent.job_completed_location ?? new LatLng(); PriceTheWork(job); break;
            }
            if (sent.estimated_job_hours > 0) t.estimated_job_hours = sent.estimated_job_hours;
            t.provider_boot_image_file_name = Keep(t.provider_boot_image_file_name, sent.provider_boot_image_file_name);
            t.provider_boot_image_link_remote = Keep(t.provider_boot_image_link_remote, sent.provider_boot_image_link_remote);
            t.provider_sunglasses_image_file_name = Keep(t.provider_sunglasses_image_file_name, sent.provider_sunglasses_image_file_name);
            t.provider_sunglasses_image_link_remote = Keep(t.provider_sunglasses_image_link_remote, sent.provider_sunglasses_image_link_remote);
            t.provider_lawnmower_image_file_name = Keep(t.provider_lawnmower_image_file_name, sent.provider_lawnmower_image_file_name);
            t.provider_lawnmower_image_link_remote = Keep(t.provider_lawnmower_image_link_remote, sent.provider_lawnmower_image_link_remote);
            t.job_before_image_link_list_file_name = Keep(t.job_before_image_link_list_file_name, sent.job_before_image_link_list_file_name);
            t.job_before_image_link_list_remote = Keep(t.job_before_image_link_list_remote, sent.job_before_image_link_list_remote);
            t.job_after_image_link_list_file_name = Keep(t.job_after_image_link_list_file_name, sent.job_after_image_link_list_file_name);
            t.job_after_image_link_list_remote = Keep(t.job_after_image_link_list_remote, sent.job_after_image_link_list_remote);
            t.job_review_image_link_list_file_name = Keep(t.job_review_image_link_list_file_name, sent.job_review_image_link_list_file_name);
            t.job_review_image_link_list_remote = Keep(t.job_review_image_link_list_remote, sent.job_review_image_link_list_remote);
        }

        static string Keep(string kept, string sent)
        {
            return string.IsNullOrEmpty(sent) ? kept : sent;
        }

        static List<string> Keep(List<string> kept, List<string> sent)
        {
            return sent == null || sent.Count == 0 ? kept : sent;
        }

        object GiveUp(GbJobStatus sent, string sender)
        {
            var job = LoadJob(sent);
            string provider = Login(sender);
            if (job == null) return Fail(sent, "The work was not found.");
            if (job.team_leader.provider_id == "" || job.team_leader.provider_id != provider) return Fail(sent, "This work is not assigned to you.");
            if (!IsLive(job)) return Fail(job, "The work is already " + job.job_current_status.ToString().ToLowerInvariant() + ".");
            job.job_current_status = EnumJobStatusType.Requested;
            job.job_current_status_time = DateTime.Now;
            job.team_leader = new GbJobStatusForTeamMember
            {
                rejected_by_provider_id = provider,
                rejected_by_reason = sent.team_leader != null ? sent.team_leader.rejected_by_reason ?? "" : "",
            };
            SaveJob(job);
            return Succeed(job, "The work has been given back.");
        }

        // ---------------------------------------------------------------- admin

        object AdminCommand(GbAdminCommandToServer command)
        {
            var jobs = AllJobs();
            var providers = Store.All<GbProvider>(Store.Providers);
            switch (command.command)
            {
                case "AssignJobsToProviders":
                {
                    int assigned = 0, unassignable = 0;
                    foreach (var job in jobs.Where(j => j.job_current_status == EnumJobStatusType.Requested && j.team_leader.provider_id == "").Reverse())
                    {
                        // An approved provider for the type, the one with the fewest open jobs; one who gave the job up only when no other is approved.
                        var provider = providers.Where(p => p.GetJobTypeQualified(job.jobServiceType) != null && p.GetJobTypeQualified(job.jobServiceType).jobTypeApproved)
                            .OrderBy(p => p.user_login == job.team_leader.rejected_by_provider_id ? 1 : 0)
                            .ThenBy(p => jobs.Count(j => j.team_leader.provider_id == p.user_login && IsLive(j)))
                            .ThenBy(p => p.user_login, StringComparer.Ordinal).FirstOrDefault();
                        if (provider == null) { unassignable++; continue; }
                        job.team_leader.provider_id = provider.user_login;
                        job.team_leader.job_assigned_time = job.job_current_status_time = DateTime.Now;
                        job.job_current_status = EnumJobStatusType.Assigned;
                        SaveJob(job);
                        assigned++;
                    }
                    return Succeed(command, "Assigned " + assigned + " job(s) to providers" +
                        (unassignable > 0 ? "; " + unassignable + " job(s) have no approved provider." : "."));
                }
                case "UnassignJobsFromProviders":
                {
                    int count = 0;
                    foreach (var job in jobs.Where(j => j.job_current_status == EnumJobStatusType.Assigned))
                    {
                        job.job_current_status = EnumJobStatusType.Requested;
                        job.job_current_status_time = DateTime.Now;
                        job.team_leader.provider_id = "";
                        job.team_leader.job_assigned_time = DateTime.MinValue;
                        SaveJob(job);
                        count++;
                    }
                    return Succeed(command, "Unassigned " + count + " job(s) from providers.");
                }
                case "StatisticJobs":
                    return Succeed(command, "Jobs: " + jobs.Count + " (" + string.Join(", ", Enum.GetValues<EnumJobStatusType>()
                        .Where(st => jobs.Any(j => j.job_current_status == st)).Select(st => st + " " + jobs.Count(j => j.job_current_status == st))) + ")");
                case "StatisticProviders":
                    return Succeed(command, "Providers: " + providers.Count + " (approved: " + string.Join(", ", ServiceTypes
                        .Select(t => t + " " + providers.Count(p => p.GetJobTypeQualified(t).jobTypeApproved))) + "; with open jobs: " +
                        providers.Count(p => jobs.Any(j => j.team_leader.provider_id == p.user_login && IsLive(j))) + ")");
                default:
                    return Fail(command, "Unknown admin command " + command.command + ".");
            }
        }

        object ApproveJobTypes(GbProvider sent)
        {
            string login = Login(sent.user_login);
            var stored = Store.Load<GbProvider>(Store.Providers, login);
            if (stored == null) return NoAccount<GbProvider>("No account is registered with " + sent.user_login + ".");
            // The approval only: the ratings come from the customers.
            foreach (var type in ServiceTypes)
                stored.GetJobTypeQualified(type).jobTypeApproved = sent.GetJobTypeQualified(type).jobTypeApproved;
            Store.Save(Store.Providers, login, stored);
            return Succeed(stored, "The job type approvals have been saved.");
        }

        object AdminAccept(GbJobStatus sent)
        {
            var job = LoadJob(sent);
            if (job == null) return Fail(sent, "The work was not found.");
            if (!IsLive(job)) return Fail(job, "The work is already " + job.job_current_status.ToString().ToLowerInvariant() + ".");
            if (job.team_leader.provider_id == "" && sent.team_leader != null && !string.IsNullOrEmpty(sent.team_leader.provider_id))
            {
                job.team_leader.provider_id = Login(sent.team_leader.provider_id);
                job.team_leader.job_assigned_time = DateTime.Now;
            }
            if (job.team_leader.provider_id == "") return Fail(job, "The work has no provider to accept it.");
            SetStatus(job, sent.team_leader ?? new GbJobStatusForTeamMember(), EnumJobStatusType.Accepted);
            SaveJob(job);
            return Succeed(job, "The work has been accepted for " + job.team_leader.provider_id + ".");
        }

        object AdminClose(GbJobStatus sent)
        {
            var job = LoadJob(sent);
            if (job == null) return Fail(sent, "The work was not found.");
            if (!IsLive(job)) return Fail(job, "The work is already " + job.job_current_status.ToString().ToLowerInvariant() + ".");
            SetStatus(job, sent.team_leader ?? new GbJobStatusForTeamMember(), EnumJobStatusType.Completed);
            SaveJob(job);
            return Succeed(job, "The work has been closed as completed.");
        }

        // ---------------------------------------------------------------- billing and cards

        object UpdateCard(CreditCardEntry entry, string sender)
        {
            string login = Login(entry.customer_id != "" ? entry.customer_id : sender);
            if (login == "") return Fail(entry, "The card entry names no customer.");
            entry.customer_id = login;
            Store.Save(Store.Cards, login, Plain(entry));
            return Succeed(entry, "The payment method has been saved.");
        }

        object MakePayment(GbPayment payment, string login)
        {
            // Declined: a payment record that no one paid (no user_id), as the app reads a failure.
            if (!_server.BillingPaid) return Fail(new GbPayment { amount = payment.amount }, Declined);
            if (login == "") return Fail(payment, "The payment names no customer.");
            var paid = Store.Clone(payment);
            paid.user_id = login;
            paid.type = "payment";
            paid.paid_amount = payment.paid_amount > 0 ? payment.paid_amount : payment.amount;
            paid.record_time = DateTime.Now;
            if (string.IsNullOrEmpty(paid.description)) paid.description = "Payment of " + paid.paid_amount.ToString("$0.00");
            Store.Save(Store.Payments, NewId(Store.Payments, "payment"), Plain(paid));
            return Succeed(paid, "Payment has been processed.");
        }

        object PayWages(GbPaymentGroup group)
        {
            if (!_server.BillingPaid) return Fail(group, Declined);
            foreach (var wage in group.paymentList)
            {
                wage.user_id = Login(wage.user_id);
                if (string.IsNullOrEmpty(wage.type)) wage.type = "earning";
                if (wage.paid_amount == 0) wage.paid_amount = wage.amount;
                wage.record_time = DateTime.Now;
                Store.Save(Store.Payments, NewId(Store.Payments, "earning"), Plain(wage));
            }
            return Succeed(group, "Paid " + group.paymentList.Count + " wage(s).");
        }

        /// <summary>
        /// Charges less payments; the description counts the completed jobs whose charges the
        /// payments, oldest first, have not covered.
        /// </summary>
        object Balance(string login)
        {
            var mine = Store.All<GbPayment>(Store.Payments).Where(p => p.user_id == login).OrderBy(p => p.record_time).ToList();
            var charges = mine.Where(p => string.Equals(p.type, "charge", StringComparison.OrdinalIgnoreCase)).ToList();
            decimal paid = mine.Where(p => string.Equals(p.type, "payment", StringComparison.OrdinalIgnoreCase)).Sum(p => p.paid_amount);
            decimal balance = charges.Sum(p => p.amount) - paid;
            int unpaid = 0;
            foreach (var charge in charges)
            {
                if (paid >= charge.amount) paid -= charge.amount;
                else { paid = 0; unpaid++; }
            }
            return new GbPayment
            {
                user_id = login, type = "balance", amount = balance, record_time = DateTime.Now,
                description = balance > 0 ? "Outstanding balance for " + unpaid + " completed job(s)" : "No balance",
                // OrderPage offers to pay a balance whose details say "Overdue".
                details = balance > 0 ? "Overdue" : "",
            };
        }

        object Payments(string login)
        {
            return new GbPaymentGroup
            {
                paymentList = Store.All<GbPayment>(Store.Payments).Where(p => p.user_id == login).OrderByDescending(p => p.record_time).ToList(),
            };
        }
    }
}
