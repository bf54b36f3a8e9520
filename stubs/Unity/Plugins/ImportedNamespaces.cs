// Stand-in for namespaces the game only imports (a `using` and nothing from them): LitJson, Newtonsoft.Json,
// SmartLocalization, UnityEngine.UI.
namespace LitJson { internal static class Anchor { } }
namespace Newtonsoft.Json { internal static class Anchor { } }
namespace SmartLocalization { internal static class Anchor { } }
namespace UnityEngine.UI { internal static class Anchor { } }
