/*
 * Service types; Unknown is the default zero value, and the quote page builds one button for each
 * of the other five.
 */
namespace TelbeDex
{
    public enum EnumJobServiceType
    {
        Unknown,
        Mowing_X,
        Lawn_Mowing,
        Leaf_Blowing,
        Snow_Plowing,
        Driveway_Coating,
    }
}
