/*
 * Adds provider and surveyor calls to the shared server interface, plus the push-message type they
 * exchange. As in the base class, each method posts a title equal to its name through
 * PostFenretixMessage and returns the ObjectResult unchanged. The profile calls send _sender_id,
 * while the calls under Functions for Provider send the providerId argument as the sender instead.
 * Four job-report calls first write the caller's position into the job's team_leader, so the job
 * object passed in is changed before it is sent.
 */
using TelbeDex;
using Com.Fenretix;
using System;

namespace TelbeDex
{
    public class GbProviderInterface : GbServerInterface
    {
        #region Provider Related

        /// <summary>
        /// Validate, Register and Update each send the full provider object and expect one back;
        /// only the title tells them apart.
        /// </summary>
        public virtual ObjectResult<GbProvider> ValidateGbProvider(GbProvider provider)
        {
            String messageTitle = "ValidateGbProvider";

            return PostFenretixMessage<GbProvider, GbProvider>(messageTitle, _sender_id, provider);
        }

        public virtual ObjectResult<GbProvider> RegisterGbProvider(GbProvider new_provider)
        {
            String messageTitle = "RegisterGbProvider";

            return PostFenretixMessage<GbProvider, GbProvider>(messageTitle, _sender_id, new_provider);
        }

        /// <summary>
        /// Sends a push message object, which carries the recipient token, and expects one back.
        /// </summary>
        public virtual ObjectResult<GbFirebasePushMessage> UpdateProviderFirebaseToken(GbFirebasePushMessage update)
        {
            String messageTitle = "UpdateProviderFirebaseToken";

            return PostFenretixMessage<GbFirebasePushMessage, GbFirebasePushMessage>(messageTitle, _sender_id, update);
        }

        public virtual ObjectResult<GbProvider> UpdateGbProviderProfile(GbProvider provider)
        {
            String messageTitle = "UpdateGbProviderProfile";

            return PostFenretixMessage<GbProvider, GbProvider>(messageTitle, _sender_id, provider);
        }

        #endregion

        #region Surveyor Related
        /// <summary>
        /// The surveyor account calls mirror the provider ones above, with GbSurveyor as both
        /// payload and response.
        /// </summary>
        public virtual ObjectResult<GbSurveyor> ValidateGbSurveyor(GbSurveyor existing_surveyor)
        {
            String messageTitle = "ValidateGbSurveyor";

            return PostFenretixMessage<GbSurveyor, GbSurveyor>(messageTitle, _sender_id, existing_surveyor);
        }

        public virtual ObjectResult<GbSurveyor> RegisterGbSurveyor(GbSurveyor new_surveyor)
        {
            String messageTitle = "RegisterGbSurveyor";

            return PostFenretixMessage<GbSurveyor, GbSurveyor>(messageTitle, _sender_id, new_surveyor);
        }

        public virtual ObjectResult<GbSurveyor> UpdateGbSurveyorProfile(GbSurveyor update_surveyor)
        {
            String messageTitle = "UpdateGbSurveyorProfile";

            return PostFenretixMessage<GbSurveyor, GbSurveyor>(messageTitle, _sender_id, update_surveyor);
        }
        #endregion

        #region Functions for Provider

        /// <summary>
        /// The list queries send the current location as payload and identify the provider only
        /// through the sender id.
        /// </summary>
        public virtual ObjectResult<GbLandPropertyGroup> GetNewSiteForEstimateList(String providerId, FenretixLocation currentLocation)
        {
            String messageTitle = "GetNewSiteForEstimateList";

            return PostFenretixMessage<GbLandPropertyGroup, FenretixLocation>(messageTitle, providerId, currentLocation);
        }

        public virtual ObjectResult<GbJobStatusGroup> GetJobToReviewList(String providerId, FenretixLocation currentLocation)
        {
            String messageTitle = "GetJobToReviewList";

            return PostFenretixMessage<GbJobStatusGroup, FenretixLocation>(messageTitle, providerId, currentLocation);
        }

        /// <summary>
        /// Returns providers as a ProviderGroup, the same type SelectProviderListForWork sends and
        /// receives.
        /// </summary>
        public virtual ObjectResult<ProviderGroup> GetProviderList(String providerId, FenretixLocation currentLocation)
        {
            String messageTitle = "GetProviderList";

            return PostFenretixMessage<ProviderGroup, FenretixLocation>(messageTitle, providerId, currentLocation);
        }

        public virtual ObjectResult<ProviderGroup> SelectProviderListForWork(String providerId, ProviderGroup selectedProviderList)
        {
            String messageTitle = "SelectProviderListForWork";

            return PostFenretixMessage<ProviderGroup, ProviderGroup>(messageTitle, providerId, selectedProviderList);
        }

