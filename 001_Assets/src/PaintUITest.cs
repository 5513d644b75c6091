/*
 * Test behaviour for the paint UI. Awake caches two UISprite children that PlayForward
 * cross-fades. Each PlayForward call flips the static bbb flag, sets a sprite name on one sprite,
 * and tweens that sprite to alpha 0 while the other tweens to alpha 1, after a 0.1 second delay.
 * Other public methods push the paint panel or the tell-story panel, fire EVENT_TELL_STORY with
 * content, and replace Go's atlas from RefGo through AltasManager.
 */
using Assets.Scripts.Logicals.Games.Paint.UI;


using Common;
using Cyvezo.Common;
using Cyvezo.NGUI;
using System.Linq;
using UnityEngine;


using UnityEngine.UI;

using Assets.Scripts.Logicals;


public class PaintUITest : MonoBehaviour
{

    public string content;
    public string ProductCode;
    public GameObject RefGo;
    public GameObject Go;

    private UISprite _storyContentPic2;
    private UISprite _storyContentPic;
    private Transform _currentStoryContent;
    /// <summary>
    /// Static, so every PaintUITest shares the one flag and it keeps its value across instances.
    /// </summary>
    static bool bbb = false;
    // Use this for initialization
    void Awake()
    {
        Transform t1 = transform.FindChild("SCAN");

        Transform t2 = transform.FindChild("contentSprite");
        // _storyContentPic2 is bound to contentSprite, and _storyContentPic below is bound to
        // contentSprite2.
        _storyContentPic2 = t2.GetComponent<UISprite>();
        t2 = transform.FindChild("contentSprite2");
        _storyContentPic = t2.GetComponent<UISprite>();

        Transform st = this.transform.Find("Sprite");
        UISprite us = st.GetComponent<UISprite>();
    }

    public void CreatePaintUIPanel()
    {
        CyvezoDebug.Log("CreatePaintUIPanel");
        // 创建专属的二级页面（绘画模块）
        Singleton<NGUIManager>.Instance.Push<PaintUIPanel>("Prefabs/UI/Paint/PaintUI");
    }

    public void CreatePaintARUIPanel()
    {
        CyvezoDebug.Log("PaintARUIPanel");
        Singleton<NGUIManager>.Instance.Push<PaintTellStoryUIPanel>("Prefabs/UI/Paint/PaintTellStoryUI");
    }

    public void TakePicCallback()
    {
        CyvezoDebug.Log("TakePicCallback");

        // Broadcasts content as the string argument to the listeners registered under
        // EVENT_TELL_STORY.
        EventDispatcher.TriggerEvent<string>("EVENT_TELL_STORY", content);
    }



    //下面可以做为测试代码备用

    public void ShowHub()
    {
        GameObject go = GameObject.Find("HubUI/ProductRoot");
    }

    public void OnDownloadEnd()
    {
    }

    public void OnSlideRight()
    {

    }

    public void PlayForward()
    {
        UIAtlas atlas = null;
        _storyContentPic2.atlas = atlas;
        // The assignment flips bbb and tests the new value. The first call changes false to true
        // and takes this branch; the next call takes the else branch.
        if (bbb = !bbb)
        {
            string spriteName = "涂涂乐-讲故事几面-故事内容1-1";
            _storyContentPic2.spriteName = spriteName;
            // Fades _storyContentPic2 to alpha 0 and _storyContentPic to alpha 1, each over 1
            // second.
            SwitchContent(_storyContentPic2.gameObject, 1f, _storyContentPic.gameObject, 1f);
        }
        else
        {
            string spriteName = "涂涂乐-讲故事几面-故事内容1-2";
            _storyContentPic.spriteName = spriteName;
            // The mirror of the first branch: _storyContentPic fades to alpha 0 and
            // _storyContentPic2 to alpha 1.
            SwitchContent(_storyContentPic.gameObject, 1f, _storyContentPic2.gameObject, 1f);
        }
    }

    void SwitchContent(GameObject pre, Vector3 prePos, float preDuration, GameObject next, Vector3 nextPos, float nextDuration)
    {
        // Moves pre from prePos to nextPos and next from nextPos to prePos, so the two objects
        // trade places.
        PlayTween(pre, prePos, nextPos, preDuration);
        PlayTween(next, nextPos, prePos, nextDuration);
    }

    void SwitchContent(GameObject pre, float preDuration, GameObject next, float nextDuration)
    {
        PlayTween(pre, 0f, preDuration);
        PlayTween(next, 1f, nextDuration);
    }

    private void PlayTween(GameObject go, Vector3 from, Vector3 to, float duration)
    {
        // The start position is set first because TweenPosition.Begin tweens from the object's
        // current local position.
        go.transform.localPosition = from;
        TweenPosition twPosition = TweenPosition.Begin(go, duration, to);
        twPosition.delay = 0.1f;
        twPosition.method = UITweener.Method.EaseInOut;
        twPosition.style = UITweener.Style.Once;

    }

    private void PlayTween(GameObject go, float alpha, float duration)
    {
        // TweenAlpha.Begin tweens from the object's current alpha to the target. With no style
        // set, the tweener's default style applies.
        TweenAlpha twAlpha = TweenAlpha.Begin(go, duration, alpha);
        twAlpha.delay = 0.1f;
    }

    public void AtlasTest()
    {
        AltasManager altasManager = new AltasManager();
        altasManager.ReplaceAtlas(RefGo, Go);
    }
}
