/*
 * Asks the platform's IStripeCardRegistration service, through DependencyService, for a Stripe
 * token for a card entry. On success it stores the token and masks the entry's card fields.
 * StripeTokenResponse carries the token, brand, last four digits and error, where an empty error
 * means success.
 */
using Xamarin.Forms;

namespace AlvoTec
{
    public class StripeTokenResponse
    {
        public string creditcard_brand = "";
        public string creditCardNumberLast4Digits = "";
        public string token = "";
        public string error = "";
    }
    public class StripeCardRegistration
    {
        public static AlvoTec.StripeTokenResponse RenewStripeToken(Com.Fenretix.CreditCardEntry entry)
        {
            StripeTokenResponse token = DependencyService.Get<IStripeCardRegistration>().CreateToken(entry.creditCard.number, entry.creditCard.expire_month, entry.creditCard.expire_year, entry.creditCard.security_code, entry.creditCard.zip_code);
            // On failure the entry is left untouched and the caller reads the error from the
            // returned response.
            if(token.error == "")
            {
                entry.stripeCreditcardTokenId = token.token;
                entry.creditCardNumberLast4Digits = token.creditCardNumberLast4Digits;
                // For example, last four digits 1234 give "********1234".
                entry.creditCard.number = "********" + entry.creditCardNumberLast4Digits;
                entry.creditCard.security_code = "***";
                entry.creditCard.zip_code = "*****";
                entry.creditCard.brand = token.creditcard_brand;
            }
            return token;
        }
    }
}
