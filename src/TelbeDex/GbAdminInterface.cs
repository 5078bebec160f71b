/*
 * Wraps admin calls to the server. Each method builds or takes a request object, pairs it with a
 * fixed endpoint name and posts it through PostFenretixMessage with a sender id, returning that
 * call's ObjectResult unchanged. The four statistic and assignment methods share the endpoint
 * SendAdminCommandToServer and differ only in the command string. The group fetches send a new,
 * mostly empty group object, sometimes with an option string, and get the same type back. The
 * class keeps no state of its own, and the sender id is read from
 * FenretixServerInterface._sender_id at each call.
 */
using Newtonsoft.Json;

using Xamarin.Forms;
using Com.Fenretix;




namespace TelbeDex
{
    public  class GbAdminInterface : GbServerInterface

    {
 
        /// <summary>
        /// The reply is typed as the same command class that was sent, so callers read the
        /// statistics from a GbAdminCommandToServer.
        /// </summary>
        public virtual ObjectResult<GbAdminCommandToServer> StatisticProviders()
        {
            GbAdminCommandToServer cmd = new GbAdminCommandToServer();
            // Only this string tells the four admin-command methods apart, since all four post to
            // the same endpoint.
            cmd.command = "StatisticProviders";
            string end_point_name = "SendAdminCommandToServer";

            return PostFenretixMessage<GbAdminCommandToServer, GbAdminCommandToServer>(end_point_name, FenretixServerInterface._sender_id, cmd);


        }
        public virtual ObjectResult<GbAdminCommandToServer> StatisticJobs()
        {
            GbAdminCommandToServer cmd = new GbAdminCommandToServer();
            cmd.command = "StatisticJobs";
            string end_point_name = "SendAdminCommandToServer";

            return PostFenretixMessage<GbAdminCommandToServer, GbAdminCommandToServer>(end_point_name, FenretixServerInterface._sender_id, cmd);


        }
        /// <summary>
        /// Posts the UnassignJobsFromProviders command. AssignJobsToProviders below is built the
        /// same way and differs only in the command string.
        /// </summary>
        public virtual ObjectResult<GbAdminCommandToServer> UnassignJobsFromProviders()
        {
            GbAdminCommandToServer cmd = new GbAdminCommandToServer();
            cmd.command = "UnassignJobsFromProviders";
            string end_point_name = "SendAdminCommandToServer";

            return PostFenretixMessage<GbAdminCommandToServer, GbAdminCommandToServer>(end_point_name, FenretixServerInterface._sender_id, cmd);
 
        }
        public virtual ObjectResult<GbAdminCommandToServer> AssignJobsToProviders()
        {
            GbAdminCommandToServer cmd = new GbAdminCommandToServer();
            cmd.command = "AssignJobsToProviders";
            string end_point_name = "SendAdminCommandToServer";

            return PostFenretixMessage<GbAdminCommandToServer, GbAdminCommandToServer>(end_point_name, FenretixServerInterface._sender_id, cmd);

        }
        /// <summary>
        /// The option argument is copied into the request as given, null included, with no check
        /// here.
        /// </summary>
        public virtual ObjectResult< GbProviderGroup> GetGbProviderGroupAll(string option)
        {
            GbProviderGroup cmd = new GbProviderGroup();
            cmd.option = option;
            string end_point_name = "GetGbProviderGroupAll";

            return PostFenretixMessage<GbProviderGroup, GbProviderGroup>(end_point_name, FenretixServerInterface._sender_id, cmd);

        }
        /// <summary>
        /// The request and reply are GbLandPropertyGroup, although the endpoint name speaks of job
        /// sites.
        /// </summary>
        public virtual ObjectResult<GbLandPropertyGroup> GetGbJobSiteGroupAll()
        {
            GbLandPropertyGroup cmd = new GbLandPropertyGroup();
            
            string end_point_name = "GetGbJobSiteGroupAll";

            return PostFenretixMessage<GbLandPropertyGroup, GbLandPropertyGroup>(end_point_name, FenretixServerInterface._sender_id, cmd);

        }

