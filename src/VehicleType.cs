/// <summary>
/// The vehicles of the garage, numbered 0 to 22.
/// </summary>
public enum VehicleType
{
    VW_GOLF_MK3,
    VEHICLE_1,
    VEHICLE_2,
    VEHICLE_3,
    VEHICLE_4,
    VEHICLE_5,
    VEHICLE_6,
    VEHICLE_7,
    VEHICLE_8,
    VEHICLE_9,
    VEHICLE_10,
    VEHICLE_11,
    VEHICLE_12,
    VEHICLE_13,
    VEHICLE_14,
    VEHICLE_15,
    VEHICLE_16,
    VEHICLE_17,
    VEHICLE_18,
    VEHICLE_19,
    VEHICLE_20,
    VEHICLE_21,
    VEHICLE_22
}
