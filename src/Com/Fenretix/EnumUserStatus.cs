using System.Linq;

namespace Com.Fenretix
{
    public enum EnumUserStatus
    {
        /// <summary>
        /// Only this status may work or receive job orders.
        /// </summary>
        Active,         // User is alive. It it eligible to work or receive job order
        Ineligible,     // User is alive. It is not eligible to work ( Could be very good worker. But not paid ) 
        Disqualified,   // User is removed from earning account
    }
}
