/*
 * Outcome of a product download: success, a failed check, or a failed download.
 */
using UnityEngine;

namespace Assets.Scripts.Logicals.Products.Model
{
	public enum ProductDownloadError
	{
		Ok,
		CheckFail,
		DownloadFail
	}
}
