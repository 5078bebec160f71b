/*
 * Client-side request calls for shared user, query and account operations. Every method sets a
 * title string equal to its own name and passes it, a sender id and one payload to the inherited
 * PostFenretixMessage. Its first type argument is the expected response and its second the payload
 * type, and the ObjectResult it returns is passed back unchanged. The methods are virtual, and
 * GbProviderInterface builds on this class.
 */
using TelbeDex;
using Com.Fenretix;
using System;

namespace TelbeDex
{
    public class GbServerInterface : FenretixServerInterface
    {
        #region Userr Related

        /// <summary>
        /// Sends the User object and expects a User back.
        /// </summary>
        public virtual ObjectResult<User> PostQuestionToAdmin(User user)
        {
            String messageTitle = "PostQuestionToAdmin";

            return PostFenretixMessage<User, User>(messageTitle, _sender_id, user);
        }

        /// <summary>
        /// Each Request call sends only an id string and gets back the account type; the matching
        /// Reset call sends a whole account object of that type. Customer, provider and surveyor
        /// each have one such pair.
        /// </summary>
        public virtual ObjectResult<GbCustomer> RequestPasswordResetByCustomerId(String id)
        {
            String messageTitle = "RequestPasswordResetByCustomerId";

            return PostFenretixMessage<GbCustomer, string>(messageTitle, _sender_id, id);
        }

        public virtual ObjectResult<GbCustomer> ResetPasswordByCustomerId(GbCustomer user)
        {
            String messageTitle = "ResetPasswordByCustomerId";

            return PostFenretixMessage<GbCustomer, GbCustomer>(messageTitle, _sender_id, user);
        }

        public virtual ObjectResult<GbProvider> RequestPasswordResetByProviderId(String id)
        {
            String messageTitle = "RequestPasswordResetByProviderId";

            return PostFenretixMessage<GbProvider, string>(messageTitle, _sender_id, id);
        }

        public virtual ObjectResult<GbProvider> ResetPasswordByProviderId(GbProvider user)
        {
            String messageTitle = "ResetPasswordByProviderId";

            return PostFenretixMessage<GbProvider, GbProvider>(messageTitle, _sender_id, user);
        }

        public virtual ObjectResult<GbSurveyor> RequestPasswordResetBySurveyorId(String id)
        {
            String messageTitle = "RequestPasswordResetBySurveyorId";

            return PostFenretixMessage<GbSurveyor, string>(messageTitle, _sender_id, id);
        }

        public virtual ObjectResult<GbSurveyor> ResetPasswordBySurveyorId(GbSurveyor user)
        {
            String messageTitle = "ResetPasswordBySurveyorId";

            return PostFenretixMessage<GbSurveyor, GbSurveyor>(messageTitle, _sender_id, user);
        }

        #endregion

        #region Query
        /// <summary>
        /// The id and address lookups send a single string and expect one object of the named type
        /// back.
        /// </summary>
        public virtual ObjectResult<GbCustomer> GetGbCustomerById(String id)
        {
            String messageTitle = "GetGbCustomerById";

            return PostFenretixMessage<GbCustomer, string>(messageTitle, _sender_id, id);
        }

        public virtual ObjectResult<GbProvider> GetGbProviderById(String id)
        {
            String messageTitle = "GetGbProviderById";

            return PostFenretixMessage<GbProvider, string>(messageTitle, _sender_id, id);
        }

        public virtual ObjectResult<GbSurveyor> GetGbSurveyorById(String id)
        {
            String messageTitle = "GetGbSurveyorById";

            return PostFenretixMessage<GbSurveyor, string>(messageTitle, _sender_id, id);
        }

        public virtual ObjectResult<GbLandProperty> GetGbLandPropertyByAddress(String address)
        {
            String messageTitle = "GetGbLandPropertyByAddress";

            return PostFenretixMessage<GbLandProperty, string>(messageTitle, _sender_id, address);
        }

        /// <summary>
        /// Sends a whole GbServiceOrder, which holds a job type and a property address, rather than
        /// an id.
        /// </summary>
        public virtual ObjectResult<GbJobStatus> GetGbJobStatusByServiceOrder(GbServiceOrder serviceOrder)
        {
            String messageTitle = "GetGbJobStatusByServiceOrder";

            return PostFenretixMessage<GbJobStatus, GbServiceOrder>(messageTitle, _sender_id, serviceOrder);
        }

        /// <summary>
        /// Sends an id and expects a GbServicePriceRateRangeTable, the type GbProvider uses for
        /// customServicePriceRateRateRangeTable.
        /// </summary>
        public virtual ObjectResult<GbServicePriceRateRangeTable> GetGbDefaultServicePriceRatePlan(String id)
        {
            String messageTitle = "GetGbDefaultServicePriceRatePlan";

            return PostFenretixMessage<GbServicePriceRateRangeTable, string>(
                messageTitle, _sender_id, id);
        }

        /// <summary>
        /// The acknowledgement goes out as a GbFirebasePushMessage, and one comes back.
        /// </summary>
        public virtual ObjectResult<GbFirebasePushMessage> AcknowledgeFirebaseMessage(GbFirebasePushMessage ack)
        {
            String messageTitle = "AcknowledgeFirebaseMessage";

            return PostFenretixMessage<GbFirebasePushMessage, GbFirebasePushMessage>(
                messageTitle, _sender_id, ack);
        }

        /// <summary>
        /// History and payment lists come back as group objects. The customer and provider variants
        /// differ only in title.
        /// </summary>
        public virtual ObjectResult<GbJobStatusGroup> GetJobHistoryListByCustomerId(String customer_id)
        {
            String messageTitle = "GetJobHistoryListByCustomerId";

            return PostFenretixMessage<GbJobStatusGroup, string>(messageTitle, _sender_id, customer_id);
        }

        public virtual ObjectResult<GbJobStatusGroup> GetJobHistoryListByProviderId(String provider_id)
        {
            String messageTitle = "GetJobHistoryListByProviderId";

            return PostFenretixMessage<GbJobStatusGroup, string>(messageTitle, _sender_id, provider_id);
        }

        public virtual ObjectResult<GbPaymentGroup> GetPaymentListByCustomerId(String customerId)
        {
            String messageTitle = "GetPaymentListByCustomerId";

            return PostFenretixMessage<GbPaymentGroup, string>(messageTitle, _sender_id, customerId);
        }

        public virtual ObjectResult<GbPaymentGroup> GetEarningListByProviderId(String providerId)
        {
            String messageTitle = "GetEarningListByProviderId";

            return PostFenretixMessage<GbPaymentGroup, string>(messageTitle, _sender_id, providerId);
        }

        /// <summary>
        /// Unlike the calls above, the sender id here is the providerId argument, not _sender_id.
        /// </summary>
        public virtual ObjectResult<GbLandProperty> UpdateLandProperty(String providerId, GbLandProperty siteSurvery)
        {
            String messageTitle = "UpdateLandProperty";

            return PostFenretixMessage<GbLandProperty, GbLandProperty>(messageTitle, providerId, siteSurvery);
        }

        /// <summary>
        /// Uses the customer id both as the sender id and as the payload.
        /// </summary>
        public virtual ObjectResult<GbPayment> ValidateAccountBalanceByCustomerId(String customer_id)
        {
            String messageTitle = "ValidateAccountBalanceByCustomerId";

            return PostFenretixMessage<GbPayment, string>(messageTitle, customer_id, customer_id);
        }

        #endregion
    }
}
