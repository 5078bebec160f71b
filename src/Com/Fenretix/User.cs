/*
 * Account records exchanged with the server. User adds a login, an email and personal details to
 * the message head, so each account object can also carry the server's error or success text.
 * Customer and Provider extend User with the fields each kind of account needs, and ProviderGroup
 * carries many providers in one message.
 */
using System;
using System.Collections.Generic;

namespace Com.Fenretix
{
    public class PersonalInfo
    {
        public string name_first = "";
        public string name_last = "";
        public string phone_number = "";
        public string address_street = "";
        public string address_city = "";
        public string address_state = "";
        public string address_zipcode = "";
        /// <summary>
        /// Stays DateTime.MinValue until a date of birth is set.
        /// </summary>
        public DateTime date_of_birth = DateTime.MinValue;
    }

    public class User : FenretixMessageHead
    {
        /// <summary>
        /// GetEmailSafeString makes this from the email, so it is trimmed and lower case.
        /// </summary>
        public string user_login = "";
        public string email = "";
        public PersonalInfo personal_info = new PersonalInfo();
    }

    public class Customer : User
    {
        public string password_hash = "";
        public string device_unique_id = "";
        public string smartphone_os = "";
        public string firebase_token = "";
        public string referral_id = "";
        public bool is_terms_and_conditions_signed = false;
    }

    public class Provider : User
    {
        public string driver_license_image_link = "";
        public string face_image_link = "";
        public string truck_image_link = "";
        public string truck_license_plate_image_link = "";
        public string truck_license_plate_text = "";
    }

    public class ProviderGroup : FenretixMessageHead
    {
        public List<Provider> providerList = new List<Provider>();
    }
}
