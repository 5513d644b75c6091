/*
 * Stages of a product, from Developing to Downloaded; Developing is the default 0.
 */
using UnityEngine;

namespace Assets.Scripts.Logicals.Products
{
	public enum ProductState
	{
		Developing,
		Undownloaded,
		Downloading,
		Downloaded
	}
}
