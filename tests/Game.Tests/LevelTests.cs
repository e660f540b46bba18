/*
 * Drives Level1 through the test host one step at a time and checks the level's behaviour: the
 * locked walk-in and HUD at start, running and jumping, checkpoints and respawn, deadly zones, the
 * late-jump window, the out-of-bounds grace and the pause menu. Each test loads the scene, moves
 * the player with Put and advances with Engine.Step, so every assertion depends on how many steps
 * have run since the last move. Axes set through Input keep acting until they are set back to 0.
 */
using UnityEngine;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// Resolved through the singleton on every read, so after a scene reload it reaches the new
	/// player.
	/// </summary>
	static PlayerController Player { get { return PlayerController.Instance; } }
	/// <summary>
	/// Read fresh each time; copy it into a local to compare positions before and after steps.
	/// </summary>
	static Vector3 At { get { return Player.transform.position; } }

	/// <summary>Level1 from the host's start, with the walk-in to checkpoint 0 done.</summary>
	static void StartLevel()
	{
		Boot.Scene("Level1");
		// Tests that start here rely on these 60 steps having ended the locked walk-in.
		Engine.Step(60);
	}

	/// <summary>The player's highest point over the next frames (from where it is now).</summary>
	static float Highest(int frames)
	{
		// Starts from the current height, so a player who only falls returns its starting y.
		float top = At.y;
		// Sampling after every single step catches the peak; bigger steps could skip it.
		for (int i = 0; i < frames; i++) { Engine.Step(1); top = Mathf.Max(top, At.y); }
		return top;
	}

	static void Put(float x, float y)
	{
		Player.transform.position = new Vector3(x, y, 0);
		// One step lets triggers see the new position before the caller asserts, as with the
		// checkpoint count right after Put.
		Engine.Step(1);
	}

	[Fact]
	public void LevelStartMakesTheHudWalksThePlayerInLockedThenShowsTheHudAndStartsTheMusic()
	{
		Boot.Scene("Level1");
		// Two steps in, the HUD exists but the walk-in still holds the controls.
		Engine.Step(2);
		Assert.Equal("HUD(Clone)", HUD.Instance.name);
		Assert.Equal(LockControlType.NoInputsNoCamOffset, GameManager.LockControl);
		Assert.True(Engine.StateOf(HUD.Instance.levelName) != "ShowUp");
		// The third AudioSource on the audio object is the one checked as music, so the component
		// order matters.
		AudioSource music = GameManager.Instance.AudioManager.AudioObject.GetComponents<AudioSource>()[2];
		Assert.False(music.isPlaying);
		float x = At.x;
		// Pushing left while locked still moves the player right, which shows the walk-in ignores
		// input.
		Input.SetAxis("Joypad_Analog_Horizontal", -1);
		Engine.Step(10);
		Assert.True(At.x > x);

		// After 62 steps in all, control is back, the player is at or past checkpoint 0 and the
		// HUD shows the level title.
		Engine.Step(50);
		Assert.Equal(LockControlType.None, GameManager.LockControl);
		Assert.True(At.x >= GameManager.Instance.checkPoints[0].PlayerPosition.x);
		Assert.Equal("ShowUp", Engine.StateOf(HUD.Instance.levelName));
		Assert.Equal("First steps", HUD.Instance.levelName.GetComponentInChildren<TextMesh>().text);
		Assert.True(music.isPlaying);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ThePlayerRunsJumpsFallsAtTheCappedSpeedAndLandsOnGroundAndOneWayPlatform()
	{
		StartLevel();
		float x = At.x;
		Input.SetAxis("Joypad_Analog_Horizontal", 1);
		Engine.Step(20);
		Input.SetAxis("Joypad_Analog_Horizontal", 0);
		Assert.True(At.x > x + 3);
		Engine.Step(30);
		x = At.x;
		// The keyboard key moves the player as the analog axis does.
		Boot.Hold("Keyboard_Left", 20);
		Assert.True(At.x < x - 3);
		Engine.Step(40);

		// Under the one-way platform (top at y 14): a held jump passes up through it, then lands on it.
		Put(25, 10);
		Input.Press("A_and_Jump");
		Engine.Step(1);
		Assert.Equal(PlayerState.Jumping, Player.State);
		// Measured while the button is still held, so this is the full jump.
		float top = Highest(30);
		Input.Release("A_and_Jump");
		Assert.True(top > 14);
		Engine.Step(30);
		Assert.Equal(PlayerState.Grounded, Player.State);
		Assert.Equal(14f, At.y, 3);

		// A tap jump rises less than a held one; a long fall stops at the capped speed and lands on the ground.
		Boot.Hold("A_and_Jump", 1);
		float tapTop = Highest(30);
		// The tap's rise from the platform must be smaller than the held rise from the ground at y
		// 10: a held peak of 17 rises 7, so the tap must peak below 21.
		Assert.True(tapTop - 14 < top - 10);
		// High above the ground, so 50 steps of falling reach the speed cap.
		Put(60, 44);
		Engine.Step(50);
		Assert.Equal(PlayerState.Falling, Player.State);
		// Exact equality: the fall speed is clamped to the CD value, not just close to it.
		Assert.Equal(Player.CD.MaxFallSpeed, Player.Velocity.y);
		Engine.Step(30);
		Assert.Equal(PlayerState.Grounded, Player.State);
		Assert.Equal(10f, At.y, 3);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EnteringTheSecondCheckpointValidatesItOnceAndMakesItTheRespawnPoint()
	{
		StartLevel();
		Checkpoint second = GameManager.Instance.checkPoints[1];
		int reached = 0;
		// Counts every CheckpointReached event raised by the second checkpoint.
		second.CheckpointReached += c => reached++;
		Put(40, 10);
		Assert.Equal(1, reached);
		Assert.Same(second, GameManager.Instance.CurrentCheckpoint);
		// Leaving and re-entering must not raise the event again.
		Put(50, 10);
		Put(40, 10);
		Assert.Equal(1, reached);

		Player.Die();
		// 150 steps cover death and respawn.
		Engine.Step(150);
		Assert.Equal(PlayerState.Grounded, Player.State);
		Assert.Equal(second.PlayerPosition, At);
	}

	[Fact]
	public void TheDeadlyFloorAndLeavingTheLevelKillThePlayerWhoComesBackAtTheLastCheckpoint()
	{
		StartLevel();
		Vector3 respawn = GameManager.Instance.checkPoints[0].PlayerPosition;
		int resets = 0;
		// Each respawn raises Reset once, so the count tells how many deaths were handled.
		GameManager.Instance.Reset += () => resets++;
		// Below the ground line, in the deadly floor.
		Put(76, 6);
		Engine.Step(30);
		Assert.Equal(PlayerState.Dead, Player.State);
		Engine.Step(130);
		Assert.Equal(1, resets);
		Assert.Equal(PlayerState.Grounded, Player.State);
		Assert.Equal(respawn, At);

		// Out of the level on the right; death here takes longer than on the deadly floor.
		Put(114, 10);
		Engine.Step(80);
		Assert.Equal(PlayerState.Dead, Player.State);
		Engine.Step(130);
		Assert.Equal(2, resets);
		Assert.Equal(respawn, At);

		// A deadly liquid hides the backpack instead of throwing it.
		Transform backpack = Player.GetComponentInChildren<Backpack>().transform;
		// A trigger tagged deadly with a Liquid, centred at (50, 11) and scaled 4, so it covers
		// the point (50, 10) the player is put on.
		GameObject liquid = new GameObject("Liquid");
		liquid.tag = GameManager.TAG_DEADLY;
		liquid.AddComponent<BoxCollider>().isTrigger = true;
		liquid.AddComponent<Liquid>();
		liquid.transform.position = new Vector3(50, 11, 0);
		liquid.transform.localScale = new Vector3(4, 4, 4);
		Put(50, 10);
		Assert.Equal(PlayerState.Dead, Player.State);
		Assert.True(backpack.GetComponent<Rigidbody>().isKinematic);
		Assert.False(backpack.GetComponentInChildren<SpriteRenderer>().enabled);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AJumpJustAfterLeavingALedgeIsStillAcceptedButNotLater()
	{
		StartLevel();
		Put(66, 10);
		Input.SetAxis("Joypad_Analog_Horizontal", 1);
		// Walks right and stops on the first step without ground, so the jump below falls inside
		// the late-jump window.
		for (int i = 0; i < 60 && Player.State == PlayerState.Grounded; i++) Engine.Step(1);
		Input.SetAxis("Joypad_Analog_Horizontal", 0);
		Assert.Equal(PlayerState.Falling, Player.State);
		Boot.Hold("A_and_Jump", 1);
		Assert.Equal(PlayerState.Jumping, Player.State);

		// In midair with no ledge; after 15 steps of falling the window is over and the tap is
		// refused.
		Put(50, 20);
		Engine.Step(15);
		Boot.Hold("A_and_Jump", 1);
		Assert.Equal(PlayerState.Falling, Player.State);
	}

	[Fact]
	public void ComingBackIntoTheLevelWithinHalfASecondCancelsTheOutOfBoundsDeath()
	{
		StartLevel();
		Put(60, 10);
		// Leaving upward starts the out-of-bounds death; the return 10 steps later must cancel it.
		Put(60, 60);
		Engine.Step(10);
		Put(60, 10);
		Engine.Step(60);
		Assert.NotEqual(PlayerState.Dead, Player.State);
	}

	[Fact]
	public void ValidatingACheckpointMarksItsActorsNoReset()
	{
		Boot.Scene("Level1");
		Checkpoint second = GameManager.Instance.checkPoints[1];
		Trigger kept = new GameObject("Kept").AddComponent<Trigger>();
		// Set before the walk-in steps run, so the checkpoint already lists the actor when it is
		// validated.
		second.noResetActors = new GameActor[] { kept };
		Engine.Step(60);
		Assert.False(kept.NoReset);
		Put(40, 10);
		Assert.True(kept.NoReset);
	}

	[Fact]
	public void StartPausesAndResumesAndWhilePausedXReloadsTheLevelAndBGoesToTheHub()
	{
		StartLevel();
		Engine.Step(140);
		Boot.Hold("Start", 1);
		Assert.True(GameManager.Instance.Paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(HUD.Instance.pauseMenu.activeSelf);
		Vector3 paused = At;
		Engine.Step(10);
		// With timeScale 0 the player does not move during these steps.
		Assert.Equal(paused, At);
		Assert.Equal(0.1f, AudioListener.volume, 4);
		Boot.Hold("Start", 1);
		Assert.False(GameManager.Instance.Paused);
		Assert.Equal(1f, Time.timeScale);
		Engine.Step(40);
		// The volume lowered during the pause is back to full within 40 steps.
		Assert.Equal(1f, AudioListener.volume);

		Engine.Step(5);
		Boot.Hold("Start", 1);
		GameManager before = GameManager.Instance;
		Boot.Hold("X", 1);
		Assert.Equal("Level1", Boot.Active);
		// Unity's overloaded == reports the destroyed old manager as null while the reference
		// remains, which Assert.Null would not see.
		Assert.True(before == null);
		Assert.Equal(1f, Time.timeScale);

		// The reloaded level gets its own walk-in before the next pause.
		Engine.Step(200);
		Boot.Hold("Start", 1);
		Boot.Hold("B", 1);
		Assert.Equal("Hub", Boot.Active);
	}
}
