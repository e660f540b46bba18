using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class EnemyTests
{
	readonly ITestOutputHelper output;
	public EnemyTests(ITestOutputHelper o) { output = o; }

	[Fact]
	public void Scratch()
	{
		Boot.Scene("Arena");
		Engine.Step(60);
		PlayerController.Instance.transform.position = new Vector3(290, 10, 0);
		for (int i = 0; i < 200; i++)
		{
			Engine.Step(1);
			Shooter s = Object.FindObjectsOfType<Shooter>().First(x => !(x is ShooterWater));
			output.WriteLine(Time.frameCount + " " + s.CurrentState + " " + s.transform.position + " bullets " + Object.FindObjectsOfType<PaintBullet>().Length + " player " + PlayerController.Instance.State + " " + string.Join(",", Object.FindObjectsOfType<PaintBullet>().Select(b => b.transform.position.ToString())));
		}
		output.WriteLine(string.Join("\n", Engine.Errors));
	}
}
