/*
 * Defines the customer-side message types and a request wrapper used to book and manage outdoor
 * service jobs. GbCustomerInterface turns each customer operation into one PostFenretixMessage
 * call, passing a message-type string, a sender id and a payload, and returns the typed
 * ObjectResult. Most data classes derive from FenretixMessageHead and expose public fields that
 * start as empty strings, empty lists, new objects or DateTime.MinValue. GbJobStatus fetches and
 * caches its land property through GbServerInterface on first use. GbLandProperty chooses yard or
 * driveway measurements by service type. The three application records build paired English and
 * Spanish messages listing what is missing.
 */
using System;
using System.Collections.Generic;

using TelbeDex ;
using System.Xml.Serialization;

using Com.Fenretix;

namespace TelbeDex
{
    /// <summary>
    /// Extends Customer with a dollar credit balance, property addresses, current orders, friends'
    /// phone numbers and notification preferences; every collection field starts as an empty list
    /// rather than null.
    /// </summary>
    public class GbCustomer : Customer
    {
        /// <summary>
        /// Decimal keeps cent amounts exact, with no binary floating-point rounding.
        /// </summary>
        public decimal creditBalanceInDollar;

        public List<string> landPropertySafeAddressList = new List<string>();        

        public List<GbServiceOrder> currentOrderList = new List<GbServiceOrder>();        
        public List<string> friendPhoneNumberList = new List<string>();
        /// <summary>
        /// Starts as a new settings object, so a new customer has every notification flag set to
        /// true.
        /// </summary>
        public CustomerNotificationSettings notification_settings = new CustomerNotificationSettings();

    }
    /// <summary>
    /// notification_enabled sits beside the three per-category flags, but no code in this file
    /// combines them; each flag is read on its own.
    /// </summary>
    public class CustomerNotificationSettings
    {
        public bool notification_enabled = true; 
        public bool promotions = true;
        public bool work_progress = true;
        public bool work_completion = true;        
    }
    /// <summary>
    /// Every method is a virtual one-line wrapper, so a subclass can override any single operation.
    /// The generic arguments of PostFenretixMessage are the response type first and the request
    /// type second. GetJobStatusListByCustomerId shows this: it sends a string and gets back a
    /// GbJobStatusGroup.
    /// </summary>
    public class GbCustomerInterface : GbServerInterface
    {
        /// <summary>
        /// The customer object is the payload, so the static FenretixServerInterface._sender_id
        /// fills the sender slot instead of a customer id.
        /// </summary>
        public virtual ObjectResult<GbCustomer> ValidateGbCustomer(GbCustomer existing_consumer)
        {
            string msg_type = "ValidateGbCustomer";

            return PostFenretixMessage<GbCustomer, GbCustomer>(msg_type, FenretixServerInterface._sender_id, existing_consumer);
        }
        /// <summary>
        /// Like validation, registration sends the whole customer as payload under the static
        /// sender id and gets a GbCustomer back.
        /// </summary>
        public virtual ObjectResult<GbCustomer> RegisterGbCustomer(GbCustomer new_consumer)
        {
            string msg_type = "RegisterGbCustomer";
            // server_url is built here but not passed to PostFenretixMessage; the message type
            // alone selects the endpoint.
            string server_url = FenretixServerInterface.server_url + "/" + FenretixServerInterface.app_name_space + "/" + msg_type + ".xml";

            return PostFenretixMessage<GbCustomer, GbCustomer>(msg_type, FenretixServerInterface._sender_id, new_consumer);
        }
        /// <summary>
        /// Sends a GbFirebasePushMessage and gets the same type back.
        /// </summary>
        public virtual ObjectResult<GbFirebasePushMessage> UpdateCustomerFirebaseToken( GbFirebasePushMessage update )
        {
            string msg_type = "UpdateCustomerFirebaseToken";
            string server_url = FenretixServerInterface.server_url + "/" + FenretixServerInterface.app_name_space + "/" + msg_type + ".xml";

            return PostFenretixMessage<GbFirebasePushMessage, GbFirebasePushMessage>(msg_type, FenretixServerInterface._sender_id, update );
        }

