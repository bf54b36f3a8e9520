// Stand-in for CEvent of Stan's Assets "Flash Like Events" (UnionAssets.FLE); the repo holds its delegates.
namespace UnionAssets.FLE
{
	public class CEvent { }
}
