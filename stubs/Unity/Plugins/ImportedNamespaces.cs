// Stand-in for namespaces the game only imports (a `using` and nothing from them): LitJson, Newtonsoft.Json,
// SmartLocalization, ImbaPReST, HuSmartFramework.Network.Http, com.Far.AD4Smart, UnityEngine.UI.
namespace LitJson { internal static class Anchor { } }
namespace Newtonsoft.Json { internal static class Anchor { } }
namespace SmartLocalization { internal static class Anchor { } }
namespace ImbaPReST { internal static class Anchor { } }
namespace HuSmartFramework.Network.Http { internal static class Anchor { } }
namespace com.Far.AD4Smart { internal static class Anchor { } }
namespace UnityEngine.UI { internal static class Anchor { } }
