// Stand-in for DOTween (DG.Tweening): only the Init call the scripts make. No tween runs.
namespace DG.Tweening
{
    public enum LogBehaviour
    {
        Default,
        Verbose,
        ErrorsOnly
    }

    public class DOTween
    {
        // Nothing to set up: the scripts only initialise DOTween and never tween.
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
        }
    }
}
