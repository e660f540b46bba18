public static partial class Scenes
{
	static void Mechanisms() { status = () => ""; }
}
