/*
 * Masks listed words in text. Load reads one word per line into a set and marks two 65536-bit
 * tables: chars that start a word and chars that occur in any word. Filter jumps to the next
 * possible first char, grows a candidate from there up to the longest word length, and replaces
 * the first, shortest match with MaskString. Filter reuses two shared builders, so concurrent
 * calls on one instance interfere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Cyvezo.NGUI
{
    public class BadwordFilter
    {
        /// <summary>
        /// Used as a set; every value stored is null.
        /// </summary>
        Dictionary<string, object> _hash = new Dictionary<string, object>();
        /// <summary>
        /// 65536 bits cover every char code from 0 to 65535.
        /// </summary>
        BitArray _firstCharCheck = new BitArray(65536);
        BitArray _allCharCheck = new BitArray(65536);
        /// <summary>
        /// Longest loaded word, which caps how far each candidate grows.
        /// </summary>
        int _maxLength = 0;
        System.Text.StringBuilder _sb = new System.Text.StringBuilder();
        System.Text.StringBuilder _sb2 = new System.Text.StringBuilder();
        /// <summary>
        /// 脱敏词
        /// </summary>
        public string MaskString { get; set; }

        public BadwordFilter(TextAsset asset)
        {
            MaskString = "***";
        }

        public void Clear()
        {
            _hash.Clear();
            _firstCharCheck.SetAll(false);
            _allCharCheck.SetAll(false);
            _maxLength = 0;
        }

        public void Load(TextAsset textAsset)
        {
            var lines = new List<string>();
            var br = new ByteReader(textAsset);
            while (br.canRead)
            {
                lines.Add(br.ReadLine());
            }
            Debug.Log("读取到" + lines.Count + "行屏蔽字");
            _load(lines);
            lines.Clear();
            lines = null;
            br = null;
        }

        public void Load(byte[] bytes)
        {
            var lines = new List<string>();
            var br = new ByteReader(bytes);
            while (br.canRead)
            {
                lines.Add(br.ReadLine());
            }
            Debug.Log("读取到" + lines.Count + "行屏蔽字");
            _load(lines);
            lines.Clear();
            lines = null;
            br = null;
        }

        private void _load(List<string> badwordList)
        {
            if (badwordList == null)
                return;

            foreach (string badword in badwordList)
            {
                // Empty lines and duplicates are skipped; an empty word would have no first char
                // to index.
                if (string.IsNullOrEmpty(badword) || _hash.ContainsKey(badword))
                    continue;
                _hash.Add(badword, null);
                _maxLength = Math.Max(_maxLength, badword.Length);

                _firstCharCheck[badword[0]] = true;
                foreach (char c in badword)
                {
                    _allCharCheck[c] = true;
                }
            }
        }


        public void Dispose()
        {
            _hash.Clear();
            _hash = null;
            _firstCharCheck = null;
            _allCharCheck = null;
            _sb = null;
            _sb2 = null;
        }

        public string Filter(string input)
        {
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            // _sb holds the output copy and is edited in place, while input stays unchanged for
            // reading.
            _sb.Remove(0, _sb.Length);
            _sb.Append(input);
            int length = input.Length;
            int maskTotal = 0;
            for (int i = 0; i < length; ++i)
            {
                char c = input[i];
                // Moves i to the next char that can start a word. If none exists, i stops on the
                // last char and the candidate loop still runs from there.
                if (!_firstCharCheck[c])
                {
                    while (i < length - 1)
                    {
                        BitArray check = _firstCharCheck;
                        string temp = input;
                        int index = ++i;
                        if (check[temp[index]])
                            break;
                    }
                }
                // Candidates never pass the input end or the longest word: with maxLength 4 at i =
                // 8 of a 10-char input, j goes up to 2.
                int readTo = Math.Min(_maxLength, length - i);
                _sb2.Remove(0, _sb2.Length);
                for (int j = 1; j <= readTo; ++j)
                {
                    c = input[i + j - 1];
                    // Spaces are left out of the key but still counted in j, so "b a d" matches
                    // the word "bad" and the whole span, spaces included, is masked.
                    if (c == ' ')
                        continue;
                    // A char that occurs in no word ends the candidate early.
                    if (!_allCharCheck[c])
                        break;
                    _sb2.Append(c);
                    string subStr = _sb2.ToString();
                    if (_hash.ContainsKey(subStr))
                    {
                        subStr = input.Substring(i, j);
                        // maskTotal is how much shorter the output has become than the input, and
                        // maps input index i to position i - maskTotal in _sb. Masking "abcd" with
                        // "***" adds 1, so later matches start one char earlier in _sb.
                        _sb.Replace(subStr, MaskString, i - maskTotal, j);
                        maskTotal += subStr.Length - MaskString.Length;
                        //转到替换过的尾端处理
                        i += j - 1;
                        break;
                    }
                }
            }
            return _sb.ToString();
        }
    }
}
