/*
 * Callback that receives the Texture2D requested through IPaintRecorder.GetTexture.
 */
using UnityEngine;

namespace Cyvezo.ARFramework.Paint
{
	public delegate void TextureRequestCallback(Texture2D tex);
}