        /// <summary>
        /// Uses the static sender id, unlike the job and property methods below, which pass the
        /// caller's customer id as sender.
        /// </summary>
        public virtual ObjectResult<GbCustomer> UpdateGbCustomerProfile(GbCustomer update_consumer)
        {
            string msg_type = "UpdateGbCustomerProfile";

            return PostFenretixMessage<GbCustomer, GbCustomer>(msg_type, FenretixServerInterface._sender_id, update_consumer);
        }

        /// <summary>
        /// The customer id goes in the sender slot and the whole property group is the payload; the
        /// response is a group of the same type.
        /// </summary>
        public virtual ObjectResult<GbLandPropertyGroup> UpdateGbCustomerLandPropertyList( string customerId, GbLandPropertyGroup landPropertyList )
        {
            string msg_type = "UpdateGbCustomerLandPropertyList";
            return PostFenretixMessage<GbLandPropertyGroup, GbLandPropertyGroup>(msg_type, customerId, landPropertyList);
        }
        /// <summary>
        /// The request and response are both GbServicePricePlanGroup, so the quoted plans come back
        /// in the type that carried the location.
        /// </summary>
        public virtual ObjectResult<GbServicePricePlanGroup> GetPriceQuotePlanGroupForLocation( string customer_id, GbServicePricePlanGroup servicePricePlanLocation )
        {
            string msg_type = "GetPriceQuotePlanGroupForLocation";
            return PostFenretixMessage<GbServicePricePlanGroup, GbServicePricePlanGroup>(msg_type, customer_id, servicePricePlanLocation);
        }
        
        /// <summary>
        /// CreateJobSchedule, CreateAutoServiceOrder and CancelJobSchedule share one shape: they
        /// send a GbJobStatus under the customer id and get a GbJobStatus back. Only the message
        /// type tells them apart.
        /// </summary>
        public virtual ObjectResult<GbJobStatus> CreateJobSchedule( string customer_id, GbJobStatus jobSchedule )
        {
            string msg_type = "CreateJobSchedule";
            return PostFenretixMessage<GbJobStatus, GbJobStatus>(msg_type, customer_id, jobSchedule );
        }

        public virtual ObjectResult<GbJobStatus> CreateAutoServiceOrder(string customer_id, GbJobStatus jobSchedule)
        {
            string msg_type = "CreateAutoServiceOrder";
            return PostFenretixMessage<GbJobStatus, GbJobStatus>(msg_type, customer_id, jobSchedule);
        }

        public virtual ObjectResult<GbJobStatus> CancelJobSchedule(string customer_id, GbJobStatus jobStatus)
        {
            string msg_type = "CancelJobSchedule";
            return PostFenretixMessage<GbJobStatus, GbJobStatus>(msg_type, customer_id, jobStatus );
        }

        /// <summary>
        /// The customer id is both sender and payload, because the query needs nothing else; the
        /// result is a GbJobStatusGroup whose jobStatusList holds the jobs.
        /// </summary>
        public virtual ObjectResult<GbJobStatusGroup> GetJobStatusListByCustomerId( String customer_id )
        {
            string msg_type = "GetJobStatusListByCustomerId";
            return PostFenretixMessage<GbJobStatusGroup, string>(msg_type, customer_id, customer_id);          
        }

        /// <summary>
        /// Same request shape as GetJobStatusListByCustomerId; only the message type differs, and
        /// the server decides which jobs count as a neighbor friend's.
        /// </summary>
        public virtual ObjectResult<GbJobStatusGroup> GetJobStatusListOfNeighborFriendByCustomerId(String customer_id)
        {
            string msg_type = "GetJobStatusListOfNeighborFriendByCustomerId";
            return PostFenretixMessage<GbJobStatusGroup, string>(msg_type, customer_id, customer_id);
        }

        /// <summary>
        /// One of the few calls whose response type differs from its request type: it sends the
        /// finished GbJobStatus and gets back a GbPayment.
        /// </summary>
        public virtual ObjectResult<GbPayment> RateTheJob(String customer_id, GbJobStatus jobDone)
        {
            string msg_type = "RateTheJob";
            return PostFenretixMessage<GbPayment, GbJobStatus>(msg_type, customer_id, jobDone);
        }

