/*
 * Keeps app-wide customer data in one lazily created instance: the loaded GbCustomer, a land
 * property group, a job status group, and the names of files and downloads.
 * AddUniqueNewLandProperty keeps two parallel lists in step: safe-address strings on the customer
 * and property objects in landPropertyGroup. In each list it replaces any entry with the same
 * address and inserts before the first larger one. ReadXmlFileOnce loads the customer from a local
 * XML file on first use. When reading fails, it writes an empty customer file and reads it back.
 */
using TelbeDex;
using Com.Fenretix;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace AlvoTec
{
    public class PhoneDataSingletonCustomer
    {
        public GbCustomer customer;
        public GbLandProperty editLandPropertyCopy;
        public Customer signupCustomer;

        #region FOR GET_XML_FROM_SERVER
        string zalmero_customer_file_name = "zalmero_customer.txt";

        public string termsAndConditionsHtmlLink = ServerInfo.IP_Address + "/DownloadHtml/customer_term_conditions.txt";
        public string privacyPolicyHtmlLink = ServerInfo.IP_Address + "/DownloadHtml/privacy_policy.txt";

        public string zalmero_customer_signup_file_name = "zalmero_customer_signup.xml";
        #endregion FOR GET_XML_FROM_SERVER

        public GbLandPropertyGroup landPropertyGroup = new GbLandPropertyGroup();


        // quote job status framework
        public GbJobStatusGroup neighborFriendJobStatusGroup = new GbJobStatusGroup();

        #region INSERT_UPDATE_LandProperty

        /// <summary>
        /// A null site is ignored. The method works through Instance rather than this, which is the
        /// same object because the constructor is private. Example: addresses ["A","C"] plus a site
        /// at "B" becomes ["A","B","C"]. Adding "C" again removes the old "C" first and then
        /// appends the new one at the end.
        /// </summary>
        public void AddUniqueNewLandProperty(GbLandProperty site)
        {
            if (site == null)
            {
                return;
            }

            string s1 = site.location.GetSafeAddress();

            //#1-delete duplicated site -> this site have changed info
            for (int i = 0; i < Instance.customer.landPropertySafeAddressList.Count; i++)
            {
                string s2 = Instance.customer.landPropertySafeAddressList[i];
                if (s1 == s2)
                {
                    Instance.customer.landPropertySafeAddressList.Remove(s2);
                    // Stepping i back re-checks the element that shifted into slot i, so two
                    // matching entries next to each other are both removed.
                    --i;
                }
            }

            for (int i = 0; i < Instance.landPropertyGroup.landPropertyList.Count; i++)
            {
                GbLandProperty s3 = Instance.landPropertyGroup.landPropertyList[i];
                string s4 = s3.location.GetSafeAddress();
                if (s1 == s4)
                {
                    Instance.landPropertyGroup.landPropertyList.Remove(s3);
                    --i;
                }
            }

            //#2-add new site
            bool inserted;
            inserted = false;
            // String.Compare is culture-sensitive. If the list was in ascending order before, it
            // stays in that order after the insert.
            for (int i = 0; i < Instance.customer.landPropertySafeAddressList.Count; i++)
            {
                string s2 = Instance.customer.landPropertySafeAddressList[i];
                string s3 = site.location.GetSafeAddress();
                if (String.Compare(s3, s2) < 0)
                {
                    Instance.customer.landPropertySafeAddressList.Insert(i, s3);
                    inserted = true;
                    break;
                }
            }
            if (!inserted)
            {
                Instance.customer.landPropertySafeAddressList.Add(site.location.GetSafeAddress());
            }


            //Add Sites
            inserted = false;
            // Same ordered insert, applied to the property objects by their safe address, so the
            // two lists line up.
            for (int i = 0; i < Instance.landPropertyGroup.landPropertyList.Count; i++)
            {
                GbLandProperty site1 = Instance.landPropertyGroup.landPropertyList[i];

                string s1_1 = site.location.GetSafeAddress();
                string s2_1 = site1.location.GetSafeAddress();

                if (String.Compare(s1_1, s2_1) < 0)
                {
                    Instance.landPropertyGroup.landPropertyList.Insert(i, site);
                    inserted = true;
                    break;
                }
            }
            if (!inserted)
            {
                Instance.landPropertyGroup.landPropertyList.Add(site);
            }
        }
        #endregion INSERT_UPDATE_LandProperty
        #region GET_XML_FROM_SERVER

        /// <summary>
        /// Returns true without loading anything.
        /// </summary>
        public bool LoadXmlFromServerOnce()
        {
            return true;
        }
        #endregion GET_XML_FROM_SERVER
        #region zalmero_customer_file
        /// <summary>
        /// If a customer is already loaded, returns true without touching the file. If the first
        /// read fails, it writes an empty GbCustomer and reads again. The result of that second
        /// read is what it returns, and the write's own result is overwritten.
        /// </summary>
        public bool ReadXmlFileOnce()
        {
            bool b = customer != null;
            if (customer == null)
            {
                b = ReadXmlFile();
                if (b == false)
                {
                    customer = new GbCustomer();
                    b = WriteXmlFile();
                    b = ReadXmlFile();
                }
            }

            return b;
        }
        protected bool ReadXmlFile()
        {
            // encrypt_file_contents starts false and nothing here sets it, so the file is read
            // synchronously by blocking on Result. If it were true, customer would stay unchanged
            // and only its existing value would decide the result.
            if (encrypt_file_contents == false)
            {
                GbCustomer siteList = XmlDataIO<GbCustomer>.ReadXmlFile(zalmero_customer_file_name).Result;
                customer = siteList;
            }

            if (customer != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// customer write
        /// </summary>
        public bool WriteXmlFile()
        {
            if (encrypt_file_contents == false)
            {
                // Blocks on the asynchronous write and returns its result. When
                // encrypt_file_contents is true, nothing is written and the method returns false.
                return XmlDataIO<GbCustomer>.WriteXmlFile(customer, zalmero_customer_file_name).Result;
            }

            return false;
        }
        bool encrypt_file_contents = false;
       

        #endregion zalmero_customer_file
        #region SingleTonPattern
        /// <summary>
        /// volatile, together with the second null check inside the lock, means a thread sees
        /// either null or a fully constructed instance. Concurrent first calls still create only
        /// one instance.
        /// </summary>
        static volatile PhoneDataSingletonCustomer instance;
        static object syncRoot = new Object();

        private PhoneDataSingletonCustomer() { }

        public static PhoneDataSingletonCustomer Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                            instance = new PhoneDataSingletonCustomer();
                    }
                }
                return instance;
            }
        }
        #endregion SingleTonPattern
    }
}
