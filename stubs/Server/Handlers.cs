// Part of the server stand-in (the real ZalmeRo server can't be had): the message titles for
// accounts, properties, quotes and the kept-as-sent messages. Jobs, the provider side, admin and
// billing are in JobHandlers.cs. Every title works on the records in the Store, with no canned answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Com.Fenretix;
using Newtonsoft.Json;
using TelbeDex;

namespace ZalmeRoServer
{
    public partial class Handlers
    {
        public class Route
        {
            public Type Input;
            public Func<object, string, object> Run;
        }

        public readonly Dictionary<string, Route> Routes = new Dictionary<string, Route>();

        const string PasscodeKey = "one_time_passcode";
        const double NeighborhoodMeters = 400;

        static readonly EnumJobServiceType[] ServiceTypes =
        {
            EnumJobServiceType.Mowing_X, EnumJobServiceType.Lawn_Mowing, EnumJobServiceType.Leaf_Blowing,
            EnumJobServiceType.Snow_Plowing, EnumJobServiceType.Driveway_Coating,
        };

        readonly ServerStandIn _server;
        Store Store { get { return _server.Store; } }

        public Handlers(ServerStandIn server)
        {
            _server = server;

            // Accounts
            On<GbCustomer>("RegisterGbCustomer", (c, s) => Register(Store.Customers, c, () => { c.referral_id = NewReferralId(); c.creditBalanceInDollar = 0; }));
            On<GbProvider>("RegisterGbProvider", (p, s) => Register(Store.Providers, p, () => { foreach (var t in ServiceTypes) p.GetJobTypeQualified(t).jobTypeApproved = false; }));
            On<GbSurveyor>("RegisterGbSurveyor", (p, s) => Register(Store.Surveyors, p, () => { }));
            On<GbCustomer>("ValidateGbCustomer", (c, s) => ValidateCustomer(c));
            On<GbProvider>("ValidateGbProvider", (p, s) => Validate(Store.Providers, p));
            On<GbSurveyor>("ValidateGbSurveyor", (p, s) => Validate(Store.Surveyors, p));
            On<string>("GetGbCustomerById", (id, s) => GetById<GbCustomer>(Store.Customers, id));
            On<string>("GetGbProviderById", (id, s) => GetById<GbProvider>(Store.Providers, id));
            On<string>("GetGbSurveyorById", (id, s) => GetById<GbSurveyor>(Store.Surveyors, id));
            On<GbCustomer>("UpdateGbCustomerProfile", (c, s) => UpdateCustomerProfile(c));
            On<GbProvider>("UpdateGbProviderProfile", (p, s) => UpdateProviderProfile(p));
            On<GbSurveyor>("UpdateGbSurveyorProfile", (p, s) => UpdateSurveyorProfile(p));
            On<string>("RequestPasswordResetByCustomerId", (id, s) => RequestPasswordReset<GbCustomer>(Store.Customers, id));
            On<string>("RequestPasswordResetByProviderId", (id, s) => RequestPasswordReset<GbProvider>(Store.Providers, id));
            On<string>("RequestPasswordResetBySurveyorId", (id, s) => RequestPasswordReset<GbSurveyor>(Store.Surveyors, id));
            On<GbCustomer>("ResetPasswordByCustomerId", (c, s) => ResetPassword(Store.Customers, c, (stored, sent) => stored.password_hash = sent.password_hash));
            On<GbProvider>("ResetPasswordByProviderId", (p, s) => ResetPassword(Store.Providers, p, (stored, sent) => { }));
            On<GbSurveyor>("ResetPasswordBySurveyorId", (p, s) => ResetPassword(Store.Surveyors, p, (stored, sent) => { }));

            // Properties and quotes
            On<GbLandPropertyGroup>("UpdateGbCustomerLandPropertyList", UpdateCustomerLandPropertyList);
            On<string>("GetGbLandPropertyByAddress", (a, s) => Store.Load<GbLandProperty>(Store.Properties, a) ?? Fail(new GbLandProperty(), "No property is recorded at " + a + "."));
            On<GbLandProperty>("UpdateLandProperty", (p, s) => UpdateLandProperty(p));
            On<GbServicePricePlanGroup>("GetPriceQuotePlanGroupForLocation", Quote);

            // Shipped questions
            On<string>("GetFrequentQuestionListByCustomer", (id, s) => ShippedData<GbQuestionAnswerGroup>("frequent_questions.xml"));
            On<string>("GetFrequentQuestionListByProvider", (id, s) => ShippedData<GbQuestionAnswerGroup>("provider_frequent_questions.xml"));
            On<string>("GetNewApplicantQuestionnaire", (id, s) => ShippedData<GbQuestionAnswerGroup>("applicant_questionnaire.xml"));

            // Kept as sent and returned
            On<GbFirebasePushMessage>("UpdateCustomerFirebaseToken", (m, s) => UpdateFirebaseToken("customer", m));
            On<GbFirebasePushMessage>("UpdateProviderFirebaseToken", (m, s) => UpdateFirebaseToken("provider", m));
            On<GbFirebasePushMessage>("AcknowledgeFirebaseMessage", (m, s) => KeepAsSent(Store.Firebase, "ack", m));
            On<User>("PostQuestionToAdmin", (u, s) => KeepAsSent(Store.Questions, "question", u));
            On<GbReferral>("SendReferral", SendReferral);
            On<string>("GetGbDefaultServicePriceRatePlan", (id, s) => ShippedData<GbServicePriceRateRangeTable>("price_rates.xml"));
            // The other registered providers, as the Provider part of their records.
            On<FenretixLocation>("GetProviderList", (l, s) => new ProviderGroup
            {
                providerList = Store.All<GbProvider>(Store.Providers).Where(p => p.user_login != Login(s))
                    .Select(p => JsonConvert.DeserializeObject<Provider>(JsonConvert.SerializeObject(p))).ToList(),
            });
            On<ProviderGroup>("SelectProviderListForWork", (g, s) => { Store.Save(Store.ProviderLists, Login(s), g); return g; });

            RegisterJobTitles();
        }

