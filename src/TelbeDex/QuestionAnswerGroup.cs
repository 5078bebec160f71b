/*
 * Carries a list of question-and-answer pairs, each side held as an English and Spanish
 * LocaleString.
 */
using Com.Fenretix;
using System.Collections.Generic;

namespace TelbeDex
{
    public class GbQuestionAnswerGroup : FenretixMessageHead
    {
        public List<GbQuestionAnswer> frquentQuestionList = new List<GbQuestionAnswer>();
    }

    public class GbQuestionAnswer : FenretixMessageHead
    {
        public LocaleString question = new LocaleString();
        public LocaleString answer = new LocaleString();
    }
}
