// Stand-in for the Unity engine: namespaces that files in src/ import but take nothing from
// (UnityEngine.Events, UnityEngine.UI, UnityEngine.Scripting). Each holds only a marker so that
// the `using` directives compile.
namespace UnityEngine.Events
{
    internal class NamespaceMarker
    {
    }
}

namespace UnityEngine.UI
{
    internal class NamespaceMarker
    {
    }
}

namespace UnityEngine.Scripting
{
    internal class NamespaceMarker
    {
    }
}