        void On<T>(string title, Func<T, string, object> run)
        {
            Routes[title] = new Route { Input = typeof(T), Run = (body, sender) => run((T)body, sender ?? "") };
        }

        // ---------------------------------------------------------------- helpers

        static string Login(string email)
        {
            return SystemCrossTools.GetEmailSafeString(email);
        }

        static LocaleString Text(string english)
        {
            return new LocaleString(english, "");
        }

        static T Fail<T>(T reply, string message) where T : FenretixMessageHead
        {
            reply.error_message = Text(message);
            reply.success_message = new LocaleString();
            return reply;
        }

        static T Succeed<T>(T reply, string message) where T : FenretixMessageHead
        {
            reply.error_message = new LocaleString();
            reply.success_message = Text(message);
            return reply;
        }

        /// <summary>
        /// A record is stored without the head of the message that brought it.
        /// </summary>
        static T Plain<T>(T record) where T : FenretixMessageHead
        {
            record.error_message = new LocaleString();
            record.success_message = new LocaleString();
            record.error_code = "";
            record.extra_key = "";
            record.extra_value = "";
            return record;
        }

        static T NoAccount<T>(string message) where T : User, new()
        {
            var reply = Fail(new T(), message);
            reply.user_login = "";
            reply.error_code = HttpPostErrorCode.InvalidLogin.ToString();
            return reply;
        }

        string NewId(string kind, string prefix)
        {
            while (true)
            {
                string id = prefix + "-" + DateTime.Now.ToString("yyyyMMddHHmmss") + "-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(3)).ToLowerInvariant();
                if (!System.IO.File.Exists(Store.PathOf(kind, id))) return id;
            }
        }

        string NewReferralId()
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var taken = new HashSet<string>(Store.All<GbCustomer>(Store.Customers).Select(c => c.referral_id));
            while (true)
            {
                string id = "ZR" + new string(Enumerable.Range(0, 6).Select(i => letters[RandomNumberGenerator.GetInt32(letters.Length)]).ToArray());
                if (!taken.Contains(id)) return id;
            }
        }

        T ShippedData<T>(string name) where T : new()
        {
            string path = _server.DataFile(name);
            return path == null ? new T() : Store.Read<T>(path);
        }

        void Mail(string to, string text)
        {
            _server.Print("MAIL to " + to + ": " + text);
        }

        // ---------------------------------------------------------------- accounts

        object Register<T>(string kind, T sent, Action setUp) where T : User
        {
            string login = Login(sent.user_login != "" ? sent.user_login : sent.email);
            if (login == "") return Fail(sent, "An email address is required.");
            if (Store.Load<T>(kind, login) != null) return Fail(sent, "The email is already registered.");
            sent.user_login = login;
            if (string.IsNullOrEmpty(sent.email)) sent.email = login;
            setUp();
            Store.Save(kind, login, Plain(sent));
            return Succeed(sent, "Your account has been created.");
        }

