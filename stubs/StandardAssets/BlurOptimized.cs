// Stand-in for Unity's Standard Assets image effect BlurOptimized: a camera component that holds
// its blur settings and draws nothing.
namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    public class BlurOptimized : MonoBehaviour
    {
        public int downsample = 1;
        public float blurSize = 3f;
        public int blurIterations = 2;
    }
}
