/*
 * AR component for the card-to-paint game. Start creates a tip box with the configured OK and
 * error colours, publishes it on PaintUtils, loads the AR config and only then runs the base
 * Start. Stop runs the base Stop, destroys the tip box and clears PaintUtils.
 */
using Assets.Scripts.Logicals.ARplay;
using Assets.Scripts.Logicals.Games.CardToPaint.UI;
using Cyvezo.ARFramework.Paint;
using UnityEngine;

namespace Assets.Scripts.Logicals.Games.CardToPaint
{
    class CardToPaintAR : ARComponentImpl
    {
        private TipBox _tipBox;

        public CardToPaintAR(string dbfileName)
            : base(dbfileName)
        {
        }

        /// <summary>
        /// Hides the base Current with a narrowed type. The as cast gives null when the current
        /// handler is not a CardToPaintTEH.
        /// </summary>
        public new CardToPaintTEH Current
        {
            get
            {
                return base.Current as CardToPaintTEH;
            }
        }

        public override void Start()
        {
            _tipBox = new TipBox(Defines.PaintRes.TipBoxPrefab);
            _tipBox.OkColor = Defines.PaintVars.TIP_OK_COLOR;
            _tipBox.ErrorColor = Defines.PaintVars.TIP_ERROR_COLOR;

            PaintUtils.Tipbox = _tipBox;

            // When the AR config fails to load, LoadARConfig has already raised the failure
            // callback, so the base Start is skipped.
            if (!LoadARConfig())
            {
                return;
            }

            base.Start();
        }

        public override void Stop()
        {
            base.Stop();

            // The null check also covers a Stop call made without a prior Start.
            if (_tipBox != null)
            {
                _tipBox.Destroy();
                _tipBox = null;
            }

            PaintUtils.Tipbox = null;
            PaintUtils.Clear();
        }
    }
}
