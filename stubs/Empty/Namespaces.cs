// Stand-ins for LitJson, Doozy.Engine.UI, Doozy.Engine.Progress, Smile.Web, UnityEngine.UI.Extensions and Stores:
// the scripts only name these namespaces in `using` lines; C# needs a type in a namespace for `using` to compile.
namespace LitJson { internal static class NamespaceAnchor { } }
namespace Doozy.Engine.UI { internal static class NamespaceAnchor { } }
namespace Doozy.Engine.Progress { internal static class NamespaceAnchor { } }
namespace Smile.Web { internal static class NamespaceAnchor { } }
namespace UnityEngine.UI.Extensions { internal static class NamespaceAnchor { } }
namespace Stores { internal static class NamespaceAnchor { } }
