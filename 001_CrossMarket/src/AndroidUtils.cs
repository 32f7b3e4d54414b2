/// <summary>
/// Exposes a version-code property whose getter always throws PlatformNotSupportedException.
/// </summary>
public static class AndroidUtils {
	public static int VersionCode {
		get {
			throw new System.PlatformNotSupportedException();
		}
	}
}
