namespace Com.Fenretix
{
    public class CreditCard
    {
        public string number = "";
        public string expire_month = "";
        public string expire_year = "";
        public string security_code = "";
        public string zip_code = "";
        public string brand = "";
    }

    /// <summary>
    /// A customer's card as the payment processor knows it: its token, and the card shown masked.
    /// </summary>
    public class CreditCardEntry : FenretixMessageHead
    {
        public string customer_id = "";
        public string stripeCreditcardTokenId = null;
        public string creditCardNumberLast4Digits = "";
        public CreditCard creditCard = new CreditCard();
    }
}
