using System;
using System.Collections.Generic;
using System.Linq;

namespace VelleRel.Util
{
    public static class FileUtils
    {
        /// <summary>
        /// Picks n evenly spaced items, always keeping the first and last. For example, a list of
        /// 11 items with n = 3 gives indices 0, 5 and 10. It needs n of at least 2, because n = 1
        /// divides by zero.
        /// </summary>
        public static IEnumerable<T> DownSampleRange<T>(List<T> list, int n)
        {
            return Enumerable.Range(0, n).Select(i => list[i * (list.Count - 1) / (n - 1)]);
        }

        public static List<T> DownSampleList<T>(this List<T> list, int n)
        {
            //n is the final array size;
            List<T> temp = new List<T>();

            // If the list already holds n items or fewer, the same list instance is returned, not
            // a copy.
            if (list.Count <= n)
            {
                return list;
            }

            // Keeps every step-th item, the step rounded up so that at most n items are kept.
            // For example, 25 items with n = 10 give a step of 3 and 9 items.
            int step = (list.Count + n - 1) / n;
            for(int i = 0; i < list.Count; i++)
            {
                if(temp.Count == (i / step))
                {
                    temp.Add(list[i]);
                }
            }

            return temp;
        }

        /// <summary>
        /// Returns exactly n items taken at a fractional step. For example, 10 items with n = 4
        /// give a step of 2.5 and indices 0, 3 (2.5 rounds to even), 5 and 8 (7.5 rounds to even).
        /// </summary>
        public static List<T> DownSampleListFixedSize<T>(this List<T> list, int n)
        {
            //n is the final array size;
            List<T> temp = new List<T>();

            if (list.Count <= n)
            {
                return list;
            }

            // calculate the new array acording to n;
            float step = (float)list.Count / n;
            for (int i = 0; i < n; i++)
            {
                temp.Add(list[(int)Math.Round(step * i)]);
            }

            return temp;
        }

        public static string FileSizeString(double len)
        {
            string[] sizes = { "B", "KB", "MB", "GB", "TB" };
            int order = 0;
            while (len >= 1024 && order < sizes.Length - 1)
            {
                order++;
                len = len / 1024;
            }

            // Adjust the format string to your preferences. For example "{0:0.#}{1}" would
            // show a single decimal place, and no space.
            return String.Format("{0:0.##} {1}", len, sizes[order]);
        }

        /// <summary>
        /// The input is treated as a count in MB and divided by whole numbers, so any fraction is
        /// dropped. For example, 1536 gives "1 GB Available".
        /// </summary>
        public static string SystemStorage(long len)
        {
            string[] sizes = { "MB", "GB", "TB" };
            int order = 0;
            while (len >= 1024 && order < sizes.Length - 1)
            {
                order++;
                len = len / 1024;
            }

            // Adjust the format string to your preferences. For example "{0:0.#}{1}" would
            // show a single decimal place, and no space.
            return String.Format("{0:0.##} {1} Available", len, sizes[order]);
        }
    }
}
