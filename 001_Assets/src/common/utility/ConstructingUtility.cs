/*
 * Reports the platform, always returning Android whatever device runs the code.
 */
using UnityEngine;

namespace Veltalor
{
public class ConstructingUtility
{

public static RuntimePlatform GetPlatform()
{
	return RuntimePlatform.Android;
}
}
}
