// 파일들이 using 만 하는 네임스페이스
namespace Syderex.CodeExtensions { }
namespace Syderex.OwlNGUIExtensions { }
namespace Veltalor.Networks { }
namespace Veltalor.CommunicationBetweenClientAndServer { }
namespace OwlAsset { }
namespace OwlAudioManagerComponent { }
namespace Definitions { }
namespace GameDefine { }
