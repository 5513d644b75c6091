/*
 * Gives a card the same planet spin and avatar speed-up as the trackable logic, but as a separate
 * component that borrows a CardResultObject on the same GameObject. onAwake subscribes to that
 * object's OnResLoaded, and only then does OnResReady find the planet rotation root and take the
 * avatar's Animator. Each frame, the weight first eases back toward 1 when a slowdown is pending
 * and then scales the Animator speed and the planet rotation. A click on the planet, or the drag
 * handlers, raise the weight, and the ease-back afterwards returns it to normal speed.
 */
using Assets.Scripts.Defines;
using Cyvezo.Common;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.Game_Card
{
	/// <summary>
	/// 星球卡的适配通用工具
	/// </summary>
	public class TrafficPlayMode:MonoAbstract
	{
		private const float STOP_THRESHOLD = 0.0001f;
		private const string PLANET_ROTATION_ROOT = "PlanetRotationRoot";
		
		public float m_planetRotateSpeed=1f;
		public float m_trafficAniSpeed=1f;
		
		public float m_minWeight =1f;
		public float m_maxWeight =6f;
		public float m_slowDownStrength=1f;
		
		
		public float m_dragPlanetSensitive=1f;
		[SerializeField]
		private float m_weight=0;
		
		[SerializeField]
		private bool m_enableTouch=false;

		/// <summary>
		/// Required; without it onAwake returns before subscribing, so the nodes are never found
		/// and PlayAni changes nothing.
		/// </summary>
		private CardResultObject m_resultController;
		
		private Transform m_planetRotationRoot=null;
		private Animator m_avatarAnimator = null;
		
		
		//=====================================
		//Drag 相关
		//=====================================
		private float sum_temp;
		private AngleWeight dragWeight;
		
		//=====================================
		//公用属性
		//=====================================
		private float m_rotationFactor=1f;
		
		protected override void onAwake ()
		{
			base.onAwake ();
			// Resetting to 1 here means a serialized value of 0 never freezes the card at start.
			m_weight = 1f;
			m_resultController = GetComponent<CardResultObject>();
			if (m_resultController == null)
			{
				LogError("必须含有ARPlayResultObject组件");
				return;
			}
			
			//监听第一次资源准备就绪
			m_resultController.OnResLoaded+=OnResReady;
		}

		protected override void onUpdate ()
		{
			base.onUpdate();
			SlowDown ();
			
			PlayAni ();
	
		}

		
		private bool m_needSlowDown = false;
		
		public void StopRotation(){
			m_rotationFactor=0;
		}
		
		public void StartRotation(){
			// Rotation uses this factor as a plain multiplier, so only the values 0 and 1 are set.
			m_rotationFactor=1;
		}

		private void OnResReady()
		{
			Log("resready");
			//寻找Planet的旋转根节点
			var planet_root = m_resultController.ResGo.transform.FindRecursively(string.Empty, PLANET_ROTATION_ROOT);

			if (planet_root == null)
			{
				LogError("未找到tag={0}的Planet旋转节点",PLANET_ROTATION_ROOT);
			}
			else
			{
				m_planetRotationRoot = planet_root;
			}

			//获取动画角色
			m_avatarAnimator = m_resultController.Avatar.GetComponent<Animator>();
			
			
			if(m_enableTouch){
				// Touch is only wired up when m_enableTouch is ticked and the rotation root itself
				// carries a Collider.
				if(m_planetRotationRoot!=null&&m_planetRotationRoot.GetComponent<Collider>()!=null){
					var listener = UIEventListener.Get(m_planetRotationRoot.gameObject);
				
					//add listener
					listener.onClick+=onPlanetClick;
				}
				else
					LogError("启用touch，但是Planet旋转根上没有Collider");
			}
		}
		
		private void onPlanetClick(GameObject go){
			StopSlowDown();
			// Clearing the pending slowdown first and setting it again afterwards makes every
			// click restart the ease-back from m_maxWeight.
			m_weight = m_maxWeight;
			StartSlowDown();
		}
		
		private void onPlanetDrag(GameObject go,Vector2 delta){
			// Each drag event adds the signed movement since the previous event, scaled by
			// m_dragPlanetSensitive, so dragging the other way lowers the weight down to the
			// m_minWeight floor.
			sum_temp+=dragWeight.CaculateWeight(Input.mousePosition)*m_dragPlanetSensitive;
			sum_temp = Mathf.Clamp(sum_temp,m_minWeight,m_maxWeight);
			m_weight = sum_temp;
		}
		
		private void onPlanetDragStart(GameObject go){
			// The camera is found by the "MainCamera" tag, and the direction measure uses this
			// component's own transform, not the planet root.
			dragWeight = new AngleWeight(GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>(),gameObject.transform,Input.mousePosition);
			sum_temp = 0;
			StopSlowDown();
		}
		
		private void onPlanetDragEnd(GameObject go){
			// After release, the weight set by dragging eases back toward 1 over the next frames.
			StartSlowDown();
		}
		
		private void StartSlowDown(){
			m_needSlowDown=true;
		}
		
		private void StopSlowDown(){
			m_needSlowDown=false;
		}
		
		private void SlowDown(){
			if(!m_needSlowDown)
				return;
			
			// The weight approaches 1 from either side; a drag-set weight of 1 already satisfies
			// the threshold at once and ends the slowdown.
			m_weight = Mathf.Lerp(m_weight,1,Time.deltaTime*m_slowDownStrength);
			if(Mathf.Abs(m_weight-1)<=STOP_THRESHOLD)
				StopSlowDown();
		}
			
		
		private void PlayAni(){
			if(m_avatarAnimator!=null)
				m_avatarAnimator.speed=m_trafficAniSpeed*m_weight;
			// The Animator speed scales with the weight but ignores m_rotationFactor, so
			// StopRotation freezes the planet while the avatar keeps animating.
			if(m_planetRotationRoot!=null)
				m_planetRotationRoot.Rotate(Vector3.right,m_planetRotateSpeed*m_weight*m_rotationFactor,Space.World);
		}
		
		
		class AngleWeight{
			
			
			private Camera camera;
			private Transform target;
			private Vector3 input_pre,input_cur;
			
			public AngleWeight(Camera camera,Transform target,Vector3 input){
				this.camera = camera;
				this.target = target;
				input_pre = input;
			}
			
			/// <summary>
			/// Returns about zero when the pointer has not moved, because both unprojected points
			/// are then the same.
			/// </summary>
			public float CaculateWeight(Vector3 input){
				input_cur = input;
				
				var pre_pos = camera.ScreenToWorldPoint(input_pre+camera.transform.forward*Vector3.Magnitude((target.transform.position-camera.transform.position)));
				var cur_pos = camera.ScreenToWorldPoint(input_cur+camera.transform.forward*Vector3.Magnitude((target.transform.position-camera.transform.position)));
				
				var v = cur_pos - pre_pos ;
				
				input_pre = input_cur;
				// The result is positive when the pointer moves toward the target's left side in
				// world space and negative toward its right.
				return Vector3.Magnitude(v)*Mathf.Cos(Vector3.Angle(-target.right,v)*Mathf.Deg2Rad);
			}
			
		}
	}
}
