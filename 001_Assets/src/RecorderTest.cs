/*
 * Test entry that either records audio, saves the clip as test and plays it, or, when Record is
 * off, loads the saved test clip and plays it. Both paths need a scene object named Player that
 * has an AudioSource.
 */
using Assets.Scripts.Test;
using Cyvezo.Common;
using UnityEngine;

public class RecorderTest : AppEntryForTest
{
    public bool Record;
    protected override void onStart()
    {
        base.onStart();

        if (Record)
        {
            Singleton<StickerRecorder>.Instance.StartRecord((AudioClip clip, short error) =>
            {
                if (error != 0)
                {
                    Debug.LogError("record failed: " + error);
                    return;
                }
                Singleton<StickerRecorder>.Instance.SaveRecord(clip, "test");
                Debug.LogError("finished");

                GameObject go = GameObject.Find("Player");
                var s = go.GetComponent<AudioSource>();
                s.clip = clip;
                s.Play();
            });
        }
        else
        {
            AudioClip clip = Singleton<StickerRecorder>.Instance.GetRecordClip("test");
            GameObject go = GameObject.Find("Player");
            var s = go.GetComponent<AudioSource>();
            s.clip = clip;
            s.Play();
        }
    }
}
