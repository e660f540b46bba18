/*
 * Plays Level1 frame by frame through Engine to check painting, the powers, wall and ceiling
 * sticking, bouncing, the geyser, wind and the cheat keys. Each test loads a fresh scene, moves
 * the player by setting its position and drives the pad by setting axes and pressing buttons. Put,
 * Hold and StartWithPowers all advance the engine themselves, so the state a test asserts on is
 * the state after their last frame. Most tests end by checking that Engine.Errors is empty.
 */
using UnityEngine;
using Xunit;

public class PaintTests
{
	/// <summary>
	/// These shortcuts read the singletons on every access, so they always point at the scene that
	/// was loaded last.
	/// </summary>
	static PlayerController Player { get { return PlayerController.Instance; } }
	static Vector3 At { get { return Player.transform.position; } }
	static GameManager GM { get { return GameManager.Instance; } }

	/// <summary>Level1 from the host's start, walk-in done, and the three powers taken from their zones.</summary>
	static void StartWithPowers()
	{
		Boot.Scene("Level1");
		Engine.Step(60);
		// Each zone gets 160 frames, which is longer than the NoInputs lock seen in the first
		// test. That lock is still on 141 frames after entering a zone and gone by 151.
		foreach (float x in new[] { 85f, 89f, 93f }) { Put(x, 10); Engine.Step(160); }
	}

	static void Put(float x, float y)
	{
		Player.transform.position = new Vector3(x, y, 0);
		// One frame is stepped so that triggers and physics react to the new position before the
		// caller asserts.
		Engine.Step(1);
	}

	/// <summary>
	/// Axis values stay set until they are overwritten, which is why Hold returns the stick to (0,
	/// 0).
	/// </summary>
	static void Stick(float x, float y) { Input.SetAxis("Joypad_Analog_Horizontal", x); Input.SetAxis("Joypad_Analog_Vertical", y); }

	/// <summary>Holds the buttons with the stick at (x, y) for some frames, then lets go of everything.</summary>
	static void Hold(float x, float y, int frames, params string[] buttons)
	{
		Stick(x, y);
		foreach (string b in buttons) Input.Press(b);
		Engine.Step(frames);
		foreach (string b in buttons) Input.Release(b);
		Stick(0, 0);
	}

	/// <summary>
	/// Takes the first collider on the collision layer within 0.1 of the point; indexing an empty
	/// result throws.
	/// </summary>
	static Collider TileAt(float x, float y) { return Physics.OverlapSphere(new Vector3(x, y, 0), 0.1f, GameManager.LM_COLLISIONS)[0]; }

