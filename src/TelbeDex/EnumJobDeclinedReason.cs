/*
 * Two values, Giveup and TooFar, for a job decline reason.
 */
namespace TelbeDex
{
    public enum EnumJobDeclinedReason
    {
        Giveup,
        TooFar,
    }
}
