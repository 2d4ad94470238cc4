namespace Cyritor.Classes;

/// <summary>
/// Fixed-size staging array that is filled block by block from the start; <see cref="Array"/> is
/// the whole array, including the part not yet filled.
/// </summary>
internal class BlockCopyArray<T>
{
    private int m_count;

    public BlockCopyArray(int capacity)
    {
        Array = new T[capacity];
    }

    public T[] Array { get; }

    public int Count => m_count;

    public void AddRange(T[] items)
    {
        System.Array.Copy(items, 0, Array, m_count, items.Length);
        m_count += items.Length;
    }

    /// <summary>
    /// Starts filling from the beginning again; old values stay until overwritten.
    /// </summary>
    public void Clear()
    {
        m_count = 0;
    }
}
