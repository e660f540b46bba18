/*
 * Moves a letter toward its splasher's HUD icon, aiming at the point where a camera ray through
 * the icon hits the Default layer. The lerp factor grows by ratioSpeed per second; the letter is
 * destroyed within 3 units or on reset.
 */
using UnityEngine;

public class SplasherLetterFeedback : GameActor
{
    public int splasherIndex;
    float ratio;
    public float ratioSpeed = 0.5f;
    public override void ResetActor()
    {
        Destroy(this.gameObject);
    }

    protected override void Start()
    {
        base.Start();
    }

    void LateUpdate()
    {
        RaycastHit hit;
        Physics.Raycast(PlayerCamera.Instance.Camera.ScreenPointToRay(HUD.Instance.GetSplasherIconScreenPos(splasherIndex)), out hit, 1000, 1 << LayerMask.NameToLayer("Default"));

        ratio += Time.deltaTime * ratioSpeed;
        transform.position = Vector3.Lerp(transform.position, hit.point, ratio);

        if(Vector3.Distance(hit.point, transform.position) < 3)
            Destroy(this.gameObject);
    }
}
