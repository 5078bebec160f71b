/*
 * Carries one job service type with a list of map points and a LatLng spacing value.
 */
using System.Collections.Generic;
using Com.Fenretix;

namespace TelbeDex
{
    public class GbServiceAreaMap : FenretixMessageHead
    {
        public EnumJobServiceType jobServiceType;
        
        public List<LatLng> locationList = new List<LatLng>();

        public LatLng locationSpacing;
    }
}
