/*
 * Shows the Vuforia camera image on an NGUI UITexture. Whenever the base class recreates the video
 * texture, or a different sprite is assigned, the current texture is pushed to the sprite and
 * flipped vertically if the video background is mirrored.
 */
using UnityEngine;
using Cyvezo.Common;

namespace Cyvezo.ARFramework.Qualcomm
{
    public class NGUIVideoBgRenderer : VideoBgRenderer
    {
        private UITexture mSprite;

        public UITexture Sprite
        {
            get
            {
                return mSprite;
            }
            set
            {
                if (mSprite != value)
                {
                    if (mSprite != null)
                    {
                        // Takes the video texture off the sprite being replaced before the new one
                        // is stored.
                        mSprite.mainTexture = null;
                    }
                    mSprite = value;
                    SetTexture();
                }
            }
        }
        protected override void onTextureChanged()
        {
            base.onTextureChanged();
            SetTexture();
        }

        /// <summary>
        /// Does nothing until both a texture and a sprite exist, so the texture is applied by
        /// whichever of the two arrives last.
        /// </summary>
        private void SetTexture()
        {
            Texture tex = GetTexture();
            if (tex == null || mSprite == null)
            {
                return;
            }

            mSprite.mainTexture = tex;
            if (Mirrored)
            {
                mSprite.flip = UIBasicSprite.Flip.Vertically;
            }
        }
    }
}
