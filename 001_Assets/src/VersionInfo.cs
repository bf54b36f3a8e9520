/*
 * Static accessors for build and version strings, read from msystem settings each time they are
 * used.
 */
using UnityEngine;
using Syderex.CodeExtensions;

public class VersionInfo {
	public static string BuildIdentifier{
		get{ return msystem.SettingDevLoad("Build_identifier"); }
	}

	public static int BuildNumber{
		// Parses the first two characters, so "12ab" gives 12. A shorter identifier makes
		// Substring throw.
		get{ return BuildIdentifier.Substring(0, 2).ToInt(); }
	}

	public static string BinaryVersion{
		get{ return msystem.SettingDevLoad("Version_client"); }
	}

	public static string ContentsVersion{
		get{ return msystem.SettingLoad("Version_contents"); }
	}
}
