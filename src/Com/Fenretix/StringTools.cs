using System;

namespace Com.Fenretix
{
    public static class StringTools
    {
        /// <summary>
        /// Rounds to whole cents, halves away from zero.
        /// </summary>
        public static decimal ConvertDecimalToCents(decimal value)
        {
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }
    }

    public static class PriceCalculationHelper
    {
        /// <summary>
        /// The base price of a job: the area size times the rate per unit of area for the normal
        /// grass condition, the first of the three rates (normal, overgrown, jungle).
        /// </summary>
        public static decimal calculateBasePrice(string jobServiceType, TelbeDex.GbValue[] areaPriceRate3, decimal areaSize)
        {
            return areaSize * areaPriceRate3[0].value;
        }
    }
}
