// Stand-in for the parts of other packages that the scripts import: Unity Visual Scripting's
// IsDestroyed, and the namespaces MyBox and Corsair.Mongle, from which nothing is used (each
// holds one internal marker so that the namespace exists).
namespace Unity.VisualScripting
{
    public static class UnityObjectUtility
    {
        public static bool IsDestroyed(this UnityEngine.Object target) => target is not null && target == null;
    }
}

namespace MyBox
{
    internal static class Marker { }
}

namespace Corsair.Mongle
{
    internal static class Marker { }
}
