/*
 * Holds a service provider's sign-up profile on top of the inherited Provider data. It keeps one
 * GbJobTypeQualified per job type, three worker-arrangement records, and settings for pricing,
 * service area and helpers. CheckFieldStatus reads the inherited personal_info and image-link
 * fields, plus worker_employee, and builds a bilingual list of problems. SetDefaultImageLinkValues
 * fills the image links from user_login and reaches the job-type records through
 * GetJobTypeQualified. GetJobTypeQualified is the only enum-to-field mapping here, so a new job
 * type needs both a field and a branch there.
 */
using System;
using Com.Fenretix;

namespace TelbeDex
{
    public class GbProvider : Provider
    {
        /// <summary>
        /// Each job-type record is created with the object. GetJobTypeQualified returns these same
        /// instances, so edits made through it change this provider.
        /// </summary>
        public GbJobTypeQualified job_type_mower_x = new GbJobTypeQualified();
        public GbJobTypeQualified job_type_lawn_mower = new GbJobTypeQualified();
        public GbJobTypeQualified job_type_leaf_blower = new GbJobTypeQualified();
        public GbJobTypeQualified job_type_snow_plower = new GbJobTypeQualified();
        public GbJobTypeQualified job_type_driveway_coater = new GbJobTypeQualified();

        public int today_working_providers_count = 0;

        /// <summary>
        /// Worker arrangements. CheckFieldStatus reads only worker_employee, while the image-link
        /// setters write into worker_subcontractor and worker_parttime.
        /// </summary>
        public GbEmployee worker_employee = new GbEmployee();
        public GbSubcontractor worker_subcontractor = new GbSubcontractor();
        public GbParttimeWork worker_parttime = new GbParttimeWork();

        /// <summary>
        /// Returns English and Spanish texts that grow in step, one line per failed check, each
        /// ended by a CRLF; an empty English text means every check passed. Only the empty string
        /// counts as missing, since a null field does not compare equal to "".
        /// </summary>
        public LocaleString CheckFieldStatus()
        {
            var fieldStatus = new LocaleString();
            fieldStatus.english = "";
            fieldStatus.spanish = "";

            if (personal_info.name_last == "")
            {
                fieldStatus.english += "Last name is empty. \r\n";
                fieldStatus.spanish += "El apellido está vacío. \r\n";
            }
            if (personal_info.name_first == "")
            {
                fieldStatus.english += "First name is empty. \r\n";
                fieldStatus.spanish += "El primer nombre está vacío. \r\n";
            }
            if (personal_info.phone_number == "")
            {
                fieldStatus.english += "Phone number is empty. \r\n";
                fieldStatus.spanish += "El número de teléfono está vacío. \r\n";
            }
            if (personal_info.address_street == "")
            {
                fieldStatus.english += "Address street is empty. \r\n";
                fieldStatus.spanish += "La calle de la dirección está vacía. \r\n";
            }
            if (personal_info.address_city == "")
            {
                fieldStatus.english += "Address city is empty. \r\n";
                fieldStatus.spanish += "La ciudad de la dirección está vacía. \r\n";
            }
            if (personal_info.address_state == "")
            {
                fieldStatus.english += "Address state is empty. \r\n";
                fieldStatus.spanish += "El estado de la dirección está vacío. \r\n";
            }
            if (personal_info.address_zipcode == "")
            {
                fieldStatus.english += "Address zipcode is empty. \r\n";
                fieldStatus.spanish += "La dirección del código postal está vacía. \r\n";
            }

            if (driver_license_image_link == "")
            {
                fieldStatus.english += "Driver license photo is empty. \r\n";
                fieldStatus.spanish += "La foto de la licencia de conducir está vacía. \r\n";
            }
            if (face_image_link == "")
            {
                fieldStatus.english += "Face photo is empty. \r\n";
                fieldStatus.spanish += "La foto de la cara está vacía. \r\n";
            }

            // The truck fields and the daily rate are checked only when worker_employee.applyFor
            // is set, and the truck fields only if hasOwnTruck is also set.
            if (worker_employee.applyFor)
            {
                if (worker_employee.hasOwnTruck)
                {
                    if (truck_license_plate_text == "")
                    {
                        fieldStatus.english += "Truck license plate number is empty. \r\n";
                        fieldStatus.spanish += "El número de placa de camión está vacío. \r\n";
                    }
                    if (truck_image_link == "")
                    {
                        fieldStatus.english += "Truck Photo is empty. \r\n";
                        fieldStatus.spanish += "La foto del camión está vacía. \r\n";
                    }
                    if (truck_license_plate_image_link == "")
                    {
                        fieldStatus.english += "Truck license plate photo is empty. \r\n";
                        fieldStatus.spanish += "La foto de la placa del camión está vacía. \r\n";
                    }
                }
                if (worker_employee.incomePerDayInDollor == "")
                {
                    fieldStatus.english += "How much you want to get paid per a day is empty. \r\n";
                    fieldStatus.spanish += "La cantidad que desea que le paguen por día está vacía. \r\n";
                }
            }

            // Fails while the 18th birthday is still ahead. If it falls tomorrow the line is
            // added; if it falls today it is not.
            if (personal_info.date_of_birth.AddYears(18) > DateTime.Today)
            {
                fieldStatus.english += "Must be 18 years or older. \r\n";
                fieldStatus.spanish += "Debe tener 18 años o más. \r\n";
            }

            // The header is prefixed once, at the end, and only when something failed, so callers
            // can test the English text for emptiness.
            if (fieldStatus.english != "")
            {
                fieldStatus.english = "Profile:\r\n" + fieldStatus.english;
                fieldStatus.spanish = "Perfil:\r\n" + fieldStatus.spanish;
            }

            return fieldStatus;
        }

