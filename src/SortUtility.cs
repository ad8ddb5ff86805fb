using System.Collections.Generic;
using System.Linq;
public static class SortUtility
{
    /// <summary>
    /// Sort the list, if T not specified IComparable this method don't work
    /// </summary>
    public static IEnumerable<T> Sort<T>(this IEnumerable<T> source)
    {
        // Sorts a copy, so the source sequence is left untouched.
        var sourceAsList = source.ToList();
        sourceAsList.Sort();
        return sourceAsList;
    }
}