        /// <summary>
        /// A new, empty GbJobStatusGroup is the request, so the caller sends no filter.
        /// </summary>
        public virtual ObjectResult<GbJobStatusGroup> GetGbJobStatusGroupAll()
        {

            GbJobStatusGroup cmd = new GbJobStatusGroup();

            string end_point_name = "GetGbJobStatusGroupAll";

            return PostFenretixMessage<GbJobStatusGroup, GbJobStatusGroup>(end_point_name, FenretixServerInterface._sender_id, cmd);

        }


        /// <summary>
        /// GbCustomerGroup starts with option set to "", so passing null here replaces that default
        /// with null.
        /// </summary>
        public virtual ObjectResult< GbCustomerGroup> GetGbCustomerGroupAll(string option)
        {
            GbCustomerGroup cmd = new GbCustomerGroup();
            cmd.option = option;
            string end_point_name = "GetGbCustomerGroupAll";

            return PostFenretixMessage<GbCustomerGroup, GbCustomerGroup>(end_point_name, FenretixServerInterface._sender_id, cmd);

        }

        /// <summary>
        /// The caller's GbProvider is posted as the request itself, so whatever fields it holds are
        /// sent as they are.
        /// </summary>
        public virtual ObjectResult<GbProvider> UpdateGbProviderJobTypeApprove(GbProvider provider)
        {
            string end_point_name = "UpdateGbProviderJobTypeApprove";
            return PostFenretixMessage<GbProvider, GbProvider>(end_point_name, FenretixServerInterface._sender_id, provider);

        }


 
        /// <summary>
        /// The whole wage list goes out in one post, and the reply comes back typed as
        /// GbPaymentGroup.
        /// </summary>
        public virtual ObjectResult< GbPaymentGroup> PayWagesForProviderList(GbPaymentGroup providerWagesList)
        {
            string end_point_name = "PayWagesForProviderList";
            return PostFenretixMessage<GbPaymentGroup, GbPaymentGroup>(end_point_name, FenretixServerInterface._sender_id, providerWagesList);
 
        }

        public virtual ObjectResult<GbPayment> MakePaymentByAdmin(GbInstantPayment payment)
        {
            string end_point_name = "MakePaymentByAdmin";

            // The first type argument, GbPayment, matches the ObjectResult returned, and the
            // second, GbInstantPayment, is the request sent. The sender id is the literal "admin"
            // rather than FenretixServerInterface._sender_id as in every other call.
            return PostFenretixMessage<GbPayment, GbInstantPayment>(end_point_name, "admin", payment);

        }
 

        /// <summary>
        /// Uses the same request and reply type as GetGbJobStatusGroupAll but posts to a different
        /// endpoint.
        /// </summary>
        public virtual ObjectResult<GbJobStatusGroup> Admin_GetGbNewOrderStatusList()
        {

            GbJobStatusGroup cmd = new GbJobStatusGroup();

            string end_point_name = "Admin_GetGbNewOrderStatusList";

            return PostFenretixMessage<GbJobStatusGroup, GbJobStatusGroup>(end_point_name, FenretixServerInterface._sender_id, cmd);

        }
  
        /// <summary>
        /// The caller's GbJobStatus is posted as is, and the reply is typed as GbJobStatus.
        /// </summary>
        public virtual  ObjectResult< GbJobStatus> Admin_AceeptJobStatusForProvider(GbJobStatus input)
        {
             

             string end_point_name = "Admin_AceeptJobStatusForProvider";
             return PostFenretixMessage<GbJobStatus, GbJobStatus>(end_point_name, FenretixServerInterface._sender_id, input);
             
        }

        /// <summary>
        /// Built the same way as the accept call above, and differs only in the endpoint name.
        /// </summary>
        public virtual ObjectResult<GbJobStatus> Admin_CloseJobStatusForProvider(GbJobStatus input)
        {
            string end_point_name = "Admin_CloseJobStatusForProvider";
            return PostFenretixMessage<GbJobStatus, GbJobStatus>(end_point_name, FenretixServerInterface._sender_id, input);

        }
 

    }




}