        /// <summary>
        /// Builds every path as
        /// provider_&lt;login&gt;/provider_&lt;login&gt;_provider_&lt;kind&gt;.jpg. For a login of
        /// abc, the face photo becomes provider_abc/provider_abc_provider_face.jpg. Links already
        /// set are overwritten.
        /// </summary>
        public void SetDefaultImageLinkValues()
        {
            driver_license_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_driver_license.jpg";
            face_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_face.jpg";

            // The four types used here each map to a field in GetJobTypeQualified, so the returned
            // record is not null. Mowing_X gets no equipment link here.
            GetJobTypeQualified(EnumJobServiceType.Lawn_Mowing).equipment_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_lawn_mower.jpg";
            GetJobTypeQualified(EnumJobServiceType.Leaf_Blowing).equipment_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_leaf_blower.jpg";
            GetJobTypeQualified(EnumJobServiceType.Snow_Plowing).equipment_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_snow_plower.jpg";
            GetJobTypeQualified(EnumJobServiceType.Driveway_Coating).equipment_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_driveway_coater.jpg";

            truck_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_truck.jpg";
            truck_license_plate_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_truck_license.jpg";

            worker_subcontractor.policy_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_liability_policy.jpg";

            worker_parttime.card_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_health_card.jpg";
            worker_parttime.waiver_form_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_waiver_form_signed.jpg";
        }

        /// <summary>
        /// Resets only the subcontractor and part-time document links, using the same paths
        /// SetDefaultImageLinkValues gives them. The profile, equipment and truck links are left as
        /// they are.
        /// </summary>
        public void SetDefaultWorkTypeImageLinkValues()
        {
            worker_subcontractor.policy_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_liability_policy.jpg";

            worker_parttime.card_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_health_card.jpg";
            worker_parttime.waiver_form_image_link =
                "provider_" + user_login + "/provider_" + user_login + "_provider_waiver_form_signed.jpg";
        }

        public bool yourOwnPriceRateEnabled = false;
        public FenretixLocation work_serving_area = new FenretixLocation();
        public GbServicePriceRateRangeTable customServicePriceRateRateRangeTable = new GbServicePriceRateRangeTable();
        public GbProviderhelperGroup providerhelperGroup = new GbProviderhelperGroup();

        public bool isProviderhelperRequested = false;

        /// <summary>
        /// Maps each of the five service types to its own field and returns that instance, not a
        /// copy. Any other value returns null, so callers must check before using the result.
        /// </summary>
        public GbJobTypeQualified GetJobTypeQualified(EnumJobServiceType jobType)
        {
            if (jobType == EnumJobServiceType.Mowing_X)
                return job_type_mower_x;

            if (jobType == EnumJobServiceType.Lawn_Mowing)
                return job_type_lawn_mower;

            if (jobType == EnumJobServiceType.Leaf_Blowing)
                return job_type_leaf_blower;

            if (jobType == EnumJobServiceType.Snow_Plowing)
                return job_type_snow_plower;

            if (jobType == EnumJobServiceType.Driveway_Coating)
                return job_type_driveway_coater;

            // Default
            return null;
        }
    }
}