        object ValidateCustomer(GbCustomer sent)
        {
            string login = Login(sent.user_login);
            var stored = Store.Load<GbCustomer>(Store.Customers, login);
            if (stored == null || string.IsNullOrEmpty(sent.password_hash) || stored.password_hash != sent.password_hash)
                return NoAccount<GbCustomer>("Email or password is incorrect.");
            // A login keeps the device the customer signs in from.
            if (!string.IsNullOrEmpty(sent.device_unique_id)) stored.device_unique_id = sent.device_unique_id;
            if (!string.IsNullOrEmpty(sent.smartphone_os)) stored.smartphone_os = sent.smartphone_os;
            Store.Save(Store.Customers, login, stored);
            return stored;
        }

        /// <summary>
        /// Providers and surveyors have no password hash: the login alone is checked.
        /// </summary>
        object Validate<T>(string kind, T sent) where T : User, new()
        {
            return Store.Load<T>(kind, Login(sent.user_login)) ?? NoAccount<T>("Email or password is incorrect.");
        }

        object GetById<T>(string kind, string id) where T : User, new()
        {
            return Store.Load<T>(kind, Login(id)) ?? NoAccount<T>("No account is registered with " + id + ".");
        }

        object UpdateCustomerProfile(GbCustomer sent)
        {
            string login = Login(sent.user_login);
            var stored = Store.Load<GbCustomer>(Store.Customers, login);
            if (stored == null) return NoAccount<GbCustomer>("No account is registered with " + sent.user_login + ".");
            // Profile fields only: never the password, the address list, the referral id or the credit.
            stored.personal_info = sent.personal_info ?? stored.personal_info;
            stored.notification_settings = sent.notification_settings ?? stored.notification_settings;
            stored.friendPhoneNumberList = sent.friendPhoneNumberList ?? stored.friendPhoneNumberList;
            if (!string.IsNullOrEmpty(sent.device_unique_id)) stored.device_unique_id = sent.device_unique_id;
            if (!string.IsNullOrEmpty(sent.smartphone_os)) stored.smartphone_os = sent.smartphone_os;
            if (!string.IsNullOrEmpty(sent.firebase_token)) stored.firebase_token = sent.firebase_token;
            stored.is_terms_and_conditions_signed |= sent.is_terms_and_conditions_signed;
            Store.Save(Store.Customers, login, stored);
            return Succeed(stored, "Your profile has been updated.");
        }

        object UpdateProviderProfile(GbProvider sent)
        {
            string login = Login(sent.user_login);
            var stored = Store.Load<GbProvider>(Store.Providers, login);
            if (stored == null) return NoAccount<GbProvider>("No account is registered with " + sent.user_login + ".");
            // The sent profile is kept, but job type approvals and ratings stay the admin's.
            foreach (var type in ServiceTypes)
            {
                GbJobTypeQualified mine = stored.GetJobTypeQualified(type), theirs = sent.GetJobTypeQualified(type);
                theirs.jobTypeApproved = mine.jobTypeApproved;
                theirs.jobTypeWorkRating = mine.jobTypeWorkRating;
            }
            sent.user_login = login;
            Store.Save(Store.Providers, login, Plain(sent));
            return Succeed(sent, "Your profile has been updated.");
        }

        object UpdateSurveyorProfile(GbSurveyor sent)
        {
            string login = Login(sent.user_login);
            if (Store.Load<GbSurveyor>(Store.Surveyors, login) == null) return NoAccount<GbSurveyor>("No account is registered with " + sent.user_login + ".");
            sent.user_login = login;
            Store.Save(Store.Surveyors, login, Plain(sent));
            return Succeed(sent, "Your profile has been updated.");
        }

        object RequestPasswordReset<T>(string kind, string id) where T : User, new()
        {
            string login = Login(id);
            var stored = Store.Load<T>(kind, login);
            if (stored == null) return NoAccount<T>("No account is registered with " + id + ".");
            string passcode = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
            Store.Save(Store.Passcodes, kind + "_" + login, passcode);
            string to = string.IsNullOrEmpty(stored.email) ? login : stored.email;
            Mail(to, "your one-time passcode is " + passcode);
            // The passcode goes by mail only; the reply names the account and carries no secret.
            return Succeed(new T { user_login = login }, "A passcode was sent to " + to + ".");
        }

