/*
 * Holds one contact's display name and phone number, both empty by default.
 */
namespace AldeTor
{
    public class ContactPhone
    {
        public string display_name = "";
        public string phone_number = "";

        public ContactPhone()
        {

        }
    }
}
