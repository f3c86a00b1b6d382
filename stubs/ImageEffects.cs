// Plain stand-in for Unity's standard image effects: the blur keeps its settings, nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : UnityEngine.MonoBehaviour
    {
        public float blurSize = 1;
    }
}