        object ResetPassword<T>(string kind, T sent, Action<T, T> setSecret) where T : User, new()
        {
            string login = Login(sent.user_login);
            var stored = Store.Load<T>(kind, login);
            string kept = Store.Load<string>(Store.Passcodes, kind + "_" + login);
            if (stored == null || kept == null || sent.extra_key != PasscodeKey || sent.extra_value != kept)
                return NoAccount<T>("The one-time passcode is not valid.");
            setSecret(stored, sent);
            Store.Delete(Store.Passcodes, kind + "_" + login);
            Store.Save(kind, login, stored);
            return Succeed(stored, "Your password has been set.");
        }

        // ---------------------------------------------------------------- properties

        object UpdateCustomerLandPropertyList(GbLandPropertyGroup group, string sender)
        {
            var addresses = new List<string>();
            foreach (var property in group.landPropertyList)
            {
                string address = property.location.GetSafeAddress();
                if (address == "") continue;
                Store.Save(Store.Properties, address, Plain(Store.Clone(property)));
                if (!addresses.Contains(address)) addresses.Add(address);
            }
            string login = Login(sender);
            var customer = Store.Load<GbCustomer>(Store.Customers, login);
            if (customer == null) return Fail(group, "No account is registered with " + sender + ".");
            customer.landPropertySafeAddressList = addresses;
            Store.Save(Store.Customers, login, customer);
            return Succeed(group, "Your properties have been saved.");
        }

        object UpdateLandProperty(GbLandProperty property)
        {
            string address = property.location.GetSafeAddress();
            if (address == "") return Fail(property, "The property has no address.");
            Store.Save(Store.Properties, address, Plain(property));
            return Succeed(property, "The property has been saved.");
        }

        Dictionary<string, GbLandProperty> PropertiesByAddress()
        {
            var map = new Dictionary<string, GbLandProperty>();
            foreach (var property in Store.All<GbLandProperty>(Store.Properties))
                map[property.location.GetSafeAddress()] = property;
            return map;
        }

        /// <summary>
        /// Great-circle distance in metres between two properties' positions (haversine).
        /// </summary>
        static double Meters(GbLandProperty a, GbLandProperty b)
        {
            const double R = 6371000, rad = Math.PI / 180;
            double dLat = (b.location.latitude - a.location.latitude) * rad;
            double dLng = (b.location.longitude - a.location.longitude) * rad;
            double h = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                Math.Cos(a.location.latitude * rad) * Math.Cos(b.location.latitude * rad) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return 2 * R * Math.Asin(Math.Min(1, Math.Sqrt(h)));
        }

        bool Near(Dictionary<string, GbLandProperty> properties, string address, GbLandProperty here)
        {
            GbLandProperty there;
            return here != null && properties.TryGetValue(address ?? "", out there) && Meters(here, there) <= NeighborhoodMeters;
        }

        // ---------------------------------------------------------------- quotes

        object Quote(GbServicePricePlanGroup group, string sender)
        {
            string login = Login(sender);
            var customer = Store.Load<GbCustomer>(Store.Customers, login);
            var rates = ShippedData<GbServicePriceRateRangeTable>("price_rates.xml");
            var jobs = Store.All<GbJobStatus>(Store.Jobs);
            var properties = PropertiesByAddress();
            DateTime now = DateTime.Now;

            group.error_message = new LocaleString();
            string code = (group.promotion_code ?? "").Trim();
            decimal promotionRate = 0;
            if (code != "")
            {
                decimal? rate = PromotionRate(code, login);
                if (rate == null)
                {
                    group.error_message = Text("Promotion code " + code + " is not valid.");
                    code = "";
                }
                else
                {
                    promotionRate = rate.Value;
                }
            }