        public virtual ObjectResult<GbReferral> SendReferral(String customer_id, GbReferral referral)
        {
            string msg_type = "SendReferral";
            return PostFenretixMessage<GbReferral, GbReferral>(msg_type, customer_id, referral );
        }

        /// <summary>
        /// Sends only the customer id string and gets back a GbQuestionAnswerGroup.
        /// </summary>
        public virtual ObjectResult<GbQuestionAnswerGroup> GetFrequentQuestionListByCustomer( string customer_id)
        {
            string msg_type = "GetFrequentQuestionListByCustomer";
            return PostFenretixMessage<GbQuestionAnswerGroup, string>(msg_type, customer_id, customer_id);
        }

        /// <summary>
        /// Builds a new CreditCardEntry that carries only customer_id as the query, because the
        /// call sends and receives that type.
        /// </summary>
        public virtual ObjectResult<CreditCardEntry> GetCreditCardEntryByCustomerId(String customer_id)
        {
            CreditCardEntry input = new CreditCardEntry();
            input.customer_id = customer_id;

            string msg_type = "GetCreditCardEntryByCustomerId";
            return PostFenretixMessage<CreditCardEntry, CreditCardEntry>(msg_type, customer_id, input );
        }

        /// <summary>
        /// Writes customer_id into the caller's input before sending, replacing whatever id it
        /// held. Note that the static sender id, not customer_id, goes in the sender slot here.
        /// </summary>
        public virtual ObjectResult<CreditCardEntry> UpdateCreditCardEntryByCustomerId(String customer_id, CreditCardEntry input)
        {
            input.customer_id = customer_id;

            string msg_type = "UpdateCreditCardEntryByCustomerId";
            return PostFenretixMessage<CreditCardEntry, CreditCardEntry>(msg_type, FenretixServerInterface._sender_id, input);
        }
        /// <summary>
        /// Follows the same pattern as UpdateCreditCardEntryByCustomerId: it stamps customer_id
        /// onto input and sends under the static sender id.
        /// </summary>
        public virtual ObjectResult<CreditCardEntry> ValidatePaymentMethodByCustomerId(String customer_id, CreditCardEntry input)
        {
            input.customer_id = customer_id;

            string msg_type = "ValidatePaymentMethodByCustomerId";
            return PostFenretixMessage<CreditCardEntry, CreditCardEntry>(msg_type, FenretixServerInterface._sender_id, input);
        }
       
        /// <summary>
        /// Unlike the card methods, the customer id is passed as sender and the payment is sent
        /// unchanged.
        /// </summary>
        public virtual ObjectResult<GbPayment> MakePaymentByCustomerId(String customer_id, GbPayment payment)
        {
            string msg_type = "MakePaymentByCustomerId";
            return PostFenretixMessage<GbPayment, GbPayment>(msg_type, customer_id, payment);
        }
    }

    public class GbJobStatusGroup : FenretixMessageHead
    {
        public List<GbJobStatus> jobStatusList = new List<GbJobStatus>();
    }

    /// <summary>
    /// Carries one job's service type, current status, timestamps, price, site address and
    /// team-leader progress. It is also the payload for scheduling, cancelling and rating.
    /// </summary>
    public class GbJobStatus : FenretixMessageHead
    {
        public EnumJobServiceType jobServiceType;        
        public EnumJobStatusType job_current_status;

        /// <summary>
        /// XmlIgnore keeps the cached site out of XML serialization, so a fetched property never
        /// travels with the job message.
        /// </summary>
        [XmlIgnore()]
        private GbLandProperty site_temp;
        /// <summary>
        /// Fetches the site lazily. On the first call it looks up landPropertySafeAddress through a
        /// new GbServerInterface and caches the value only when error_code is Success. A failed
        /// lookup returns null and leaves the cache empty, so the next call tries again. After a
        /// successful fetch the cached site is kept, even if landPropertySafeAddress later changes.
        /// If the server returns Success with a null value, the cache stays null and later calls
        /// fetch again.
        /// </summary>
        public GbLandProperty GetSite()
        {
            if (site_temp == null)
            {
                ObjectResult<GbLandProperty> getSite = new GbServerInterface().GetGbLandPropertyByAddress(landPropertySafeAddress);
                GbLandProperty site = getSite.value;

                if (getSite.error_code == HttpPostErrorCode.Success)
                {
                    site_temp = site;
                }
                else
                {
                    // Resetting to null is what makes the check at the top retry on the next call
                    // instead of keeping a failure.
                    site_temp = null;
                }
            }
            return site_temp;
        }

