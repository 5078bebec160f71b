/*
 * Three notification kinds: FrontMessage, WorkProgress and HttpLink.
 */
namespace TelbeDex
{
    public enum EnumNotificationType
    {
        FrontMessage,
        WorkProgress,
        HttpLink,
    }
}
