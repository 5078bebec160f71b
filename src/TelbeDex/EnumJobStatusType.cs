using System;


namespace TelbeDex
{
    // Worker Work Job Status Type. (Enum)
    public enum EnumJobStatusType
    {
        /// <summary>
        /// The first member, so it is the default(EnumJobStatusType) value.
        /// </summary>
        Unknown,
		Inactive,
        Requested,
        Assigned,
        Accepted,
        OnTheWay,
        Started,
        Completed,
        Canceled,
    }
}
