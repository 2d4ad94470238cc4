namespace Cyritor.Helper;

public static class EnumerableHelper
{
    /// <summary>
    /// Splits the sequence into arrays of <paramref name="size"/> items; the last may be shorter.
    /// </summary>
    public static IEnumerable<T[]> Segments<T>(this IEnumerable<T> source, int size)
    {
        var segment = new List<T>(size);
        foreach (var item in source)
        {
            segment.Add(item);
            if (segment.Count == size)
            {
                yield return segment.ToArray();
                segment.Clear();
            }
        }

        if (segment.Count > 0)
        {
            yield return segment.ToArray();
        }
    }

    /// <summary>
    /// Like ToDictionary, but a repeated key keeps the first item instead of throwing.
    /// </summary>
    public static Dictionary<TKey, T> ToDistinctDictionary<TKey, T>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        where TKey : notnull
    {
        var dictionary = new Dictionary<TKey, T>();
        foreach (var item in source)
        {
            dictionary.TryAdd(keySelector(item), item);
        }

        return dictionary;
    }
}
