// Stand-in for Unity Standard Assets' blur image effect: a component that draws nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Blur : MonoBehaviour { }
}
