/// <summary>
/// FX layer indices of AudioManager, for sounds that play on a layer of their own.
/// </summary>
public static class BackgroundMusicLayer
{
	public const int Layer3 = 3;
}
