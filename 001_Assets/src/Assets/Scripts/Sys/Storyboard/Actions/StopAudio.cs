/*
 * Goto child that stops the AudioSource on each named actor through SoundManager. It finishes in
 * one OnGoto call.
 */
using UnityEngine;
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Storyboard.Actions
{
    /// <summary>
    /// 停止当前声音
    /// </summary>
    public class StopAudio : GotoAction
    {
        public string[] Names
        {
            get;
            set;
        }

        public override ActionStatus OnGoto()
        {
            for (int i = 0; i < Names.Length; ++i)
            {
                GameObject src = GetActor(Names[i]);
                if (src == null)
                {
                    // A missing actor is skipped and GetActor has already logged it. The remaining
                    // names are still processed, unlike ResetPosition, which stops at the first
                    // miss.
                    continue;
                }

                // GetComponent looks only on the object itself, so a source on a child object is
                // not found and gets logged.
                AudioSource audio = src.GetComponent<AudioSource>();
                if(audio == null)
                {
                    CyvezoDebug.LogError("can't find audio source by name {0}", Names[i]);
                }
                else
                {
                    Singleton<SoundManager>.Instance.Stop(audio);
                }
            }

            return ActionStatus.AS_END;
        }
    }
}
