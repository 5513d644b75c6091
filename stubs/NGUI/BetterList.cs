// Stand-in for NGUI's BetterList<T> (NGUI is not available here): a growable array exposing its
// `buffer` and `size`, enumerable with foreach (UICamera.list is one).
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer = new T[8];
    public int size;

    public void Add(T item)
    {
        if (size == buffer.Length) System.Array.Resize(ref buffer, size * 2);
        buffer[size++] = item;
    }

    public bool Contains(T item) => System.Array.IndexOf(buffer, item, 0, size) >= 0;

    public bool Remove(T item)
    {
        int i = System.Array.IndexOf(buffer, item, 0, size);
        if (i < 0) return false;
        System.Array.Copy(buffer, i + 1, buffer, i, size - i - 1);
        buffer[--size] = default;
        return true;
    }

    public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
