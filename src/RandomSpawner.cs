/*
 * While toggled on, it runs an endless loop: wait 0.5 to 3 seconds, open the door, wait half a
 * second, drop a random enemy at the spawner's position, then close. Each spawned character is
 * NoReset, frozen with unfreezing disabled, worth no collectables, and has any AimingRadius child
 * removed. ResetActor stops the loop.
 */
using UnityEngine;
using System.Collections;

public class RandomSpawner : GameActor
{
    AudioSource audioSource;
	bool open;
    bool enableSpawn = false;

    public override void ResetActor()
    {
        GetComponent<Animator>().Play("Idle");
        open = false;
        // Stopping all coroutines cancels a pending spawn, but characters already spawned stay in
        // the scene.
        StopAllCoroutines();
        enableSpawn = false;
    }

    void Awake()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
    }

    IEnumerator Coroutine_Spawn()
    {
        while(true)
        {
            // Wait until the next spawn
            yield return new WaitForSeconds(Random.Range(0.5f, 3));
            
            // Play FX
            Open (true);
            
            // Wait for Anim
            yield return new WaitForSeconds(0.5f);
            
            //Decide what to spawn
            int enemy = Random.Range(1,5);
            
            //Instantiate stuff
			GameCharacter character;
			// Random.Range(1,5) with ints excludes 5, so the values 1 to 4 each pick one prefab
			// and 4 gives the water shooter.
			if(enemy == 1) character = Instantiate(GD.CommonEnemyData.PrefabGoombase);
			else if(enemy == 2) character = Instantiate(GD.CommonEnemyData.PrefabChicken);
			else if(enemy == 3) character = Instantiate(GD.CommonEnemyData.PrefabShooter);
            else character = Instantiate(GD.CommonEnemyData.PrefabShooterWater);

			character.NoReset = true;
			character.FreezeBehavior = true;
            character.AllowUnfreeze = false;
			character.transform.position = transform.position;
			// A drag of 2 damps the frozen character's velocity.
			character.GetComponent<Rigidbody>().drag = 2;

			ElectronicTrigger t = character.GetComponent<ElectronicTrigger>();
			if(t)
			{
				t.CollectableCount = 0;
			}

			// Find returns null when there is no such child, and the destroy is then skipped.
			Transform ar = character.transform.Find("AimingRadius");
			if(ar)
			{
				Destroy(ar.gameObject);
			}

			Open (false);
        }
    }

    void Open(bool val)
	{
		if(open != val)
		{
			GetComponent<Animator>().Play (val? "Open" : "Close");
			open = val;
		}
	}
    
    public override void OnGenericTriggerEnter()
    {
        // Each generic trigger flips spawning on or off; the string-based start allows the
        // string-based stop.
        enableSpawn = !enableSpawn;
        if(enableSpawn)
            StartCoroutine ("Coroutine_Spawn");
        else
            StopCoroutine ("Coroutine_Spawn");
    }

	public void PlayDoorOpenSound()
	{
		GD.SoundData.SpawnerDoorOpen.Setup(audioSource, 0, true);
	}
	
	public void PlayDoorCloseSound()
	{
		GD.SoundData.SpawnerDoorClose.Setup(audioSource, 0, true);
	}
}
