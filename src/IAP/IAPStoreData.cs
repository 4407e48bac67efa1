using System;
using System.Collections.Generic;

namespace IAP
{
    /// <summary>
    /// What the store sells.
    /// </summary>
    public static class IAPStoreData
    {
        /// <summary>
        /// The item that unlocks each paid vehicle; free vehicles are not in it.
        /// </summary>
        public static readonly Dictionary<VehicleType, IAPItemID> vehiclesToIAPsMap = new Dictionary<VehicleType, IAPItemID>();

        static IAPStoreData()
        {
            foreach (IAPItemID item in Enum.GetValues(typeof(IAPItemID)))
            {
                vehiclesToIAPsMap[(VehicleType)Enum.Parse(typeof(VehicleType), item.ToString())] = item;
            }
        }
    }
}
