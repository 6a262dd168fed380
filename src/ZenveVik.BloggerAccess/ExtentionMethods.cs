/*
 * Small helpers over sequences: two ForEach forms that run an action for each item, one of them
 * also passing a zero-based position, and First and Last for lists and arrays that use direct
 * indexing. DebuggerStepThrough makes the debugger step over them.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace ZenveVik.BloggerAccess {
    static class ExtentionMethods {
        [DebuggerStepThrough]
        public static void ForEach<T>(this IEnumerable<T> enumerator, Action<T> action) {
            foreach (T item in enumerator) {
                action(item);
            }
        }

        [DebuggerStepThrough]
        public static void ForEach<T>(this IEnumerable<T> enumerator, Action<T, int> action) {
            int i = 0;
            foreach (T item in enumerator) {
                action(item, i);
                ++i;
            }
        }

        [DebuggerStepThrough]
        public static T First<T>(this IList<T> list) {
            return list[0];
        }

        [DebuggerStepThrough]
        public static T Last<T>(this IList<T> list) {
            // An empty list gives index -1 here, so the indexer throws instead of returning a
            // default value.
            return list[list.Count - 1];
        }

        [DebuggerStepThrough]
        public static T First<T>(this T[] list) {
            return list[0];
        }

        [DebuggerStepThrough]
        public static T Last<T>(this T[] list) {
            return list[list.Length - 1];
        }
    }
}
