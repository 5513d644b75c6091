/*
 * Declares three parameterless calls for the initial, found and lost states.
 */
using Cyvezo.ARFramework.Qualcomm;
using SolroRel.Core;
using DG.Tweening;

namespace Assets.Scripts.Logicals.Games.Paint
{
    public interface IEditorPaintTEH
    {
        void InitState();

        void SetFound();

        void SetLost();
    }
}
