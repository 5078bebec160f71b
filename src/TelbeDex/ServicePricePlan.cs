/*
 * Holds one GbServicePrice per service type for a property address, and a message type carrying a
 * list of such plans with a promotion code.
 */
using Com.Fenretix;
using System.Collections.Generic;

namespace TelbeDex
{
    public class GbServicePricePlan
    {
        /// <summary>
        /// Address that the five prices below belong to.
        /// </summary>
        public string safeAddress = "";
        // All services
        public GbServicePrice servicePrice_Mowing_X = new GbServicePrice();
        public GbServicePrice servicePrice_Lawn_Mowing = new GbServicePrice();
        public GbServicePrice servicePrice_Leaf_Blowing = new GbServicePrice();
        public GbServicePrice servicePrice_Snow_Plowing = new GbServicePrice();
        public GbServicePrice servicePrice_Driveway_Coating = new GbServicePrice();

        /// <summary>
        /// Maps each of the five service types to its own field and returns that instance, so
        /// changes made through it stay in the plan. Any other value gives null.
        /// </summary>
        public GbServicePrice GetServicePriceRate(EnumJobServiceType serviceType)
        {
            if (serviceType == EnumJobServiceType.Mowing_X)
                return servicePrice_Mowing_X;

            if (serviceType == EnumJobServiceType.Lawn_Mowing)
                return servicePrice_Lawn_Mowing;

            if (serviceType == EnumJobServiceType.Leaf_Blowing)
                return servicePrice_Leaf_Blowing;

            if (serviceType == EnumJobServiceType.Snow_Plowing)
                return servicePrice_Snow_Plowing;

            if (serviceType == EnumJobServiceType.Driveway_Coating)
                return servicePrice_Driveway_Coating;

            // Default
            return null;
        }
    }

    public class GbServicePricePlanGroup : FenretixMessageHead
    {
        public List<GbServicePricePlan> servicePricePlanList = new List<GbServicePricePlan>();
        public string promotion_code = "";
    }
}
