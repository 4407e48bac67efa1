/*
 * Returns a randomly reordered copy of a list and leaves the input unchanged.
 */
using System.Collections.Generic;

namespace ParkingGame.Traffic_v2
{
    public static class TrafficUtils
    {
        /// <summary>
        /// A shuffled copy of the list.
        /// </summary>
        public static List<T> ShuffleList<T>(List<T> list)
        {
            List<T> result = new List<T>(list);
            // Fisher–Yates: going down from the last index, each item swaps with a random index up
            // to and including i, because Range's int upper bound is exclusive. For three items, i
            // = 2 picks j from 0 to 2, then i = 1 picks j from 0 to 1.
            for (int i = result.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T item = result[i];
                result[i] = result[j];
                result[j] = item;
            }
            return result;
        }
    }
}