        public string job_unique_id = "";
        public string job_completion_id = "";

        public string customer_id = "";

        /// <summary>
        /// The DateTime fields start at DateTime.MinValue, which is the unset default for every job
        /// timestamp in this file.
        /// </summary>
        public DateTime job_current_status_time = DateTime.MinValue;
        public DateTime record_time = DateTime.MinValue;        

        public GbServicePriceLife price_life = new GbServicePriceLife();

        public DateTime job_service_requested_time = DateTime.MinValue;   
        public DateTime job_canceled = DateTime.MinValue;

        public string landPropertySafeAddress = "";        

        /// <summary>
        /// Starts as a new object, so code can read team_leader fields without a null check on a
        /// fresh job.
        /// </summary>
        public GbJobStatusForTeamMember team_leader = new GbJobStatusForTeamMember();
    }
    /// <summary>
    /// Records one worker's progress. Each stage (assigned, accepted, on the way, started,
    /// completed) has its own time and LatLng, and the rating has its own time and score.
    /// </summary>
    public class GbJobStatusForTeamMember
    {
        public string provider_id = "";

        public string rejected_by_provider_id = "";
        public string rejected_by_reason = "";

        public DateTime job_assigned_time = DateTime.MinValue;
        public DateTime job_accepted_time = DateTime.MinValue;
        public DateTime job_ontheway_time = DateTime.MinValue;
        public DateTime job_started_time = DateTime.MinValue;
        public DateTime job_completed_time = DateTime.MinValue;

        public DateTime job_rated_time = DateTime.MinValue;
        /// <summary>
        /// The rating starts at 0, and job_rated_time stays at DateTime.MinValue until it is set.
        /// </summary>
        public float job_rating = 0;

        public LatLng job_assigned_location = new LatLng();
        public LatLng job_accepted_location = new LatLng();
        public LatLng job_ontheway_location = new LatLng();
        public LatLng job_started_location = new LatLng();
        public LatLng job_completed_location = new LatLng();

        public double estimated_job_hours = 0;

        public string provider_boot_image_file_name = "";
        public string provider_boot_image_link_remote = "";
        public string provider_sunglasses_image_file_name = "";
        public string provider_sunglasses_image_link_remote = "";
        public string provider_lawnmower_image_file_name = "";
        public string provider_lawnmower_image_link_remote = "";

        // save image path 
        public List<string> job_before_image_link_list_file_name = new List<string>();
        /// <summary>
        /// Each image group has a file-name list and a remote-link list, matching the local and
        /// remote link pair described on PointOnMap.
        /// </summary>
        public List<string> job_before_image_link_list_remote = new List<string>();
        public List<string> job_after_image_link_list_file_name = new List<string>();
        public List<string> job_after_image_link_list_remote = new List<string>();
        public List<string> job_review_image_link_list_file_name = new List<string>();
        public List<string> job_review_image_link_list_remote = new List<string>();
    }

    public class GbLandPropertyGroup : FenretixMessageHead
    {
        public List<GbLandProperty> landPropertyList = new List<GbLandProperty>();
        /// <summary>
        /// Scans the list in order and compares each property's location.GetSafeAddress() with
        /// safeAddress using exact string equality. The first match wins, so with duplicate
        /// addresses later entries are never returned. It returns null for an empty list or when
        /// nothing matches.
        /// </summary>
        public GbLandProperty GetLandProperty(String safeAddress)
        {
            foreach ( GbLandProperty landProperty in landPropertyList )
            {
                if ( landProperty.location.GetSafeAddress() == safeAddress )
                {
                    return landProperty;
                }
            }
            return null;
        }
    }
    /// <summary>
    /// Describes one property: its location, yard and driveway sizes and boundaries, customer and
    /// provider answers about site features, price wishes, and survey records.
    /// </summary>
    public class GbLandProperty : FenretixMessageHead
    {
        /// <summary>
        /// Computed on every read from location rather than stored, so changing location changes
        /// the identity. With only a getter, XmlSerializer does not write it out.
        /// </summary>
        public string guid
        {
            get
            {
                return location.GetSafeAddress();
            }
        }

