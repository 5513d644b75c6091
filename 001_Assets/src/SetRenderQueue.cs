/*
 * On wake, gives each of the renderer's materials the queue value at the same index, stopping at
 * the shorter array.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
	[SerializeField]
	protected int[] m_queues = new int[]{3000};

	protected void Awake() {
		Renderer r = GetComponent<Renderer>();
		Material[] mats = r.materials;
		for(int i = 0; i < mats.Length && i < m_queues.Length; ++i)
		{
			mats[i].renderQueue = m_queues[i];
		}
	}
}
