/*
 * Defines a Button that carries a YesNoAnswer, an object holding one YesNoAnswerEnum state.
 */
using Xamarin.Forms;

using TelbeDex;

namespace AldeTor
{
    public class YesNoButton : Button
    {
        public YesNoAnswer yesnoReference;

        public YesNoButton() : base()
        {
        }
    }
    public class YesNoAnswer
    {
        public YesNoAnswerEnum answerState;
    }
}
