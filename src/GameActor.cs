using UnityEngine;
using System.Collections;

/// <summary>
/// Dispatch the ResetActor event to all GameActors registered
/// </summary>
public abstract class GameActor : MonoBehaviour
{

	/// <summary>
	/// Method to implement by each actor to reset it's state
	/// </summary>
	public abstract void ResetActor();

	/// <summary>
	/// Setting NoReset always runs OnSetNoReset, even when the value does not change.
	/// </summary>
	private bool _noReset = false;
	/// <summary>
	/// When set to true, an actore won't be reset on Checkpoint load
	/// </summary>
	public bool NoReset
	{
		get
		{
			return _noReset;
		}
		set
		{
			_noReset = value;
			OnSetNoReset();
		}
	}

	public static GameData GD
	{
		get
		{
			return GameData.Instance;
		}
	}

	public static GameManager GM
	{
		get{
			return GameManager.Instance;
		}
	}

	/// <summary>
	/// The GameManager must still exist when an actor is destroyed, or this unsubscribe fails.
	/// </summary>
	protected virtual void OnDestroy()
	{
		GM.Reset -= ResetActor;
	}

	protected virtual void Start()
	{
		//if game manager doesn't exist in the scene this call will generate an error
		//so it is preferable that one of the class deriving from Game Actor instanciate the Singleton 
		//by calling GameManager.Instance

		GM.Reset += ResetActor;
	}

	/// <summary>
	/// Return the number of collectables included in the actor, defaults to  0
	/// </summary>
	/// <returns>The collectable count.</returns>
	public virtual int GetCollectableCount()
	{
		return 0;
	}

	/// <summary>
	/// Snaps to the centre of a 2-unit cell, for example x = 5.3 gives 2*2+1 = 5. The int cast
	/// truncates toward zero, so negative positions snap toward the origin.
	/// </summary>
	protected void AutoSnap()
	{
		transform.position = new Vector3((int)(transform.position.x/GameManager.BLOC_SIZE)*GameManager.BLOC_SIZE + GameManager.HALF_BLOC_SIZE , (int)(transform.position.y/GameManager.BLOC_SIZE)*GameManager.BLOC_SIZE + GameManager.HALF_BLOC_SIZE, 0);
	}

	/// <summary>
	/// Snaps x to an even cell edge, for example 5.3 gives 4. It also forces z to 0.
	/// </summary>
	protected void AutoSnapX()
	{
		transform.position = new Vector3((int)(transform.position.x/GameManager.BLOC_SIZE)*GameManager.BLOC_SIZE, transform.position.y, 0);
	}

	/// <summary>
	/// Centres x in its 2-unit cell and puts y on the cell's bottom edge.
	/// </summary>
	protected void AutoSnapBottomEdge()
	{
		transform.position = new Vector3((int)(transform.position.x/GameManager.BLOC_SIZE)*GameManager.BLOC_SIZE+GameManager.HALF_BLOC_SIZE, (int)(transform.position.y/GameManager.BLOC_SIZE)*GameManager.BLOC_SIZE, 0);
	}

	/// <summary>
	/// When a ElectronicTrigger initializes itself
	/// Only used by ElectronicTrigger
	/// </summary>
	public virtual void OnGenericTriggerInit(){}

	/// <summary>
	/// When a ElectronicTrigger enters
	/// Only used by ElectronicTrigger
	/// </summary>
	public virtual void OnGenericTriggerEnter(){}

	protected virtual void OnSetNoReset()
	{
		
	}


	protected virtual void LockValidationInputs()
	{
		GameManager.ValidationInputLocked = true;
	}

	protected virtual void UnlockValidationInputs()
	{
		GameManager.ValidationInputLocked = false;
	}

	/// <summary>
	/// Inputs stay locked for the given duration. Stopping this coroutine early leaves them locked.
	/// </summary>
	protected IEnumerator CoroutineLockValidationInputs(float duration)
	{
		LockValidationInputs();
		yield return new WaitForSeconds(duration);
		UnlockValidationInputs();
	}

}
