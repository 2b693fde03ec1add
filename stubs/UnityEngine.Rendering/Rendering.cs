// Stand-in for Unity's UnityEngine.Rendering: Volume, the post-processing volume component HouseObject
// references (no renderer, so it holds no settings).
namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
    }
}
