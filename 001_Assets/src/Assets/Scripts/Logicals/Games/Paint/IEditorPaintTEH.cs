using Cyvezo.ARFramework.Qualcomm;
using SolroRel.Tasks.PathDispatcher.PathBinder;
using Cyvezo.DotNet.AssetBundleHelper;
using SolroRel.Files.AssetManager;
using SolroRel.Tasks.PathDispatcher;
using SolroRel.Core;
using Cyvezo.Common.Constants;
using DG.Tweening;
using Cyvezo.ModifiedUnityExtend;
using SolroRel.Localization;

namespace Assets.Scripts.Logicals.Games.Paint
{
    public interface IEditorPaintTEH
    {
        void InitState();

        void SetFound();

        void SetLost();
    }
}
