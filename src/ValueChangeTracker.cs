using System;
using System.Collections.Generic;

/// <summary>
/// History of a value kept as the times it changed, so the value in force at any time can be
/// read back.
/// </summary>
[Serializable]
public class ValueChangeTracker<T>
{
    private T initialValue;
    private List<float> times = new List<float>();
    private List<T> values = new List<T>();

    public ValueChangeTracker()
    {
    }

    /// <summary>
    /// The initial value is in force before the first change.
    /// </summary>
    public ValueChangeTracker(T initial)
    {
        initialValue = initial;
    }

    /// <summary>
    /// Records a change at time; changes after it (left from before the clock went back) are
    /// dropped, and at equal times the later call wins.
    /// </summary>
    public void AddChange(float time, T value)
    {
        RemoveToTime(time);
        times.Add(time);
        values.Add(value);
    }

    /// <summary>
    /// The value of the last change at or before time, or the initial value when there is none.
    /// </summary>
    public T GetValue(float time)
    {
        // Binary search for the first change later than time.
        int low = 0;
        int high = times.Count;
        while (low < high)
        {
            int middle = (low + high) / 2;
            if (times[middle] <= time)
            {
                low = middle + 1;
            }
            else
            {
                high = middle;
            }
        }
        return low == 0 ? initialValue : values[low - 1];
    }

    /// <summary>
    /// Drops the changes made after time.
    /// </summary>
    public void RemoveToTime(float time)
    {
        int count = times.Count;
        while (count > 0 && times[count - 1] > time)
        {
            count--;
        }
        times.RemoveRange(count, times.Count - count);
        values.RemoveRange(count, values.Count - count);
    }
}
