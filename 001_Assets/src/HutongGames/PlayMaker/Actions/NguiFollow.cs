/*
 * Anchors a UIWidget's four edges to one target with shared relative and absolute offsets and
 * applies them at once. With everyFrame set, the widget's own anchor system updates them each
 * frame rather than this action.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// NGUI的Action
    /// 该类用来让UIWidget跟随某个锚点
    /// </summary>
    [ActionCategory("NGUI")]
    public class NguiFollow : FsmStateAction
    {
        [RequiredField]
        [CheckForComponent(typeof(UIWidget))]
        public FsmOwnerDefault gameObject;
		[ActionSection("Anchor")]
        [RequiredField]
        public FsmGameObject anchorTarget;
        [Tooltip("相对偏移值，0表示最左面，1表示最右面，不限制在0-1之间")]
        public float relative;
        [Tooltip("绝对偏移值")]
        public int absolute;
        public bool everyFrame;
        /// <summary>
        /// Created once and reused on later entries; assigning the same instance to all four sides
        /// makes every edge use identical target and offsets.
        /// </summary>
        private UIRect.AnchorPoint _anchor;
        private GameObject _go;
		private UIWidget _widget;

        public override void Reset()
        {
            gameObject = null;
            anchorTarget = null;
            relative = 0;
            absolute = 0;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            DoFollow();
            if (!everyFrame)
                Finish();
        }

        private void DoFollow()
        {
            //只有第一次而已
            if (_anchor == null)
            {
                _anchor = new UIRect.AnchorPoint();
            }
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			if(go == null) return;
			// The widget is cached per GameObject and looked up again only when the resolved
			// target changes.
			if(go != _go)
			{
				_go = go;
				_widget = _go.GetComponent<UIWidget>();
			}

			if(_widget == null)
			{
				Debug.LogWarning("不存在UIWidget组件");
				return;
			}

			if(anchorTarget.IsNone || anchorTarget.Value == null)return;
			_anchor.target = anchorTarget.Value.transform;
			_anchor.relative = relative;
			_anchor.absolute = absolute;
			_widget.leftAnchor = _anchor;
			_widget.topAnchor = _anchor;
			_widget.rightAnchor = _anchor;
			_widget.bottomAnchor = _anchor;
			// ResetAnchors followed by UpdateAnchors applies the new anchor settings right away
			// instead of waiting for the widget's next anchor update.
			_widget.ResetAnchors();
			_widget.UpdateAnchors();
			// There is no OnUpdate override, so everyFrame only keeps the action unfinished and
			// selects OnUpdate here; otherwise the anchors refresh only when the widget is
			// enabled.
			_widget.updateAnchors = everyFrame ? UIRect.AnchorUpdate.OnUpdate : UIRect.AnchorUpdate.OnEnable;
		}
    }
}
