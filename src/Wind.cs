/*
 * Game actor whose reset does nothing and whose Start only runs the base.
 */
using UnityEngine;

public class Wind : GameActor
{
    public override void ResetActor()
    {
        
    }

    protected override void Start()
    {
        base.Start();
    }
}
