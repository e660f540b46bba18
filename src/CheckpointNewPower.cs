/*
 * Defines a control-locking checkpoint that grants the player a paint power once. `Start` decides
 * whether the power is still missing; if the player already has it, the beam is hidden and the
 * trigger only validates. When granting, it locks controls through the base class, gives the
 * power, hides the beam and plays the unlock sound over briefly muted music.
 */
using UnityEngine;

public class CheckpointNewPower : LockControlTrigger
{
	public PaintPower power;

    public enum PaintPower
    {
        Water, Sticky, Bouncy, Speedink, Antiwater
    }

	Transform beam;
	private bool givePower = true;

    protected override void Start()
    {
        base.Start();
		// Only `Water`, `Sticky` and `Bouncy` are checked, so for `Speedink` and `Antiwater`
		// `givePower` stays true.
		switch (power) {
			case PaintPower.Water:
			givePower = !PlayerController.Instance.SauceMachine.water;
			break;
			case PaintPower.Sticky:
			givePower = !PlayerController.Instance.SauceMachine.stickyPaint;
			break;
			case PaintPower.Bouncy:
			givePower = !PlayerController.Instance.SauceMachine.bouncyPaint;
			break;
		}
        beam = transform.FindChild("Visual");
        if (givePower)
        {
            // Water shows the water capsule, Sticky the sticky one, and any other power the bouncy
            // capsule sprite.
            beam.FindChild("Capsule").GetComponent<SpriteRenderer>().sprite = 
                        power == PaintPower.Water ?
                        PlayerController.Instance.CD.WaterCaps : 
                        power == PaintPower.Sticky ? 
                        PlayerController.Instance.CD.StickyCaps :
                        PlayerController.Instance.CD.BouncyCaps;
        }
        else
        {
            beam.gameObject.SetActive(false);
        }
    }

    public override int GetCollectableCount()
    {
        return 20;
    }

    protected override void NotifyClients()
    {
		// Without a power to give, `base.NotifyClients` is skipped, so controls are not locked;
		// `Validate` only records a checkpoint when `isCheckpoint` is set.
		if (givePower)
		{
			base.NotifyClients();
			switch (power)
			{
				case PaintPower.Water:
				// Ownership is checked again at trigger time.
				if (!PlayerController.Instance.SauceMachine.water)
					PlayerController.Instance.GetWaterPower();
				break;
				case PaintPower.Sticky:
				if (!PlayerController.Instance.SauceMachine.stickyPaint)
					PlayerController.Instance.GetStickyPower();
				break;
				case PaintPower.Bouncy:
				if (!PlayerController.Instance.SauceMachine.bouncyPaint)
					PlayerController.Instance.GetBouncyPower();
				break;
			}
			beam.gameObject.SetActive(false);
			GM.AudioManager.MuteLayers(0.1f);
			GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_Unlock);
		}
		else
		Validate();
    }
}
