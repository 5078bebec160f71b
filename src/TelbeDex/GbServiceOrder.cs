/*
 * Identifies a service order by job type and land property address.
 */
using Com.Fenretix;

namespace TelbeDex
{
    public class GbServiceOrder : FenretixMessageHead
    {
        public EnumJobServiceType jobType;
        public string landPropertySafeAddress = "";
    }
}
