/*
 * Copies GD.MineData's collectable count into its ElectronicTrigger at Start. On the first frame
 * the trigger reports Destroyed, it plays the bulb explosion feedback once; ResetActor clears that
 * one-shot flag.
 */
using UnityEngine;

public class Mine : GameActor
{
    private ElectronicTrigger electroTrigger;
    private bool destroyed;

    public override void ResetActor()
    {
        if(!NoReset)
        {
            destroyed = false;
        }
    }

    protected override void Start()
    {
        base.Start();

        electroTrigger = GetComponent<ElectronicTrigger>();
        electroTrigger.CollectableCount = GD.MineData.CollectableCount;
    }

    private void LateUpdate()
    {
        if(!destroyed && electroTrigger.Destroyed)
        {
            GD.FeedbackData.BulbExplode.Play(transform.position, null, true);
            destroyed = true;
        }
    }

    public override int GetCollectableCount()
    {
        return GD.MineData.CollectableCount;
    }
}
