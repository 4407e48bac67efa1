// Stand-in for UnityEngine's Time, Random, Debug and LayerMask: clocks, seeded random numbers, console log, layer table.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Advanced by EngineHost.RunFrame. Inside FixedUpdate, deltaTime answers fixedDeltaTime, as in Unity.
    public static class Time
    {
        static float s_DeltaTime;
        static double s_Time, s_RealTime;
        internal static bool s_InFixedStep;

        // Kept as doubles and read as floats, as Unity does, so many small steps add up exactly.
        public static float time => (float)s_Time;
        public static double timeAsDouble => s_Time;
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup => (float)s_RealTime;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            s_DeltaTime = dt * timeScale;
            s_Time += s_DeltaTime;
            s_RealTime += dt;
        }

        internal static void Reset()
        {
            s_Time = s_RealTime = 0.0;
            s_DeltaTime = unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
            s_InFixedStep = false;
        }
    }

    // One System.Random inside; InitState(seed) makes a run repeatable. EngineHost.Clear seeds it with 0.
    public static class Random
    {
        static System.Random s_Random = new System.Random(0);

        public static void InitState(int seed) { s_Random = new System.Random(seed); }
        public static float value => (float)s_Random.NextDouble();
        // Both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            double t = s_Random.Next(0, int.MaxValue) / (double)(int.MaxValue - 1);
            return (float)(minInclusive + (maxInclusive - minInclusive) * Math.Min(1.0, t));
        }
        // The maximum is excluded; min is returned when max <= min, as in Unity.
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : s_Random.Next(minInclusive, maxExclusive);
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    // Writes to the console: Log to standard output, warnings and errors to standard error.
    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception, context);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }

        static void Write(LogType type, object message, Object context)
        {
            string text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log) Console.Out.WriteLine(text);
            else Console.Error.WriteLine(type + ": " + text);
        }
    }

    [Serializable]
    public struct LayerMask
    {
        static readonly Dictionary<int, string> s_Layers = new Dictionary<int, string>
        {
            { 0, "Default" }, { 1, "TransparentFX" }, { 2, "Ignore Raycast" }, { 4, "Water" }, { 5, "UI" },
            { 8, "Vehicle" },
        };

        int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            foreach (KeyValuePair<int, string> p in s_Layers) if (p.Value == layerName) return p.Key;
            return -1;
        }
    }
}
