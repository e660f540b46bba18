public static partial class Scenes
{
	static void Level1() { status = () => ""; }
}
