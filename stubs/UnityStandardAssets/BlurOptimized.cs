// Stand-in for Unity Standard Assets: BlurOptimized, a camera image effect; nothing is drawn, so it only keeps its enabled state.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : MonoBehaviour { }
}
