/*
 * Test code for timed subtitles. PlayControl swaps the start and pause buttons so only one shows
 * at a time, and the start button is visible first. WordPatch reads a text resource in which each
 * line holds a time and a line of dialogue separated by a tab. It turns each line into a SoundInfo
 * with the time in seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayControl:MonoBehaviour
{
    public UIButton start_btn;
    public UIButton pause_btn;
    public UIButton stop_btn;
    public UIScrollBar scroll_bar;
    public UILabel words_lab;

    private float time = 0;

    void Awake()
    {
        start_btn.gameObject.SetActive(true);
        pause_btn.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OnStartClick()
    {
        
        start_btn.gameObject.SetActive(false);
        pause_btn.gameObject.SetActive(true);
    }
    public void OnPauseClick()
    {
        start_btn.gameObject.SetActive(true);
        pause_btn.gameObject.SetActive(false);

    }
    
    public void OnStopClick()
    {
        
    }

    private float TimeRecord()
    {
        time += Time.time;
        return time;
    }

    /// <summary>
    /// 文字同步
    /// </summary>
    public void WordShow()
    {
        WordPatch wordpatch = new WordPatch();

        for (int i = 0; i < 10; i++)
        {
            
        }
        
    }
}



public class SoundInfo
{
    /// <summary>
    /// Seconds, as produced by GetIntTime.
    /// </summary>
    public int time;//时间点
    public string words;//台词
}

public class WordPatch : MonoBehaviour
{
    /// <summary>
    /// 文字拆分成字符串
    /// </summary>
    public void WordSplit()
    {
        
        List<SoundInfo> sounds = new List<SoundInfo>();
        SoundInfo sound = null;
        string doc = Resources.Load("").ToString();
        string[] line = doc.Split('\n');
        string[] str = new string[2];
        // Lines without a tab, including any last empty one, are skipped.
        for (int i = 0; i < line.Length; i++)
        {
            str = line[i].Split('\t');
            if (str.Length < 2)
                continue;

            sound = new SoundInfo();
            sound.time = GetIntTime(str[0]);
            sound.words = str[1];
            sounds.Add(sound);
        }
    }
    /// <summary>
    /// 获取歌词里面time
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public int GetIntTime(string time)
    {
        // Parses minutes:seconds into seconds, so 02:05 gives 2 * 60 + 5 = 125. Both parts must be
        // integers, or int.Parse throws.
        string[] strtime = time.Split(':');
        int inttime = int.Parse(strtime[0]) * 60 + int.Parse(strtime[1]);
        return inttime;
    }

}
