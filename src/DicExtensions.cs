/*
 * Two static helpers: one moves a dictionary value from one key to another, the other reports
 * whether a path lies anywhere below a given directory.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace sld3DExpExchangeAddin
{
    public static class DicExtensions
    {
        public static void renameKey<TKey, TValue>(this IDictionary<TKey, TValue> dic,
                                   TKey fromKey, TKey toKey)
        {
            // A missing fromKey throws here, before anything is removed; an existing toKey is
            // overwritten.
            TValue value = dic[fromKey];
            dic.Remove(fromKey);
            dic[toKey] = value;
        }

        public static bool isSubDir(string parentPath, string childPath)
        {
            var parent = new Uri(parentPath);
            var child = new DirectoryInfo(childPath).Parent;
            while (child != null)
            {
                if (new Uri(child.FullName) == parent)
                    return true;
                child = child.Parent;
            }
            return false;
        }

    }
}