        public FenretixLocation location = new FenretixLocation();
        public GbValue job_yard_size = new GbValue();
        public GbValue job_driveway_size = new GbValue();

        /// <summary>
        /// Customer and provider answers are kept separately for each of the five features (fence,
        /// hills, pet, sprinklers, pool), so both can be held for one site.
        /// </summary>
        public YesNoAnswerEnum job_area_fence_by_customer;
        public YesNoAnswerEnum job_area_hills_by_customer;
        public YesNoAnswerEnum job_area_pet_by_customer;
        public YesNoAnswerEnum job_area_sprinklers_by_customer;
        public YesNoAnswerEnum job_area_swimmingpool_by_customer;
        public YesNoAnswerEnum job_area_fence_by_provider;
        public YesNoAnswerEnum job_area_hills_by_provider;
        public YesNoAnswerEnum job_area_pet_by_provider;
        public YesNoAnswerEnum job_area_sprinklers_by_provider;
        public YesNoAnswerEnum job_area_swimmingpool_by_provider;

        public string job_area_special_note = "";

        /// <summary>
        /// Both prices are free-text strings, not numbers.
        /// </summary>
        public string customer_current_price = "";
        public string customer_wish_price = "";

        public List<PointOnMap> job_yard_boundary = new List<PointOnMap>();

        public List<PointOnMap> job_driveway_boundary = new List<PointOnMap>();

