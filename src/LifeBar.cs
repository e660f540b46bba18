/*
 * Scales and moves a bar sprite vertically from its starting values toward endY and endScaleY by a
 * ratio. Start records the starting values, so UpdateSize and ResetActor rely on it having run.
 */
using UnityEngine;

public class LifeBar : GameActor {
    public float endY, endScaleY;
    SpriteRenderer barSprite;
    float initY, initScaleY;

    public Color Color {
        set { barSprite.color = value;  }
    }

    public override void ResetActor() {
        barSprite.transform.localScale = new Vector3(barSprite.transform.localScale.x, initScaleY, barSprite.transform.localScale.z);
        barSprite.transform.localPosition = new Vector3(barSprite.transform.localPosition.x, initY, barSprite.transform.localPosition.z);
    }

    protected override void Start () {
        base.Start ();
        barSprite = GetComponent<SpriteRenderer>();
        initY = barSprite.transform.localPosition.y;
        initScaleY = barSprite.transform.localScale.y;
	}

    /// <summary>
    /// Lerp clamps the ratio to 0..1, where 0 gives the start and 1 the end. Example: initScaleY 1,
    /// endScaleY 0 and ratio 0.25 give scale 0.75.
    /// </summary>
    public void UpdateSize(float ratio) {
        barSprite.transform.localScale = new Vector3(barSprite.transform.localScale.x, Mathf.Lerp(initScaleY, endScaleY, ratio), barSprite.transform.localScale.z);
        barSprite.transform.localPosition = new Vector3(barSprite.transform.localPosition.x, Mathf.Lerp(initY, endY, ratio), barSprite.transform.localPosition.z);
    }

    /// <summary>
    /// Returns the maximum world-space corner of the sprite's bounds.
    /// </summary>
    public Vector3 GetExtremity() {
        return barSprite.bounds.max;
    }
}
