/*
 * Tracks which registered trackable handler was found last. When that handler is about to be lost
 * and its resource is ready, switches into a detached mode that keeps its result object under
 * touch control. AddHandler subscribes to each handler's state events: found states record the
 * current handler, an impending loss enters the mode, and an impending find by any handler leaves
 * it. Entering and leaving raise EVENT_SEPERATION_MODE with true or false and start or stop the
 * SeperationTouchController. Reset also leaves the mode, and Dispose unsubscribes everything.
 */
using Cyvezo.Common;
using System.Collections.Generic;

namespace Cyvezo.ARFramework{
	public class SeperationModeController {
		// 一切都是为了回调对象的有效性
		TrackableEventHandlerAbstract m_current;

		SeperationTouchController m_seperationController;
		bool m_inSeperate;

		List<TrackableEventHandlerAbstract> m_list;

		public SeperationModeController (ITouchControlGlobalParams globalParams)
		{
			m_seperationController = new SeperationTouchController (globalParams);

			m_list = new List<TrackableEventHandlerAbstract> ();
			
		}

		public bool InSeperate {
			get {
				return m_inSeperate;
			}
		}

		/// <summary>
		/// Returns the recorded handler only while in detached mode; outside that mode it returns
		/// null, even if a handler was recorded.
		/// </summary>
		public TrackableEventHandlerAbstract Current {
			get {
				if(m_inSeperate)
					return m_current;
				return null;
			}
		}

		/// <summary>
		/// After Dispose the list and the touch controller are null, so this instance can no longer
		/// add, remove or pause anything.
		/// </summary>
		public void Dispose(){
			foreach (var item in m_list) {
				item.OnStateChanged -= this.handler_OnStateChanged;
				item.OnStateWillChange -= this.handler_OnStateWillChange;
			}
			m_list.Clear ();
			m_list = null;

			if (m_seperationController != null) {
				m_seperationController.Dispose();
				m_seperationController=null;
			}
			m_current = null;
		}

		public void Reset(){
			// Leaving the mode stops touch control first, then raises the event with false, then
			// calls OnTrackingLost on the detached result object.
			if (m_inSeperate) {
				m_seperationController.Stop();
				m_inSeperate=false;
				CyvezoDebug.LogWarning("离开脱离模式：{0}", m_current!=null? m_current.name:string.Empty);
				EventDispatcher.TriggerEvent<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", m_current, false);
				if(m_current!=null){
					((ITrackableResultObject)m_current.ResultObject).OnTrackingLost ();
				}
			}
		}

		public void AddHandler(TrackableEventHandlerAbstract handler){
			handler.OnStateWillChange+=handler_OnStateWillChange;
			handler.OnStateChanged+= handler_OnStateChanged;
			m_list.Add(handler);
		}

		public void RemoveHandler (TrackableEventHandlerAbstract handler)
		{
			// Events are detached only for handlers that were actually in the list, so removing
			// the same handler twice has no further effect.
			if(m_list.Remove(handler)){
				handler.OnStateChanged-= handler_OnStateChanged;
				handler.OnStateWillChange-=handler_OnStateWillChange;
			}
		}

		public void Pause (bool paused ){
			m_seperationController.Pause( paused);
		}

		private void handler_OnStateWillChange (TrackableEventHandlerAbstract sender, bool willFound)
		{
			if (willFound) {//退出脱离模式
				if(m_inSeperate && m_current != null){
					CyvezoDebug.LogWarning("离开脱离模式：{0}", m_current != null? m_current.name:string.Empty);
					EventDispatcher.TriggerEvent<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", m_current, false);
					m_seperationController.Stop();
					m_inSeperate=false;
					// When the handler being found again is the detached one, its result object
					// gets no lost call; if a different handler is found, the detached object is
					// told tracking was lost.
					if(sender != m_current){
						((ITrackableResultObject)m_current.ResultObject).OnTrackingLost();
					}
				}
			} else {//进入脱离模式
				if (m_current != null) {
					// A handler whose resource is not ready is dropped instead of detached, so no
					// handler becomes current until a later found state records one.
					if(m_current.IsResReady){
						CyvezoDebug.LogWarning("进入脱离模式：{0}", m_current.name);
						EventDispatcher.TriggerEvent<TrackableEventHandlerAbstract, bool>("EVENT_SEPERATION_MODE", m_current, true);
						m_current.JumpResultObjectLostEvent();
						m_seperationController.Start(m_current.ResultObject);
						m_inSeperate=true;
					} else {
						m_current=null;
					}
				}
			}

		}

		void handler_OnStateChanged (TrackableEventHandlerAbstract sender, TrackableEventHandlerAbstract.Status status)
		{
			var handler=sender;
			switch (status) {
			case TrackableEventHandlerAbstract.Status.NotFound:
				break;
			case TrackableEventHandlerAbstract.Status.FoundAndLoadingRes: //不论如何，都将此对象设为目标，直到isResReady=true
				m_current = handler;
				break;
			case TrackableEventHandlerAbstract.Status.FoundAndResReady:
				m_current = handler;
				break;
			}
		}
	}
}
