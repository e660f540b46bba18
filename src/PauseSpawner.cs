using UnityEngine;

/// <summary>
/// PauseSpawner pauses and resumes the emission of started EnemySpawners.
/// </summary>
public class PauseSpawner : Receiver
{
    /// <summary>
    /// Spawners that have not started are skipped, so triggering does not turn on emission early.
    /// </summary>
    public EnemySpawner[] spawners;

	//Toggle pause.
	protected override void Execute()
    {
		foreach(var spawner in spawners)
        {
            if(spawner.Started)
                spawner.EnableEmission = !spawner.EnableEmission;
        }
    }
}
