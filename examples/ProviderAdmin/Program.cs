// Example: a provider and an admin working the requested jobs through GbProviderInterface and
// GbAdminInterface, against the server named by ZALMERO_SERVER (the server stand-in by default).
// Usage: dotnet run --project examples/ProviderAdmin [provider-email]
using System;
using System.Linq;
using Com.Fenretix;
using TelbeDex;

namespace ProviderAdmin
{
    public static class Program
    {
        /// <summary>
        /// Picks the text to print in three steps: a failed exchange prints its error_message; a
        /// reply whose message head carries a non-empty English error prints that with "error: " in
        /// front; anything else is passed to show. So show only sees replies that arrived and that
        /// carry no error text.
        /// </summary>
        static void Print<T>(string call, ObjectResult<T> result, Func<T, string> show)
        {
            string reply = result.error_code != HttpPostErrorCode.Success ? result.error_message
                : result.value is FenretixMessageHead head && head.error_message.english != "" ? "error: " + head.error_message.english
                : show(result.value);
            Console.WriteLine(call + ": " + result.error_code + ", " + reply);
        }

        public static int Main(string[] args)
        {
            // Must run before any message is sent, because PostFenretixMessage builds every
            // address from the server URL and app name set here.
            FenretixServerInterface.SetServerAddress(ServerInfo.IP_Address, ServerInfo.App_Name);
            string login = SystemCrossTools.GetEmailSafeString(args.Length > 0 ? args[0] : "provider@example.com");
            // Set before either interface is made and before any message goes out.
            FenretixServerInterface.SenderID = login;
            var providerInter = new GbProviderInterface();
            var adminInter = new GbAdminInterface();

            var provider = new GbProvider { user_login = login, email = login };
            provider.personal_info.name_first = "Pat";
            provider.personal_info.name_last = "Green";
            // Marks four job types as both applied for and approved on the local object only; the
            // server sees these flags through the RegisterGbProvider and
            // UpdateGbProviderJobTypeApprove calls below.
            foreach (EnumJobServiceType type in new[] { EnumJobServiceType.Mowing_X, EnumJobServiceType.Lawn_Mowing, EnumJobServiceType.Leaf_Blowing, EnumJobServiceType.Snow_Plowing })
            {
                provider.GetJobTypeQualified(type).jobTypeApply = true;
                provider.GetJobTypeQualified(type).jobTypeApproved = true;
            }
            Print("RegisterGbProvider", providerInter.RegisterGbProvider(provider), p => p.user_login);
            Print("ValidateGbProvider", providerInter.ValidateGbProvider(provider), p => p.user_login);
            // Lists the job types the returned provider is approved for; the null check skips any
            // type for which GetJobTypeQualified returns nothing.
            Print("UpdateGbProviderJobTypeApprove", adminInter.UpdateGbProviderJobTypeApprove(provider), p => "approved for " +
                string.Join(", ", Enum.GetValues<EnumJobServiceType>().Where(t => p.GetJobTypeQualified(t) != null && p.GetJobTypeQualified(t).jobTypeApproved)));
            Print("AssignJobsToProviders", adminInter.AssignJobsToProviders(), c => c.success_message.english);

            var here = new FenretixLocation();
            Print("GetJobToDoListNew", providerInter.GetJobToDoListNew(login, here), g => g.jobStatusList.Count + " job(s)");
            var existing = providerInter.GetJobToDoListExisting(login, here);
            Print("GetJobToDoListExisting", existing, g => g.jobStatusList.Count + " job(s)");
            // Stops with exit code 1 when the list could not be fetched or holds no job, since
            // every later step needs an assigned job.
            if (existing.error_code != HttpPostErrorCode.Success || existing.value.jobStatusList.Count == 0)
            {
                Console.WriteLine("No job assigned to " + login + ": order a service from the app first.");
                return 1;
            }

            GbJobStatus job = existing.value.jobStatusList[0];
            // Turns the underscores of the stored address key back into spaces for display, e.g.
            // "12_Oak_Lane" becomes "12 Oak Lane".
            Console.WriteLine("Working on " + job.jobServiceType + " at " + job.landPropertySafeAddress.Replace("_", " "));
            // One fixed position, reported as the provider's location at every step below.
            var at = new LatLng(39.781, -89.651);
            var result = providerInter.ReportJobAccepted(login, job, at);
            Print("ReportJobAccepted", result, j => j.job_current_status.ToString());
            // Each step goes on with the job the server returned, or with the previous copy when
            // the reply had no value, so a failed step does not stop the ones after it.
            result = providerInter.ReportJobOnTheWay(login, result.value ?? job, at);
            Print("ReportJobOnTheWay", result, j => j.job_current_status.ToString());
            job = result.value ?? job;
            // Before-photo names are built from the job id, e.g. job_unique_id 42 gives
            // "job_42_before_1.jpg". They are added to the team leader's list before
            // ReportJobPrepared so that call carries them.
            job.team_leader.job_before_image_link_list_remote.Add("job_" + job.job_unique_id + "_before_1.jpg");
            job.team_leader.job_before_image_link_list_remote.Add("job_" + job.job_unique_id + "_before_2.jpg");
            result = providerInter.ReportJobPrepared(login, job, at);
            Print("ReportJobPrepared", result, j => j.job_current_status.ToString());
            job = result.value ?? job;
            job.team_leader.job_after_image_link_list_remote.Add("job_" + job.job_unique_id + "_after_1.jpg");
            job.team_leader.job_after_image_link_list_remote.Add("job_" + job.job_unique_id + "_after_2.jpg");
            result = providerInter.ReportJobCompleted(login, job, at);
            Print("ReportJobCompleted", result, j => j.job_current_status + " with " + j.team_leader.job_after_image_link_list_remote.Count + " after-photo(s)");
            Print("StatisticJobs", adminInter.StatisticJobs(), c => c.success_message.english);
            // The exit code follows only ReportJobCompleted; a failed StatisticJobs call is
            // printed but does not change it.
            return result.error_code == HttpPostErrorCode.Success ? 0 : 1;
        }
    }
}