	[Fact]
	public void EachPowerZoneGrantsItsPowerAndThePowerAnimationUnlocksTheControls()
	{
		Boot.Scene("Level1");
		Engine.Step(60);
		SauceMachine gun = Player.SauceMachine;
		// The player starts with none of the three powers.
		Assert.False(gun.water || gun.stickyPaint || gun.bouncyPaint);
		Put(85, 10);
		Assert.True(gun.water);
		Assert.Equal(LockControlType.NoInputs, GameManager.LockControl);
		// After 141 frames the controls are still locked; ten frames later they are free again.
		Engine.Step(140);
		Assert.Equal(LockControlType.NoInputs, GameManager.LockControl);
		Engine.Step(10);
		Assert.Equal(LockControlType.None, GameManager.LockControl);

		Put(89, 10);
		Engine.Step(150);
		Put(93, 10);
		Engine.Step(150);
		Assert.True(gun.stickyPaint && gun.bouncyPaint);
		Assert.Equal(LockControlType.None, GameManager.LockControl);
		// Taken once: walking back through a zone locks nothing.
		Put(89, 10);
		Assert.Equal(LockControlType.None, GameManager.LockControl);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShotsPaintTheCeilingWaterCleansItAndHoldingStickyAimingDownPaintsTheFloor()
	{
		StartWithPowers();
		// Under the ceiling (y 22-24), aiming up: a sticky shot paints the tile it hits.
		Put(30, 10);
		Collider ceiling = TileAt(31, 23);
		Assert.Null(GM.GetOverlay(ceiling.gameObject));
		// Aims upward for two frames before firing, so the shot leaves already pointing at the
		// ceiling.
		Hold(0, 1, 2);
		Hold(0, 1, 20, "B");
		// Reads a single pixel of the tile's overlay mask and compares it with the colour the game
		// data assigns to sticky paint.
		Color mask = GM.GetOverlay(ceiling.gameObject).maskTexture.GetPixel(4, 2);
		Assert.Equal(GM.gameData.GetPaintMaskColor(PaintType.StickyPaint), mask);
		Assert.Equal(PaintType.StickyPaint, GM.GetPaintType(new Vector3(30, 22, 0), 1, 0.5f));

		Engine.Step(10);
		// X washes the spot back to no paint, and Y then repaints it bouncy. The 10-frame gaps
		// separate each shot from the one before.
		Hold(0, 1, 20, "X");
		Assert.Equal(PaintType.None, GM.GetPaintType(new Vector3(30, 22, 0), 1, 0.5f));
		Engine.Step(10);
		Hold(0, 1, 20, "Y");
		Assert.Equal(PaintType.BouncyPaint, GM.GetPaintType(new Vector3(30, 22, 0), 1, 0.5f));

		// Holding B and aiming down while running lays sticky paint ahead, and the player reads it underfoot.
		Put(44, 10);
		// Stick (1, -1) means running right while aiming down.
		Hold(1, -1, 20, "B");
		Assert.Equal(PaintType.StickyPaint, Player.PaintGround);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void StickyPaintHoldsThePlayerOnAWallAndACeilingAndBouncyPaintBouncesOffAWall()
	{
		StartWithPowers();
		// Jumping at the hanging wall (x 98-100, from y 14) with sticky paint: stuck; a jump leaves it to the left.
		Put(93, 10);
		Hold(1, 0, 20, "A_and_Jump", "B");
		Stick(1, 0);
		Engine.Step(20);
		Assert.Equal(PlayerState.StuckToWall, Player.State);
		// Center plus half-width gives the player's right edge, which must rest on the wall face
		// at x 98.
		Assert.Equal(98f, At.x + Player.Box.bounds.extents.x, 3);
		Stick(0, 0);
		Boot.Hold("A_and_Jump", 5);
		Assert.Equal(PlayerState.Jumping, Player.State);
		// Negative x velocity means the jump carried the player left, away from the wall.
		Assert.True(Player.Velocity.x < 0);

		// Under the ceiling (x 102-106, bottom at y 16): stuck with sticky paint, a jump drops from it.
		Engine.Step(60);
		Put(104, 10);
		// With the stick neutral, a jump while holding B rises straight into the ceiling.
		Hold(0, 0, 30, "A_and_Jump", "B");
		Assert.Equal(PlayerState.StuckToCeiling, Player.State);
		Engine.Step(2);
		Boot.Hold("A_and_Jump", 1);
		Assert.Equal(PlayerState.Falling, Player.State);

		// Bouncy paint on the wall throws the player back off it.
		Engine.Step(60);
		Put(93, 10);
		// Y stays held through the approach so bouncy paint goes onto the wall. The loop stops on
		// the first WallBouncing frame, before that state can change.
		Input.Press("Y");
		Hold(1, 0, 20, "A_and_Jump");
		Stick(1, 0);
		for (int i = 0; i < 20 && Player.State != PlayerState.WallBouncing; i++) Engine.Step(1);
		Input.Release("Y");
		Assert.Equal(PlayerState.WallBouncing, Player.State);
		Assert.True(Player.Velocity.x < 0);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BouncyPaintOnTheFloorBouncesThePlayerAndWaterOnAStickyWallDropsIt()
	{
		StartWithPowers();
		Put(88, 10);
		// The spot is two units ahead of the player, who reaches it after walking right for 15
		// frames.
		GM.PaintSpot(new Vector3(90, 10, 0), PaintType.BouncyPaint);
		Hold(1, 0, 15);
		Assert.Equal(PlayerState.GroundBouncing, Player.State);
		Assert.True(Player.Velocity.y > 0);

		Engine.Step(60);
		GM.PaintSpot(new Vector3(98, 15, 0), PaintType.StickyPaint);
		GM.PaintSpot(new Vector3(98, 17, 0), PaintType.StickyPaint);
		// The single frame stepped by Put is enough to stick to the painted wall.
		Put(97.25f, 15);
		Assert.Equal(PlayerState.StuckToWall, Player.State);
		// Both sticky spots are washed off; two frames later the player is no longer held.
		GM.PaintWaterRadius(new Vector3(98, 15.9f, 0), true);
		GM.PaintWaterRadius(new Vector3(98, 17, 0), true);
		Engine.Step(2);
		Assert.Equal(PlayerState.Falling, Player.State);
	}

	[Fact]
	public void PaintIsReadOnItsTileButNotBesideIt()
	{
		Boot.Scene("Level1");
		Engine.Step(60);
		GM.PaintSpot(new Vector3(91.4f, 10, 0), PaintType.BouncyPaint);
		Assert.Equal(PaintType.BouncyPaint, GM.GetPaintType(new Vector3(91.4f, 10, 0), 2, 0.25f));
		// The same query a few units to the side of the spot finds no paint.
		Assert.Equal(PaintType.None, GM.GetPaintType(new Vector3(87.2f, 10, 0), 2, 0.25f));
	}

	[Fact]
	public void DeathWipesThePaintFromTheLevel()
	{
		Boot.Scene("Level1");
		Engine.Step(60);
		GM.PaintSpot(new Vector3(50, 10, 0), PaintType.StickyPaint);
		Assert.Equal(PaintType.StickyPaint, GM.GetPaintType(new Vector3(50, 10, 0), 1, 0.25f));
		// The overlay object is kept so the test can check that it gets destroyed.
		GameObject overlay = GM.GetOverlay(TileAt(51, 9).gameObject).overlayObject;
		Player.Die();
		// Leaves 150 frames for the death and respawn to play out.
		Engine.Step(150);
		Assert.Equal(PlayerState.Grounded, Player.State);
		Assert.Equal(PaintType.None, GM.GetPaintType(new Vector3(50, 10, 0), 1, 0.25f));
		Assert.Null(GM.GetOverlay(TileAt(51, 9).gameObject));
		// Unity's overloaded == reports a destroyed object as null even while the C# reference
		// still exists.
		Assert.True(overlay == null);
	}

	[Fact]
	public void TheGeyserRisesWhenItsZoneIsEnteredAndLiftsThePlayerAndWindPushesButNotInTheNoWindZone()
	{
		Boot.Scene("Level1");
		Engine.Step(60);
		Put(108, 10);
		Engine.Step(5);
		Assert.Equal(PlayerState.OnGeyser, Player.State);
		Engine.Step(60);
		// After 60 frames on the geyser the player has risen above y 19.
		Assert.True(At.y > 19);
		Assert.Equal(PlayerState.OnGeyser, Player.State);

		Put(92, 24);
		Engine.Step(12);
		Assert.True(Player.OnWind);
		Assert.True(At.x > 93);
		// Velocity is zeroed so no momentum from the wind carries into the check in the no-wind
		// zone.
		Player.Velocity = Vector3.zero;
		Put(86, 24);
		Engine.Step(12);
		Assert.False(Player.OnWind);
		// Inside the no-wind zone the x position must not change at all.
		Assert.Equal(86f, At.x, 3);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheGeyserZoneEnteredAgainSwitchesItOffAndThePlayerFalls()
	{
		Boot.Scene("Level1");
		Engine.Step(60);
		Put(108, 10);
		Engine.Step(60);
		Assert.Equal(PlayerState.OnGeyser, Player.State);
		// Walking into the zone a second time turns the geyser off, and the player lands back at y
		// 10.
		Put(108, 10);
		Engine.Step(30);
		Assert.Equal(PlayerState.Grounded, Player.State);
		Assert.Equal(10f, At.y, 3);
	}

	[Fact]
	public void WithFullCheatsTheKeysToggleFlyAndInvincibilityHopCheckpointsAndForceTheExit()
	{
		Boot.Scene("MainMenu");
		// Cheats are set before Level1 loads, so the level starts with full cheats.
		Assets.GameData.Cheats = CheatMode.Full;
		Engine.LoadScene("Level1");
		Engine.Step(60);
		float y = At.y;
		Input.SetKey(KeyCode.LeftShift, true);
		// LeftShift with the stick held up flies the player more than 15 units higher in 10
		// frames.
		Hold(0, 1, 10);
		// Back while flying steps through the powers: water first.
		Boot.Hold("Reset", 1);
		Engine.Step(1);
		Input.SetKey(KeyCode.LeftShift, false);
		Assert.True(At.y > y + 15);
		Assert.True(Player.SauceMachine.water);
		Assert.False(Player.SauceMachine.stickyPaint);
		Engine.Step(60);

		Input.SetKey(KeyCode.I, true);
		Engine.Step(1);
		Input.SetKey(KeyCode.I, false);
		Engine.Step(1);
		Assert.True(Player.cheatInvincible);
		Player.Die();
		Assert.NotEqual(PlayerState.Dead, Player.State);

		Input.SetKey(KeyCode.KeypadPlus, true);
		Engine.Step(1);
		Input.SetKey(KeyCode.KeypadPlus, false);
		// KeypadPlus moves to the next checkpoint and places the player exactly on its spawn
		// position.
		Assert.Same(GM.checkPoints[1], GM.CurrentCheckpoint);
		Assert.Equal(GM.checkPoints[1].PlayerPositionNoOffset, At);

		Input.SetKey(KeyCode.C, true);
		Engine.Step(2);
		Input.SetKey(KeyCode.C, false);
		Engine.Step(120);
		// Holding C forces the exit; 120 frames later the Hub scene is active.
		Assert.Equal("Hub", Boot.Active);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WithoutCheatsTheCheatKeysDoNothing()
	{
		Boot.Scene("Level1");
		Engine.Step(60);
		Input.SetKey(KeyCode.LeftShift, true);
		Input.SetKey(KeyCode.KeypadPlus, true);
		Engine.Step(2);
		Assert.False(Player.cheatFly);
		// Without cheats the checkpoint stays at index 0.
		Assert.Same(GM.checkPoints[0], GM.CurrentCheckpoint);
	}
}