        /// <summary>
        /// The Existing and New to-do lists differ only in title; both send the location and expect
        /// a GbJobStatusGroup.
        /// </summary>
        public virtual ObjectResult<GbJobStatusGroup> GetJobToDoListExisting(String providerId, FenretixLocation currentLocation)
        {
            String messageTitle = "GetJobToDoListExisting";

            return PostFenretixMessage<GbJobStatusGroup, FenretixLocation>(messageTitle, providerId, currentLocation);
        }

        public virtual ObjectResult<GbJobStatusGroup> GetJobToDoListNew(String providerId, FenretixLocation currentLocation)
        {
            String messageTitle = "GetJobToDoListNew";

            return PostFenretixMessage<GbJobStatusGroup, FenretixLocation>(messageTitle, providerId, currentLocation);
        }

        /// <summary>
        /// Writes currentLocation into team_leader.job_accepted_location before posting. jobNow and
        /// its team_leader must not be null, and the caller's object keeps the new value after the
        /// call.
        /// </summary>
        public virtual ObjectResult<GbJobStatus> ReportJobAccepted(String providerId, GbJobStatus jobNow, LatLng currentLocation)
        {
            jobNow.team_leader.job_accepted_location = currentLocation;

            String messageTitle = "ReportJobAccepted";

            return PostFenretixMessage<GbJobStatus, GbJobStatus>(messageTitle, providerId, jobNow);
        }

        /// <summary>
        /// Same pattern as above, recording the on-the-way location.
        /// </summary>
        public virtual ObjectResult<GbJobStatus> ReportJobOnTheWay(String providerId, GbJobStatus jobNow, LatLng currentLocation)
        {
            jobNow.team_leader.job_ontheway_location = currentLocation;

            String messageTitle = "ReportJobOnTheWay";

            return PostFenretixMessage<GbJobStatus, GbJobStatus>(messageTitle, providerId, jobNow);
        }

        /// <summary>
        /// The give-up and safety reports send the job as it is, with no location written.
        /// </summary>
        public virtual ObjectResult<GbJobStatus> ReportJobGiveUp(String providerId, GbJobStatus jobNow)
        {
            String messageTitle = "ReportJobGiveUp";

            return PostFenretixMessage<GbJobStatus, GbJobStatus>(messageTitle, providerId, jobNow);
        }

        /// <summary>
        /// Records the position as job_started_location under the Prepared title.
        /// </summary>
        public virtual ObjectResult<GbJobStatus> ReportJobPrepared(String providerId, GbJobStatus jobNow, LatLng currentLocation)
        {
            jobNow.team_leader.job_started_location = currentLocation;

            String messageTitle = "ReportJobPrepared";

            return PostFenretixMessage<GbJobStatus, GbJobStatus>(messageTitle, providerId, jobNow);
        }

        public virtual ObjectResult<GbJobStatus> ReportJobSafety(String providerId, GbJobStatus jobNow)
        {
            String messageTitle = "ReportJobSafety";

            return PostFenretixMessage<GbJobStatus, GbJobStatus>(messageTitle, providerId, jobNow);
        }

        /// <summary>
        /// Writes job_completed_location before posting.
        /// </summary>
        public virtual ObjectResult<GbJobStatus> ReportJobCompleted(String providerId, GbJobStatus jobNow, LatLng currentLocation)
        {
            jobNow.team_leader.job_completed_location = currentLocation;

            String messageTitle = "ReportJobCompleted";

            return PostFenretixMessage<GbJobStatus, GbJobStatus>(messageTitle, providerId, jobNow);
        }

        /// <summary>
        /// Sends providerId as both the sender id and the payload, as
        /// GetFrequentQuestionListByProvider also does.
        /// </summary>
        public virtual ObjectResult<GbQuestionAnswerGroup> GetNewApplicantQuestionnaire(String providerId)
        {
            String messageTitle = "GetNewApplicantQuestionnaire";

            return PostFenretixMessage<GbQuestionAnswerGroup, string>(messageTitle, providerId, providerId);
        }

        public virtual ObjectResult<GbQuestionAnswerGroup> GetFrequentQuestionListByProvider(String providerId)
        {
            String messageTitle = "GetFrequentQuestionListByProvider";

            return PostFenretixMessage<GbQuestionAnswerGroup, string>(messageTitle, providerId, providerId);
        }

        #endregion
    }

    /// <summary>
    /// Push message that travels in both directions. It holds a recipient id and token, a title and
    /// text, and data fields with a tag and a sender id. Every field starts as an empty string.
    /// </summary>
    public class GbFirebasePushMessage : FenretixMessageHead
    {
        // Recipient
        public string recipient_id = "";
        public string recipient_token = "";

        // Notification
        public string title = "";
        public string message = "";

        // Data
        public string message_tag = "";
        public string sender_id = "";
    }
}
