using System.Collections.Generic;

namespace Gravity
{
    public static class RandomUtility
    {
        /// <summary>
        /// count distinct numbers from min to maxInclusive in random order (fewer when the range is
        /// smaller than count).
        /// </summary>
        public static List<int> RandomList(int min, int maxInclusive, int count)
        {
            var pool = new List<int>();
            for (int i = min; i <= maxInclusive; i++)
            {
                pool.Add(i);
            }

            var result = new List<int>();
            while (result.Count < count && pool.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, pool.Count);
                result.Add(pool[index]);
                pool[index] = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
            return result;
        }
    }
}
