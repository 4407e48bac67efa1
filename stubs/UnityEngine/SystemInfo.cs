// Stand-in for UnityEngine.SystemInfo: what the device reports of itself, read off this machine; a test's own call may set the report.
using System;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static int? s_ProcessorCount, s_SystemMemorySize;

        public static int processorCount => s_ProcessorCount ?? Environment.ProcessorCount;
        // In megabytes, as Unity reports it.
        public static int systemMemorySize => s_SystemMemorySize ?? (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20);

        public static void SetReportForTest(int processorCount, int systemMemorySize)
        {
            s_ProcessorCount = processorCount;
            s_SystemMemorySize = systemMemorySize;
        }

        internal static void Reset() => s_ProcessorCount = s_SystemMemorySize = null;
    }
}