        /// <summary>
        /// Yard services (Mowing_X, Lawn_Mowing, Leaf_Blowing) check the yard fields, and driveway
        /// services (Snow_Plowing, Driveway_Coating) check the driveway fields. A result of true
        /// needs a nonzero size and more than two boundary points, which is enough for a polygon.
        /// Example: yard size 1200 with 2 points gives false, and with 3 points gives true. Any
        /// other service type returns false.
        /// </summary>
        public bool IsJobAreaSizeEstimatedByMap(EnumJobServiceType serviceType)
        {
            if (( serviceType == EnumJobServiceType.Mowing_X ) ||
                ( serviceType == EnumJobServiceType.Lawn_Mowing ) ||
                ( serviceType == EnumJobServiceType.Leaf_Blowing ) )
            {
                if (( job_yard_size.value != 0 ) && ( job_yard_boundary.Count > 2 ))
                {
                    return true;
                }
                return false;
            }
            else if (( serviceType == EnumJobServiceType.Snow_Plowing ) ||
                     ( serviceType == EnumJobServiceType.Driveway_Coating ))
            {
                if (( job_driveway_size.value != 0 ) && ( job_driveway_boundary.Count > 2 ))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Uses the same grouping as IsJobAreaSizeEstimatedByMap, so a new service type has to be
        /// added to both. It returns the property's own size field. For an unlisted type it returns
        /// a new GbValue that is not stored on the property.
        /// </summary>
        public GbValue GetJobAreaSizeByJobType(EnumJobServiceType serviceType)
        {
            if ( serviceType == EnumJobServiceType.Mowing_X )
            {
                return job_yard_size;
            }
            else if ( serviceType == EnumJobServiceType.Lawn_Mowing )
            {
                return job_yard_size;            
            }
            else if ( serviceType == EnumJobServiceType.Leaf_Blowing )
            {
                return job_yard_size;
            }
            else if ( serviceType == EnumJobServiceType.Snow_Plowing)
            {
                return job_driveway_size;
            }
            else if ( serviceType == EnumJobServiceType.Driveway_Coating)
            {
                return job_driveway_size;
            }
            return new GbValue();
        }

        /// <summary>
        /// Estimate and survey are recorded separately, each with a date that defaults to
        /// DateTime.MinValue and the id of the provider who did it.
        /// </summary>
        public DateTime site_estimate_performed_date = DateTime.MinValue;
        public String site_estimate_provider_id = "";
        public DateTime site_survey_performed_date = DateTime.MinValue;
        public String site_survey_provider_id = "";

        /// <summary>
        /// Starts at 0.
        /// </summary>
        public double distance_to_job = 0;

    }
    /// <summary>
    /// One boundary vertex. Latitude and longitude default to 0, with optional text and an image
    /// kept as a local and remote pair.
    /// </summary>
    public class PointOnMap
    {
        public double latitude;
        public double longitude;
        public string text = "";
        
        public string image_link = ""; // local, file name to be loaded
        public string image_link_remote = ""; // remote, actual link on the server         
    }

    /// <summary>
    /// The message is a LocaleString, so it carries one text per language; type, tag and httpLink
    /// are plain strings that start empty.
    /// </summary>
    public class GbNotification : FenretixMessageHead
    {
        public LocaleString message = new LocaleString();
        public String type = "";
        public String tag = "";
        public String httpLink = "";
    }

    public class GbPaymentGroup : FenretixMessageHead
    {
        public List<GbPayment> paymentList = new List<GbPayment>();
    }
    /// <summary>
    /// amount and paid_amount are separate decimals, both 0 by default. The ids link a payment to a
    /// job status, a job completion and a property address.
    /// </summary>
    public class GbPayment : FenretixMessageHead
    {
        public String user_id = ""; 
        public String type = ""; 
        public decimal amount; 
        public decimal paid_amount; 
        public bool isAccoutVerified;
        public String job_status_id = ""; 
        public String job_completion_id = ""; 
        public String landPropertySafeAddress = "";
        public String description = "";
        public String method = ""; 
        public String details = "";         
        public DateTime record_time = DateTime.MinValue;
    }

    /// <summary>
    /// Bundles a payment and the card entry used for it into one message, both starting as new
    /// objects.
    /// </summary>
    public class GbInstantPayment : FenretixMessageHead
    {
        public GbPayment payment = new GbPayment();
        public CreditCardEntry credit_card_entry = new CreditCardEntry();
    }

  

    /// <summary>
    /// Wraps a provider list plus a free-form option string, which starts empty.
    /// </summary>
    public class GbProviderGroup : FenretixMessageHead
    {
        public List<GbProvider> providerList = new List<GbProvider>();
        public String option = "";    
    }

    
    /// <summary>
    /// Holds two separate flags for applying and for approval, plus a work rating and an equipment
    /// image link.
    /// </summary>
    public class GbJobTypeQualified
    {
        public bool jobTypeApply;
        public bool jobTypeApproved;
        public double jobTypeWorkRating;
        public String equipment_image_link = "";
    }
    /// <summary>
    /// A provider's subcontractor application: company details, insurance policy, and the requested
    /// and approved expiry dates, which both start at the same fixed default.
    /// </summary>
    public class GbSubcontractor
    {
        public bool applyFor;
        public string my_company_name = "";
        public string my_company_address = "";
        public string my_company_tax_id = "";
        public string insurer_name = "";
        public string plan_name = "";
        public string policy_number = "";
        public DateTime policy_expiration_request = new DateTime(2018, 1, 1);
        public DateTime policy_expiration_approved = new DateTime(2018, 1, 1);
        public string policy_image_link = "";

        /// <summary>
        /// Appends one English and one Spanish line, each ending in CRLF, for every empty company
        /// field. It then adds at most one date line: "expired" when the requested expiry is before
        /// today, otherwise "approval pending" when the approved expiry is before today. A heading
        /// is added only if something was found, so an empty result means no problems. Example:
        /// with only the tax id empty and both dates in the future, the English text is
        /// "Subcontractor:\r\nMy Company Tax ID is empty. \r\n".
        /// </summary>
        public LocaleString CheckFieldStatus()
        {
            LocaleString status = new LocaleString("", "");

            if (my_company_name == "")
            {
                status.english += "My Company Name is empty. \r\n";
                status.spanish += "El nombre de mi compañía está vacío. \r\n";
            }
            if ( my_company_address == "" )
            {
                status.english += "My Company Address is empty. \r\n";
                status.spanish += "La dirección de mi empresa está vacía. \r\n";
            }
            if ( my_company_tax_id == "" )
            {
                status.english += "My Company Tax ID is empty. \r\n";
                status.spanish += "La identificación fiscal de mi empresa está vacía. \r\n";
            }
            
            // DateTime.Today is midnight of the current date, so an expiry on today's date counts
            // as not yet expired.
            if ( policy_expiration_request < DateTime.Today )
            {
                status.english += "Policy has expired on " + SystemCrossTools.GetDateUSAString(policy_expiration_request) + "\r\n";
                status.spanish += "La política ha expirado en " + SystemCrossTools.GetDateUSAString(policy_expiration_request) + " \r\n";
            }
            else if ( policy_expiration_approved < DateTime.Today )
            {
                status.english += "Approval pending... \r\n";
                status.spanish += "Aprobación pendiente... \r\n";
            }            

            // Only the English text is tested. This works because every branch above appends to
            // both languages together.
            if (status.english != "" )
            {
                status.english = "Subcontractor:\r\n" + status.english;
                status.spanish = "Subcontratista:\r\n" + status.spanish;
            }
            return status;
        }
        /// <summary>
        /// It is declared without override, so it runs only through a reference typed as
        /// GbSubcontractor; a call made through object uses the default ToString. Dates are
        /// concatenated with their default formatting.
        /// </summary>
        public string ToString()
        {
            string info = "";
            info += "applyFor: " + applyFor.ToString() + "\r\n";
            info += "my_company_name: " + my_company_name + "\r\n";
            info += "my_company_address: " + my_company_address + "\r\n";
            info += "my_company_tax_id: " + my_company_tax_id + "\r\n";
            info += "insurer_name: " + insurer_name + "\r\n";
            info += "plan_name: " + plan_name + "\r\n";
            info += "policy_number: " + policy_number + "\r\n";
            info += "policy_expiration_request: " + policy_expiration_request + "\r\n";
            info += "policy_expiration_approved: " + policy_expiration_approved + "\r\n";            
            info += "policy_image_link " + policy_image_link + "\r\n";

            return info;
        }
    }

    /// <summary>
    /// A part-time application: seven required health-insurance fields and photo links, plus
    /// requested and approved policy expiry dates that both start at the same fixed default.
    /// </summary>
    public class GbParttimeWork
    {
        public bool applyFor;
        public string insurer_name = "";
        public string plan_name = "";
        public string group_number = "";
        public string policy_number = "";
        public string policy_holder_name = "";
        public DateTime policy_expiration_request = new DateTime(2018, 1, 1);
        public DateTime policy_expiration_approved = new DateTime(2018, 1, 1);
        public string card_image_link = "";
        public string waiver_form_image_link = "";

        /// <summary>
        /// Follows the same pattern as GbSubcontractor.CheckFieldStatus. It has seven empty-field
        /// checks, then either an expired line or a pending line, and a "Part-time" heading only
        /// when something was reported.
        /// </summary>
        public LocaleString CheckFieldStatus()
        {
            LocaleString status = new LocaleString("", "");

            if (insurer_name == "")
            {
                status.english += "Health Insurer Company Name is empty. \r\n";
                status.spanish += "El nombre de la compañía de seguros de salud está vacío. \r\n";
            }
            if ( plan_name == "" )
            {
                status.english += "Health Insurance Plan Name is empty. \r\n";
                status.spanish += "El nombre del plan de seguro de salud está vacío. \r\n";
            }
            if ( group_number == "" )
            {
                status.english += "Insurance Group Number is empty. \r\n";
                status.spanish += "El número de grupo de seguros está vacío. \r\n";
            }
            if ( policy_number == "" )
            {
                status.english += "Insurance Policy Number is empty. \r\n";
                status.spanish += "El número de póliza de seguro está vacío. \r\n";
            }
            if (policy_holder_name == "")
            {
                status.english += "Insurance Policy Holder Name is empty. \r\n";
                status.spanish += "El titular del seguro médico está vacío. \r\n";
            }
            if ( card_image_link == "" )
            {
                status.english += "Insurance Card Photo is empty. \r\n";
                status.spanish += "Tarjeta de seguro La foto está vacía. \r\n";
            }
            if ( waiver_form_image_link == "" )
            {
                status.english += "Waiver form signed Photo is empty. \r\n";
                status.spanish += "Forma de renuncia firmada La foto está vacía. \r\n";
            }
            if ( policy_expiration_request < DateTime.Today )
            {
                status.english += "Policy has expired on " + SystemCrossTools.GetDateUSAString(policy_expiration_request) + "\r\n";
                status.spanish += "La política ha expirado en " + SystemCrossTools.GetDateUSAString(policy_expiration_request) + " \r\n";
            }
            else if ( policy_expiration_approved < DateTime.Today )
            {
                status.english += "Approval pending... \r\n";
                status.spanish += "Aprobación pendiente... \r\n";
            }

            if ( status.english != "" )
            {
                status.english = "Part-time:\r\n" + status.english;
                status.spanish = "Medio tiempo:\r\n" + status.spanish;
            }
            return status;
        }
        /// <summary>
        /// As with GbSubcontractor, it is reached only through a GbParttimeWork-typed reference and
        /// lists every field on its own CRLF-ended line.
        /// </summary>
        public string ToString()
        {
            string info = "";

            info += "applyFor: " + applyFor.ToString() + "\r\n";
            info += "insurer_name: " + insurer_name + "\r\n";
            info += "plan_name: " + plan_name + "\r\n";
            info += "group_number: " + group_number + "\r\n";
            info += "policy_number: " + policy_number + "\r\n";
            info += "policy_holder_name: " + policy_holder_name + "\r\n";
            info += "policy_expiration_request: " + policy_expiration_request + "\r\n";
            info += "policy_expiration_approved: " + policy_expiration_approved + "\r\n";            
            info += "card_image_link: " + card_image_link + "\r\n";
            info += "waiver_form_image_link: " + waiver_form_image_link + "\r\n";

            return info;
        }
    }

    /// <summary>
    /// An employee application. Only the daily income answer and the approved expiry date affect
    /// CheckFieldStatus; the job history, truck and equipment answers are never checked.
    /// </summary>
    public class GbEmployee
    {
        public bool applyFor;

        public string yourLastJobName = "";
        public string yourLastJobYears = "";

        public string incomePerDayInDollor = "";        

        public bool hasOwnTruck = false;
        public bool hasOwnEquipment = false;

        public DateTime policy_expiration_request = new DateTime(2018, 1, 1);
        public DateTime policy_expiration_approved = new DateTime(2018, 1, 1);

        public LocaleString CheckFieldStatus()
        {
            LocaleString status = new LocaleString("", "");

            if (incomePerDayInDollor == "")
            {
                status.english += "How much you want to get paid per a day is empty. \r\n";
                status.spanish += "La cantidad que desea que le paguen por día está vacía. \r\n";
            }

            // There is no expired branch here. policy_expiration_request is never tested, so only
            // a past approved date adds the pending line.
            if (policy_expiration_approved < DateTime.Today)
            {
                status.english += "Approval pending... \r\n";
                status.spanish += "Aprobación pendiente... \r\n";
            }

            if (status.english != "")
            {
                status.english = "Employee:\r\n" + status.english;
                status.spanish = "Empleado:\r\n" + status.spanish;
            }
            return status;
        }
        /// <summary>
        /// Prints only applyFor and the two expiry dates, leaving out the job, income and equipment
        /// answers.
        /// </summary>
        public string ToString()
        {
            string info = "";

            info += "applyFor: " + applyFor.ToString() + "\r\n";            
            info += "policy_expiration_request: " + policy_expiration_request + "\r\n";
            info += "policy_expiration_approved: " + policy_expiration_approved + "\r\n";

            return info;
        }
    }

    /// <summary>
    /// A helper's login, name, phone, profession and face image link, all starting as empty
    /// strings.
    /// </summary>
    public class GbProviderhelper
    {
        public string user_login = "";

        public string name_last = "";
        public string name_first = "";
        public string phone_number = "";
        public string profession = "";        
        public string face_image_link = "";
    }
    /// <summary>
    /// Unlike most groups in this file, it does not derive from FenretixMessageHead; it only wraps
    /// a list that starts empty.
    /// </summary>
    public class GbProviderhelperGroup
    {
        public List<GbProviderhelper> providerHelperList = new List<GbProviderhelper>();
    }
}
