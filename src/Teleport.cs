using UnityEngine;

/// <summary>
/// Teleport teleports the game object either to his initial position or it's current position. If setParent is on, move the object to match the Teleport's position (like a dynamic parent).
/// </summary>
public class Teleport : Receiver
{
    public bool teleport = true; //Teleport the game object immediately to the Teleport transform.
    public bool setParent; //Teleports the game object to follow the Teleport transform (dynamic parent).

    public bool x = true; //Match the Teleport's X axis motion.
    public bool y = true; //Match the Teleport's Y axis motion.

    public GameObject toTeleport;

    /// <summary>
    /// When set, a second trigger stops the following; otherwise the object follows until reset.
    /// </summary>
    public bool switchOnTrigger;

    Vector3 initialPosition;
    Vector3 previousPosition;

    bool triggered = false;

    public override void ResetActor()
    {
        base.ResetActor();
        
        if(!NoReset)
        {
            // Resets the object to where it was in Start.
            toTeleport.transform.position = initialPosition;

            previousPosition = transform.position;
            triggered = false;
        }
    }

	//Remember the game object's position.
	protected override void Start ()
    {
        base.Start();
        initialPosition = toTeleport.transform.position;
    }

	//If child mode is on, apply the Teleport's motion to the object after some actors did change his position. (Ex: The windwheel).
	void LateUpdate ()
    {
        if (triggered)
        {
            // Adds only the frame's movement delta, so an offset taken at teleport time is kept;
            // the Z position is untouched.
            toTeleport.transform.position += new Vector3(x ? transform.position.x - previousPosition.x : 0, 
                y ? transform.position.y - previousPosition.y : 0,
                0);
            previousPosition = transform.position;
        }
    }

	//Teleport the object.
	protected override void Execute ()
    {
        if (!triggered)
        {
            if (teleport)
            {
                if (x || y)
                {
                    // Z is forced to 0.
                    toTeleport.transform.position = new Vector3(x ? transform.position.x : toTeleport.transform.position.x,
                        y ? transform.position.y : toTeleport.transform.position.y, 0);
                }
            }

            if(setParent)
            {
                // The reference position is taken first, so the first LateUpdate adds no jump.
                previousPosition = transform.position;
                triggered = true;
            }
        }
        else
        {
            if(switchOnTrigger)
                triggered = false;
        }
    }
}
