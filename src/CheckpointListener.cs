/// <summary>
/// Contract for any object that must react when a Checkpoint is passed to OnCheckpoint.
/// </summary>
public interface CheckpointListener
{
	void OnCheckpoint(Checkpoint checkpoint);
}
