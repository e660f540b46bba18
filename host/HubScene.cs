public static partial class Scenes
{
	static void Hub() { status = () => ""; }
}