            foreach (var plan in group.servicePricePlanList)
            {
                GbLandProperty property;
                properties.TryGetValue(plan.safeAddress ?? "", out property);
                foreach (var type in ServiceTypes)
                {
                    var rate = rates.servicePriceList.FirstOrDefault(r => r.job_service_type == type.ToString());
                    var price = rate != null ? Store.Clone(rate) : new GbServicePrice
                    {
                        is_service_offered = false,
                        message_popup = type.ToString().Replace("_", " ") + " is not offered in your area yet.",
                    };
                    price.job_service_type = type.ToString();
                    price.area_size = Store.Clone(property != null ? property.GetJobAreaSizeByJobType(type) : new GbValue());
                    price.neighbor_order_counts = jobs.Count(j => j.jobServiceType == type && IsLive(j) &&
                        j.landPropertySafeAddress != plan.safeAddress && Near(properties, j.landPropertySafeAddress, property));
                    var done = jobs.Where(j => j.jobServiceType == type && j.job_current_status == EnumJobStatusType.Completed &&
                        j.landPropertySafeAddress == plan.safeAddress).Select(CompletedTime).ToList();
                    price.days_since_work_done = done.Count == 0 ? 1000 : Math.Max(0, (int)(now - done.Max()).TotalDays);
                    price.order_already_exist = login != "" && jobs.Any(j => j.customer_id == login && j.jobServiceType == type &&
                        j.landPropertySafeAddress == plan.safeAddress && IsLive(j));
                    price.promotion_code = code;
                    price.promotion_discount_rate = new GbValue { value = promotionRate, unit = "rate" };
                    price.customer_referral_credit_total = customer != null ? customer.creditBalanceInDollar : 0;

                    var life = new GbServicePriceLife { quote = price };
                    if (price.order_already_exist)
                        life.CalculateQuoteAfterOrder();
                    else
                        life.CalculateQuote();
                    SetPlanPrice(plan, type, life.quote);
                }
            }
            return group;
        }

        static void SetPlanPrice(GbServicePricePlan plan, EnumJobServiceType type, GbServicePrice price)
        {
            switch (type)
            {
                case EnumJobServiceType.Mowing_X: plan.servicePrice_Mowing_X = price; break;
                case EnumJobServiceType.Lawn_Mowing: plan.servicePrice_Lawn_Mowing = price; break;
                case EnumJobServiceType.Leaf_Blowing: plan.servicePrice_Leaf_Blowing = price; break;
                case EnumJobServiceType.Snow_Plowing: plan.servicePrice_Snow_Plowing = price; break;
                case EnumJobServiceType.Driveway_Coating: plan.servicePrice_Driveway_Coating = price; break;
            }
        }

        /// <summary>
        /// The discount rate of a promotion code: one from promotion_codes.xml, or another
        /// customer's referral id (the app tells friends to enter it as a promotion code). Null
        /// when the code is not valid.
        /// </summary>
        decimal? PromotionRate(string code, string login)
        {
            var table = ShippedData<PromotionCodeTable>("promotion_codes.xml");
            var known = table.promotionCodeList.FirstOrDefault(p => string.Equals(p.code, code, StringComparison.OrdinalIgnoreCase));
            if (known != null) return known.discount_rate;
            bool referral = Store.All<GbCustomer>(Store.Customers).Any(c => c.user_login != login &&
                !string.IsNullOrEmpty(c.referral_id) && string.Equals(c.referral_id, code, StringComparison.OrdinalIgnoreCase));
            return referral ? table.referral_id_discount_rate : (decimal?)null;
        }

        // ---------------------------------------------------------------- kept as sent

        object UpdateFirebaseToken(string who, GbFirebasePushMessage message)
        {
            string login = Login(message.recipient_id);
            if (login == "") return Fail(message, "The message names no recipient.");
            Store.Save(Store.Firebase, who + "_" + login, message);
            if (who == "customer")
            {
                var customer = Store.Load<GbCustomer>(Store.Customers, login);
                if (customer != null)
                {
                    customer.firebase_token = message.recipient_token;
                    Store.Save(Store.Customers, login, customer);
                }
            }
            return message;
        }

        object KeepAsSent<T>(string kind, string prefix, T message)
        {
            Store.Save(kind, NewId(kind, prefix), message);
            return message;
        }

        object SendReferral(GbReferral referral, string sender)
        {
            string login = Login(sender);
            var customer = Store.Load<GbCustomer>(Store.Customers, login);
            if (customer == null) return Fail(referral, "No account is registered with " + sender + ".");
            Store.Save(Store.Referrals, NewId(Store.Referrals, "referral"), referral);
            customer.creditBalanceInDollar += ReferralCredit;
            Store.Save(Store.Customers, login, customer);
            return Succeed(referral, "Thank you! A referral credit of " + ReferralCredit.ToString("$0.00") + " has been added.");
        }

        const decimal ReferralCredit = 10m;
    }

    /// <summary>
    /// promotion_codes.xml: the codes and their discount rates, and the rate a customer gets for
    /// entering another customer's referral id.
    /// </summary>
    public class PromotionCodeTable
    {
        public List<PromotionCode> promotionCodeList = new List<PromotionCode>();
        public decimal referral_id_discount_rate;
    }

    public class PromotionCode
    {
        public string code = "";
        public decimal discount_rate;
        public string description = "";
    }
}
