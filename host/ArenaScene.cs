public static partial class Scenes
{
	static void Arena() { status = () => ""; }
}
