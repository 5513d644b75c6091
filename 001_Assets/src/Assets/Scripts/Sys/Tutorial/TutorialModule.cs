/*
 * Tracks tutorial completion as bit flags stored in the LOCAL_TUTORIAL_PROGRESS option: Finish ORs
 * a step's bits into the stored value and never clears them.
 */
using Cyvezo.Common;

namespace Assets.Scripts.Sys.Tutorial
{
    /**
     * 新手指导模块
     */
    public class TutorialModule : Singleton<TutorialModule>
    {
        private TutorialModule()
        {
            SetLogger(Scripts.Debugs.Log.Tutoial);
        }

        /**
         * 是否已经做了这个教程了，true的话代表没做过；false的话代表做过了。
         */
        public bool IsNotFinish(TutorialProgress targetProgress)
        {
            TutorialProgress stepProgress = Options.Instance.GetEnum<TutorialProgress>(Option.LOCAL_TUTORIAL_PROGRESS);
            // This is unfinished unless every bit of the target is stored: with a stored value of
            // 0101 and a target of 0110, the AND gives 0100, so it returns true.
            if ((stepProgress & targetProgress) != targetProgress)
            {
                return true;
            }

            return false;
        }

        public void Finish(TutorialProgress targetProgress)
        {
            TutorialProgress prevProgress = Options.Instance.GetEnum<TutorialProgress>(Option.LOCAL_TUTORIAL_PROGRESS);
            TutorialProgress newProgress = prevProgress | targetProgress;

            //把教程的进度保存起来
            Options.Instance.SetEnum(Option.LOCAL_TUTORIAL_PROGRESS, newProgress);
        }
    }
}
