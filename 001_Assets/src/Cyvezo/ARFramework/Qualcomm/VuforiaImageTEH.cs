/*
 * Configures a Vuforia image target from serialized fields and passes its tracking-state changes
 * to the found/lost handling of the base handler. On awake it writes the dataset path, trackable
 * name, aspect ratio and height into the ImageTargetBehaviour on the same GameObject. On enable it
 * caches the TrackableBehaviour and registers itself for callbacks, and on disable it unregisters.
 * Vuforia then calls OnTrackableStateChanged, which routes to DoTrackingFound or DoTrackingLost.
 */
using Vuforia;

namespace Cyvezo.ARFramework.Qualcomm{

	public abstract class VuforiaImageTEH : TrackableEventHandlerAbstract,ITrackableEventHandler,IEditorVuforiaImageTEH{
		public string m_dataset;
		public string m_trackableName;
		/// <summary>
		/// Fetched on the first enable and kept across disable/enable cycles, so the lookup runs
		/// again only while it is still null.
		/// </summary>
		private TrackableBehaviour m_TrackableBehavior;

		/// <summary>
		/// onAwake derives the target height from these two fields: the defaults 200 and 1 give a
		/// height of 200, and an aspect ratio of 0.5 gives 100.
		/// </summary>
		public float m_aspectRatio=1;
		public float m_width=200;
		protected VuforiaImageTEH(){
		}

		#region IEditorVuforiaImageTrackableEventHandler implementation

		void IEditorVuforiaImageTEH.SetDataSetPath (string dataset)
		{
			var bh=GetComponent<ImageTargetBehaviour>();
			if (bh == null) {
				LogError ("没有找到必要的Vuforia.ImageTargetBehaviour组件");
				return;
			}
			((bh as IEditorImageTargetBehaviour) as IEditorDataSetTrackableBehaviour).SetDataSetPath (dataset);
		}

		void IEditorVuforiaImageTEH.SetFromImageTargetBehavior ()
		{
		}
		#endregion

		#region ITrackableEventHandler implementation
		void ITrackableEventHandler.OnTrackableStateChanged (TrackableBehaviour.Status previousStatus,TrackableBehaviour.Status newStatus)
		{
			Log ("TrackableStateChange:from = {0}, to = {1}", previousStatus,newStatus);
			// A change from UNKNOWN to UNKNOWN is ignored, so neither found nor lost handling
			// fires for it.
			if (previousStatus == TrackableBehaviour.Status.UNKNOWN
				&& newStatus == TrackableBehaviour.Status.UNKNOWN) {
				return;
			}
			// Every other change is split by IsTrackingFound: accepted states run the found path,
			// and all others run the lost path, including UNKNOWN after a real state.
			if (newStatus.IsTrackingFound()) {
				DoTrackingFound ();
			} else {
				DoTrackingLost ();
			}
		}

		protected override void onAwake ()
		{
			base.onAwake ();
			var bh=GetComponent<ImageTargetBehaviour>();
			// Without an ImageTargetBehaviour the error is logged and none of the target settings
			// are applied.
			if (bh == null) {
				LogError ("没有找到必要的Vuforia.ImageTargetBehaviour组件");
				return;
			}
			var imageTarget = bh as IEditorImageTargetBehaviour;
			(imageTarget as IEditorDataSetTrackableBehaviour).SetDataSetPath (m_dataset);
			(imageTarget as IEditorTrackableBehaviour).SetNameForTrackable(m_trackableName);

			imageTarget.SetAspectRatio (m_aspectRatio);
			imageTarget.SetHeight (m_width*m_aspectRatio);
		}

		protected override void onEnable ()
		{
			base.onEnable ();
			// If the component is missing, the error is logged and registration is skipped, and
			// the lookup is tried again on the next enable.
			if (m_TrackableBehavior == null) {
				m_TrackableBehavior=GetComponent<TrackableBehaviour>();
				if (m_TrackableBehavior == null) {
					LogError ("未找到必要的Vuforia.TrackableBehaviour组件");
				}
			}
			if (m_TrackableBehavior) {
				m_TrackableBehavior.RegisterTrackableEventHandler(this);
				Log ("Trackable({0}) 注册 TrackableEventHandler", m_TrackableBehavior.TrackableName);
			}
		}
		protected override void onDisable ()
		{
			base.onDisable ();
			// This mirrors the registration in onEnable so that no callbacks arrive while the
			// handler is disabled.
			if (m_TrackableBehavior) {
				m_TrackableBehavior.UnregisterTrackableEventHandler(this);
				Log ("Trackable({0}) 注销 TrackableEventHandler", m_TrackableBehavior.TrackableName);
			}
		}
		protected override void onDestroy ()
		{
			base.onDestroy();
		}

		public UnityEngine.Vector2 Size{
			get{
				// Reads the size from the behaviour cached in onEnable, so it depends on that
				// lookup having succeeded.
				return (m_TrackableBehavior as ImageTargetBehaviour).GetSize();
			}
		}

		public string TrackableName{
			get{
				return m_trackableName;
			}
		}

		public TrackableBehaviour TargetTrackableBehaviour{
			get{
				return m_TrackableBehavior;
			}
		}

		#endregion
	}
}
