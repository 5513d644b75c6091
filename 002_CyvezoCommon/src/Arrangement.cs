/*
 * Lays out a head, a row of cloned mid pieces and a tail in a straight line along one local axis
 * of a root transform. The static Arrange overload does the work, so it can be used without the
 * component; the instance overload, and Start when doOnStart is set, only pass it the serialized
 * fields. Each call with a root first destroys the previous __MidRoot__ child. It then builds a
 * fresh one with CreateMid, whose reported span decides where the tail goes.
 */
using UnityEngine;


namespace Cyvezo.Common
{
    /// <summary>
    /// 序列化构件的组件 
    /// </summary>
    public class Arrangement : MonoBehaviour
    {
        public Transform head;
        public Transform tail;
        public Transform mid;
        //要生成的mid的个数
        public int midCount;

        public Axis axis;
        //intent
        public float headPadding = 0;
        public float tailPadding = 0;
        public float midPadding = 0;
        public bool doOnStart = false;
        public bool centerPivot = true;
        public float headToMidDelta = 0;
        public float headToTailDelta = 0;
        public float midToMidDelta = 0;
        public float midToTailDelta = 0;

        void Start()
        {
            if (doOnStart)
            {
                Arrange(this);
            }
        }

        public static void Arrange(Arrangement comp)
        {
            Arrange(comp.transform,comp.head, comp.mid, comp.tail, comp.midCount, comp.axis, comp.headPadding, comp.tailPadding, comp.midPadding, comp.centerPivot, comp.headToMidDelta, comp.headToTailDelta,comp.midToMidDelta, comp.midToTailDelta);
            
        }
        const string MIDROOT = "__MidRoot__";
        /// <summary>
        /// 如果原型mid不为空，且midCount > 0，则会生成mid，否则直接进行头部和尾部拼接
        /// 生成的mid放到一个__MidRoot__的空对象下
        /// </summary>
        public static void Arrange(Transform root, Transform head, Transform mid, Transform tail, int midCount, Axis axis, float headPadding, float tailPadding, float midPadding, bool centerPivot, float headToMid, float headToTail, float midToMid, float midToTail)//取出midcount个mid
        {
            if (root == null)
            {
                UnityEngine.Debug.LogError("ArrangeMent需要提供root，否则无法进行封闭操作");
                return;
            }

            // A negative count is treated as zero, so no mids are generated and the head joins the
            // tail directly.
            if (midCount < 0) midCount = 0;

            // Clears the clones from the previous run before anything is placed, so repeated calls
            // don't stack extra mids.
            RemoveMid(root);
            if(mid!=null)
            {
                // The prototype is hidden so that only its clones show; CreateMid activates each
                // clone after instantiating it.
                if (mid.gameObject.activeSelf) mid.gameObject.SetActive(false);
            }
            Vector3 dir = Vector3.zero;
            switch (axis)
            {
                case Axis.X: dir.x = 1; break;
                case Axis.Y: dir.y = 1; break;
                case Axis.Z: dir.z = 1; break;
            }
            // Running offset along the axis. Example: headToMid 1, headPadding 0.5, midToMid 2,
            // midPadding 0, three mids, midToTail 1, tailPadding 0. The mid holder goes to 1.5 and
            // its clones to local 0, 2 and 4. pos becomes 1.5 + 4 = 5.5, and the tail lands at
            // 6.5.
            float pos = 0;

            if (head != null)
            {
                head.parent = root;
                head.localPosition = Vector3.zero;
                // Mids are generated only when a prototype exists and the count is positive;
                // otherwise the headToTail gap is used instead.
                if (mid != null&& midCount > 0)
                {
                    pos += headToMid + headPadding;
                    float midLength = 0;
                    Transform parent = CreateMid(root, mid, axis, centerPivot, midToMid, midCount, midPadding, out midLength);
                    parent.localPosition = dir * pos;
                    pos += midLength;


                    if (tail != null)
                    {
                        tail.parent = root;
                        pos += midToTail + tailPadding;
                        tail.localPosition = dir * pos;
                    }
                }
                else
                {
                    if (tail != null)
                    {
                        tail.parent = root;
                        pos += headToTail + tailPadding;
                        tail.localPosition = dir * pos;
                    }
                }
            }
            else
            {
                // With no head, headToMid and headPadding are not used and the mid holder starts
                // at the origin.
                if (mid != null && midCount > 0)
                {
                    float midLength = 0;
                    Transform parent = CreateMid(root, mid, axis, centerPivot, midToMid, midCount, midPadding, out midLength);
                    parent.localPosition = dir * pos;
                    pos += midLength;


                    if (tail != null)
                    {
                        tail.parent = root;
                        pos += midToTail + tailPadding;
                        tail.localPosition = dir * pos;
                    }
                    
                }
                else
                {
                    // With neither a head nor mids, the tail sits at the origin and neither
                    // headToTail nor tailPadding is applied.
                    if (tail != null)
                    {
                        tail.parent = root;
                        tail.localPosition = dir * pos;
                    }
                }
            }
        }





        /// <summary>
        /// 清除老的mid
        /// </summary>
        /// <param name="root"></param>
        static void RemoveMid(Transform root)
        {
            // DestroyImmediate removes the old holder at once, so the Find in the CreateMid call
            // that follows normally returns null and a new holder is made.
            var tf = root.Find(MIDROOT);
            if (tf != null) DestroyImmediate(tf.gameObject);
        }
        /// <summary>
        /// 创建新的mid
        /// </summary>
        /// <returns></returns>
        static Transform CreateMid(Transform root, Transform mid, Axis axis, bool centerPivot, float midToMid, int count, float midPadding, out float midLength)
        {
            Transform newRoot = root.Find(MIDROOT);
            if (newRoot == null)
            {
                GameObject newRootGO = new GameObject(MIDROOT);
                newRoot = newRootGO.transform;
                newRoot.parent = root;
                newRoot.localPosition = Vector3.zero;
                newRoot.localRotation = Quaternion.identity;
                newRoot.localScale = Vector3.one;
            }
            else
            {
                UnityEngine.Debug.Log("存在MidRoot");
            }
            // Span from the first clone's origin to the last: step times (count - 1). A single mid
            // gives 0, so the tail gap then starts right at that mid.
            midLength = (midToMid + midPadding) * (count - 1);
            Vector3 midDir = Vector3.zero;
            switch (axis)
            {
                case Axis.X: midDir.x = (midToMid + midPadding); break;
                case Axis.Y: midDir.y = (midToMid + midPadding); break;
                case Axis.Z: midDir.z = (midToMid + midPadding); break;
            }

            for (int i = 0; i < count; i++)
            {
                // Clones of the hidden prototype come out inactive, hence the SetActive(true).
                // Each clone is named by its index and reset to identity rotation and unit scale
                // under the holder.
                var newMid = Instantiate(mid);
                newMid.gameObject.SetActive(true);
                newMid.name = i.ToString();
                newMid.parent = newRoot;
                newMid.localRotation = Quaternion.identity;
                newMid.localScale = Vector3.one;
                var off = midDir * i;
                newMid.localPosition = off;
            }
            return newRoot;
        }
    }
}
