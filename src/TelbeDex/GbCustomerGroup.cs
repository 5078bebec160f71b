/*
 * Carries a customer list and an option string, serving as both request and reply for
 * GetGbCustomerGroupAll.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Com.Fenretix;

namespace TelbeDex
{
    public class GbCustomerGroup : FenretixMessageHead
    {
        public List<GbCustomer> customerList = new List<GbCustomer>();
        public string option = "" ;
        public GbCustomerGroup()
        {

        }

    }


}
