using System;


namespace TelbeDex
{
    // Payment Type Enum
    public enum EnumPaymentType
    {
        /// <summary>
        /// Charge and Wage are for work done; Payment and Earning are for money that can be cashed
        /// out or transferred.
        /// </summary>
        Charge,    // Work has been done which needs charge. ex) get user current position 
        Payment,   // Transferring the amount that can be cashed out/transfered to credit card.
        Earning,   // Worker earned some charges and it is good to cash out.
        Wage,      // Work has been done which needs payment. ex) denying job request 
    }
}
