/*
 * Carries a referral message: who is referred, their phone and email, the referrer's name and a
 * note.
 */
using Com.Fenretix;

namespace TelbeDex
{
    public class GbReferral : FenretixMessageHead
    {
        public string referee_name = "";
        public string referee_phone = "";
        public string referee_email = "";
        public string referrer_name = "";
        public string message = "";
    }
}
