/*
 * Spawns enemies one set at a time from the enemies array while emission is on. Setting
 * EnableEmission starts or stops Coroutine_Spawn, which spawns one enemy and then starts itself
 * again for the next set. Spawned Sentinels report back through RemoveEnemy; once the last set has
 * spawned and no spawned enemy remains, Finish fires the ElectronicTrigger and, after its unlock
 * delay, lowers the static AlertedSpawnerCount. All spawners share two statics:
 * AlertedSpawnerCount drives the jingle and the arena music, and TotalEnemies is checked against
 * maxTotal before each spawn.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Per-spawn settings: the enemy type, the wait before it emerges, and an optional wait for this
/// spawner to be cleared or for another spawner's currentIndex to reach waitForSpawner_Index.
/// </summary>
[System.Serializable]
public class EnemySet
{
	public Enemy enemyType = Enemy.Fly;

	public float spawnDelay = 1;
	public bool waitForClean = false;
	
	public EnemySpawner waitForSpawner_Ref = null;
	public int waitForSpawner_Index = 0;
}

public class EnemySpawner : Trigger
{
	ElectronicTrigger electroTrig;
    Animator gyroAnimation;
    public static int AlertedSpawnerCount = 0;

    public bool playMusic = true;
    public bool playJingle = true;
    
    bool _enableEmission = false;
    public bool EnableEmission
    {
        get { return _enableEmission; }
        set
        {
            // Turning emission on is refused once every set has spawned (enemyIndex equals the
            // array length).
            if (_enableEmission == value || (value && enemyIndex == enemies.Length))
                return;
            
            _enableEmission = value;
            if (_enableEmission)
            {
                if (AlertedSpawnerCount == 0 && playJingle)
                    GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_FightStarts);
                
                // Started makes sure this spawner is counted in AlertedSpawnerCount only once,
                // even when emission is toggled several times.
                if (!Started)
                {
                    Started = true;
                    UpdateAlertedSpawnerCount(true);
                }

                StartCoroutine("Coroutine_Spawn");
            }
            else
            {
                StopCoroutine("Coroutine_Spawn");
                Open(false);
                gyroAnimation.Play("GyroOff");
            }
        }
    }
    public bool Started{ get; private set; }
    public bool Destroyed { get { return destroyed; } }
	public int collectableCount;
	public int initialDelay;
    /// <summary>
    /// maxTotal is compared with the static TotalEnemies, so the cap counts enemies from every
    /// spawner.
    /// </summary>
    public int maxTotal = 30;
    public static int TotalEnemies;
    
    public bool infinite;
    
    int activeEnemiesCount;
    int remainingEnemies;
	public EnemySet[] enemies;
	int enemyIndex;
	/// <summary>
	/// Starts at -1 and goes up by one per spawn, plus once more after the final set is cleared;
	/// other spawners compare it with their waitForSpawner_Index.
	/// </summary>
	int currentIndex = -1;
	
	bool open;
	bool destroyed;

    public override void ResetActor()
    {
        base.ResetActor();

        EnableEmission = false;
        gyroAnimation.Play("GyroOff");
        
        // With NoReset, which a checkpoint sets while emission is on, the progress counters below
        // are kept and only emission is stopped.
        if (NoReset) return;

        Started = false;
        activeEnemiesCount = 0;
        enemyIndex = 0;
        currentIndex = -1;
        animator.Play ("Idle");
        open = false;
        destroyed = false;
        remainingEnemies = enemies.Length;
    }
	
	protected override void Awake()
	{
        base.Awake();

        electroTrig = GetComponentInChildren<ElectronicTrigger>();
        electroTrig.CollectableCount = collectableCount;
        electroTrig.UnlockDelay = true;
        electroTrig.ShakeCam = GD.CommonEnemyData.SpawnerShakeParameters;
        gyroAnimation = electroTrig.transform.GetChild(0).GetComponent<Animator>();
        remainingEnemies = enemies.Length;
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
        animator = GetComponent<Animator>();
	}

	public override int GetCollectableCount ()
	{
		int total = 0;
		foreach(EnemySet es in enemies)
		{
			switch (es.enemyType)
			{
                case Enemy.Fly: case Enemy.FlyShooter:
			        total += GD.FlyData.CollectableCount; break;
			    case Enemy.Goombase: total += GD.GoombaseData.CollectableCount; break;
			    case Enemy.Shooter: total += GD.ShooterData.CollectableCount; break;
			}
		}
		// Sums over the sets by type, with FlyShooter counted as a Fly and any other type adding
		// nothing; for example, two Flies and a Shooter give 2×Fly + Shooter + collectableCount.
		return total + collectableCount;
	}
	
	public void RemoveEnemy(Sentinel enemy)
	{
        activeEnemiesCount--;
        TotalEnemies--;
        // An infinite spawner only tracks the live counts and never finishes from here.
        if (infinite)
            return;
        
        remainingEnemies--;
        
        // Finish runs only when the last set has spawned and its last live enemy is gone.
        if (activeEnemiesCount == 0 && enemyIndex == enemies.Length)
            Finish();
    }
    
    void Finish ()
    {
        electroTrig.OnGenericTriggerEnter();
        StartCoroutine(Coroutine_NotifyNoMoreEnemies());
        destroyed = true;
    }
    
    IEnumerator Coroutine_NotifyNoMoreEnemies()
    {
        // The count update and the music change wait for the trigger's unlock delay.
        yield return new WaitForSeconds(GD.ElectronicTriggerData.UnlockDelay);
        
        UpdateAlertedSpawnerCount(false);
        
        animator.Play ("Finished");
        GD.CommonEnemyData.GenericPoof.Play(transform.position, null, true);
    }
	
	IEnumerator Coroutine_Spawn()
	{
        if (enemyIndex == 0 && !infinite)
            yield return new WaitForSeconds(GD.CommonEnemyData.SpawnerInitialDelay);
		EnemySet es = enemies[enemyIndex];

		while(TotalEnemies >= maxTotal)
		{
			yield return null;
		}

		if(currentIndex == -1 && initialDelay != 0)
		{
			yield return new WaitForSeconds(initialDelay);
		}
		
		// waitForClean takes precedence over waitForSpawner_Ref; in both cases the door closes and
		// the gyro turns off while waiting.
		if(es.waitForClean)
		{
			yield return new WaitForSeconds(1);
			
			Open (false);
			gyroAnimation.Play ("GyroOff");
			
			while(activeEnemiesCount > 0)
			{
				yield return null;
			}
		}
		else if(es.waitForSpawner_Ref)
		{
			yield return new WaitForSeconds(1);
			
			Open(false);
			gyroAnimation.Play ("GyroOff");
			
			while(es.waitForSpawner_Ref.currentIndex < es.waitForSpawner_Index)
			{
				yield return null;
			}
		}

        gyroAnimation.Play("GyroOn");
		yield return new WaitForSeconds (es.spawnDelay);

        // Spawning is held while the player is inside the no-spawn radius, and the cap is checked
        // again because other spawners may have spawned during the waits.
        while (Vector3.Distance(PlayerController.Instance.BoxCenter, transform.position) < GD.CommonEnemyData.SpawnerNoSpawnRadius)
        {
            yield return null;    
        }

		while(TotalEnemies >= maxTotal)
		{
			yield return null;
		}
		
        currentIndex++;

		Sentinel spawned;
		// Any type other than Fly, Goombase and FlyShooter spawns a Shooter.
		if(es.enemyType == Enemy.Fly) spawned = Instantiate(GD.CommonEnemyData.PrefabFly);
		else if(es.enemyType == Enemy.Goombase) spawned = Instantiate(GD.CommonEnemyData.PrefabGoombase);
        else if (es.enemyType == Enemy.FlyShooter) spawned = Instantiate(GD.CommonEnemyData.PrefabFlyShooter);
		else spawned = Instantiate(GD.CommonEnemyData.PrefabShooter);
        
		spawned.ParentSpawner = this;
		spawned.isSpawned = true;
        spawned.playGreat = !infinite;
        spawned.StartAlerted = true;
		spawned.transform.position = transform.position;
		spawned.snapOnGround = false;
		
		activeEnemiesCount++;
		TotalEnemies++;
		enemyIndex++;
        
		Open (true);
		
		// An infinite spawner wraps back to the first set, so it never reaches the else branch
		// below.
		if(infinite && enemyIndex == enemies.Length)
			enemyIndex = 0;
		
		if(enemyIndex < enemies.Length){
            // The next set is chained by starting the coroutine again by name, so the string-based
            // StopCoroutine in EnableEmission can stop it; chaining stops while the player is
            // dead.
            if (PlayerController.Instance.State != PlayerState.Dead)
                StartCoroutine("Coroutine_Spawn");
        }
		else {
            // After the last set, this waits for every live enemy to be removed and then raises
            // currentIndex once more, which lets a spawner waiting with waitForSpawner_Index equal
            // to the number of sets continue.
            yield return new WaitForSeconds(1);
            gyroAnimation.Play ("GyroOff");
			Open (false);

			while(activeEnemiesCount > 0)
			{
				yield return null;
			}
			currentIndex ++;		
		}
	}

	public override void OnGenericTriggerEnter()
	{
		base.OnGenericTriggerEnter();
		// Each generic trigger toggles emission. If emission ends up off, either because it was on
		// or because turning it on was refused after all sets spawned, Finish runs.
		EnableEmission = !EnableEmission;
        if (!EnableEmission)
            Finish();
        else
            electroTrig.ShowKeyParticles(true);
	}

	void Open(bool val)
	{
		if(open != val)
		{
			animator.Play (val? "Open" : "Close");
			open = val;
		}
	}
	protected override void OnSetNoReset(){
		base.OnSetNoReset();
		electroTrig.NoReset = true;
	}
	public override void OnCheckpoint (Checkpoint p)
	{
		base.OnCheckpoint (p);
		
		// A checkpoint reached while emission is on keeps this spawner's progress through later
		// resets.
		if(EnableEmission)
		{
			NoReset = true;
		}
	}
	
	Animator animator;
	AudioSource audioSource;
	
	/// <summary>
	/// Both door sounds reuse the single AudioSource added in Awake.
	/// </summary>
	public void PlayDoorOpenSound()
	{
		GD.SoundData.SpawnerDoorOpen.Setup(audioSource, 0, true);
	}
	
	public void PlayDoorCloseSound()
	{
		GD.SoundData.SpawnerDoorClose.Setup(audioSource, 0, true);
	}

    void UpdateAlertedSpawnerCount(bool add)
    {
        if (add)
        {
            // The first spawner to become alerted mutes layers and restarts the arena layer 1.5 s
            // later; when the count drops back to zero, the arena layer stops, the layers are
            // unmuted and slow motion is triggered. Mathf.Max keeps the count from going negative.
            if (AlertedSpawnerCount == 0 && playMusic)
            {
                GM.AudioManager.MuteLayers(2);
                StartCoroutine(CoroutineArenaMusicStart());
            }
            AlertedSpawnerCount++;
        }
        else
        {
            AlertedSpawnerCount = Mathf.Max(AlertedSpawnerCount-1, 0);
            if (AlertedSpawnerCount == 0 && playMusic)
            {
                GM.AudioManager.StopLayer(MusicLayerID.ARENA);
                GM.AudioManager.UnmuteLayers(2);
                GM.SlowMotion(1, 0.3f);
            }
        }
    }

    IEnumerator CoroutineArenaMusicStart()
    {
        yield return new WaitForSeconds(1.5f);
        GM.AudioManager.RestartLayer(MusicLayerID.ARENA);
    }
}
