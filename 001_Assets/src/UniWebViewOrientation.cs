/// <summary>
/// The orientation of UniWebView.
/// </summary>
public enum UniWebViewOrientation
{
  /// <summary>
  /// Portrait mode.
  /// </summary>
  Portrait,
  /// <summary>
  /// LandScape mode.
  /// </summary>
  LandScape
}
