/*
 * Extension methods that pick random items from sequences using UnityEngine.Random: one weighted
 * pick that favours a default item, one uniform pick, a pick of up to a given number of distinct
 * positions, and a shuffle. RandomRange either shuffles the whole sequence or hands off to a lazy
 * partial shuffle.
 */
using System.Collections.Generic;
using System.Linq;
using Utils;


public static class RandomUtility
{
    public static T RandomWithDefaultItem<T>(this IEnumerable<T> source, T defaultValue,double probability)
    {

        // The count includes duplicates and the default item, but the Except below removes both.
        // Example: four distinct items including the default and probability 0.4 give each other
        // item 0.6 / 3 = 0.2.
        var itemCount = source.Count();
        var probabilities = new List<KeyValuePair<T, double>>();
        probabilities.Add(new KeyValuePair<T, double>(defaultValue, probability));
        probabilities.AddRange(source.Except(new[] { defaultValue }).Select((item) => new KeyValuePair<T, double>(item, (1 - probability) / (itemCount - 1))));
        var probabilityValue = UnityEngine.Random.value;
        double currentProbability = 0;
        // Walks the running total (0.4, 0.6, 0.8, 1.0 in the example) and returns the first entry
        // whose total exceeds the drawn value. If none does, the default is returned.
        for (int i = 0; i < probabilities.Count; i++)
        {
            currentProbability += probabilities[i].Value;
            if (probabilityValue < currentProbability)
            {
                return probabilities[i].Key;
            }
        }
        return defaultValue;
        

    }


    public static T Random<T>(this IEnumerable<T> source, T defaultValue = default(T))
    {
        // Copies into an array only when the source can't be indexed directly.
        IList<T> sourceAsList = source as IList<T>;
        if (sourceAsList == null)
            sourceAsList = source.ToArray();

        if (sourceAsList.Count == 0) return defaultValue;

        // The integer Range excludes its upper bound, so every index from 0 to Count - 1 can be
        // drawn.
        return sourceAsList[UnityEngine.Random.Range(0, sourceAsList.Count)];
    }

    public static IEnumerable<T> RandomRange<T>(this IEnumerable<T> source, int maxCount)
    {
        if (maxCount <= 0) return new T[0];

        var sourceAsArray = source.ToArray();

        // With no more items than requested, every item is returned in shuffled order.
        if (sourceAsArray.Length <= maxCount) return sourceAsArray.Shuffle();

        return RandomRangeImpl(sourceAsArray, maxCount);
    }

    /// <summary>
    /// This is a lazy iterator: draws happen while it is enumerated, and enumerating it again draws
    /// again on the already changed array.
    /// </summary>
    static IEnumerable<T> RandomRangeImpl<T>(T[] list, int maxCount)
    {
        int count = list.Length;
        for (int i = 0; i < maxCount; i++)
        {
            int index = UnityEngine.Random.Range(0, count);
            T element = list[index];
            // The picked slot is filled with the last live item and the live range shrinks.
            // Example: [a,b,c,d], index 1 yields b and leaves [a,d,c] live.
            list[index] = list[count - 1];
            count--;
            yield return element;
        }
    }

    /// <summary>
    /// No memory efficient
    /// </summary>
    public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
    {
        T[] array = source.ToArray();
        int n = array.Length;
        for (int i = 0; i < n; i++)
        {
            // j may equal i, so an item can stay where it is.
            int j = UnityEngine.Random.Range(i, n);
            T item = array[j];
            array[j] = array[i];
            array[i] = item;
        }

        return array;
    }
}
