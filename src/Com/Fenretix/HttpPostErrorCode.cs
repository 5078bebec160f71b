using System;
using System.Linq;

namespace Com.Fenretix
{
    /// <summary>
    /// True client/worker exists and has similar Id/Password and their Version are good. 
    /// When InvalidLogin or InvalidVersion happens, Client should reset the record. 
    /// When InvalidMessage happens, Client should reset record in case corruption occurs. But Web/Controller should send retry request.
    /// </summary>
	public enum HttpPostErrorCode
	{
        /// <summary>
        /// Returned only when the login matches and the version is supported.
        /// </summary>
        Success,         // All are good. Id/Password very match and Version is supported.
        Unreachable,     // Web Server is unreachable.
        Timeout,         // The response from server took more than time allocated.
		/// <summary>
		/// On this code the client should reset its stored record.
		/// </summary>
		InvalidLogin,    // No client/worker has that phone number or (phone num, password) 
		/// <summary>
		/// On this code the client should reset its stored record as well.
		/// </summary>
		InvalidVersion,  // Client/Worker version is too old.
		/// <summary>
		/// The client resets in case of corruption, and the web side should send a retry.
		/// </summary>
		InvalidMessage,  // Server main application process has thrown exception.
        Unknown,         // There is something Client/Worker haven't thought about.
	}
}
