/// <summary>
/// Stand-in for the remote config service, which these machines cannot reach: offline, every
/// parameter answers the default passed in, and nothing sets a value.
/// </summary>
public static class PluginManagerUtil
{
    public static bool GetRemoteParamBool(RemoteParamName name, bool defaultValue)
    {
        return defaultValue;
    }

    public static int GetRemoteParameterInt(RemoteParamName name, int defaultValue)
    {
        return defaultValue;
    }
}

/// <summary>
/// Names of the remote config parameters the game reads.
/// </summary>
public enum RemoteParamName
{
    FORCE_FREEROAM_UNLOCK,
    VEHICLE_COUNT_TO_UNLOCK_FREEROAM
}
