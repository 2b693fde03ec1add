// Stand-in for Cinemachine: src only names the namespace in a using, so it holds no public type.
namespace Cinemachine
{
    internal static class CinemachineNamespace
    {
    }
}
