// Stand-in for NGUI's ByteReader (NGUI is not available here): reads UTF-8 text line by line from
// bytes or a TextAsset.
using UnityEngine;

public class ByteReader
{
    readonly string mText;
    int mPos;

    public ByteReader(byte[] bytes)
    {
        mText = bytes == null ? "" : new System.Text.UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
    }

    public ByteReader(TextAsset asset) : this(asset != null ? asset.bytes : null) { }

    public bool canRead => mPos < mText.Length;

    /// <summary>The next line without its line break (null at the end).</summary>
    public string ReadLine()
    {
        if (!canRead) return null;
        int end = mText.IndexOf('\n', mPos);
        if (end < 0) end = mText.Length;
        string line = mText.Substring(mPos, end - mPos).TrimEnd('\r');
        mPos = end + 1;
        return line;
    }
}
