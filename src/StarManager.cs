/*
 * Tracks collected stars. CurrentScore is the live value, and ResetActor puts it back to the score
 * saved at the last checkpoint.
 */
using UnityEngine;

public class StarManager : GameActor, CheckpointListener  {
    private int levelScore = 0;
	private int savedScore = 0;
	private int currentScore = 0;

	public int CurrentScore {
		get {
			return (currentScore);
		}
		set {
			currentScore = value;
		}
	}

	public override void ResetActor() {
		levelScore = savedScore;
		CurrentScore = levelScore;
        HUD.Instance.SetScore(CurrentScore);
	}

	protected override void Start() {
		base.Start();
		Checkpoint.Register(this);
		HUD.Instance.SetScore(CurrentScore);
	}

	public int Add(int count) {
		CurrentScore += count;
		if (CurrentScore < 0) {
			// The score is clamped at zero, and Add returns the amount actually applied: with a
			// score of 3, Add(-5) leaves 0 and returns -3.
			count -= CurrentScore;
			CurrentScore = 0;
		}
		HUD.Instance.SetScore(CurrentScore);
		return (count);
	}

	public void AddToLevelScore (int count) {
		levelScore = Mathf.Max (0, levelScore + count);
	}

    public void OnCheckpoint(Checkpoint checkpoint) {
		// A checkpoint saves levelScore plus the collectables counted by that checkpoint.
		savedScore = levelScore + checkpoint.GetCollectableCount();
    }
}
