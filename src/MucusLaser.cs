/*
 * At Start, stretches its box collider and line vertically between the first collision surfaces
 * above and below, within 500 units. Any blob that enters then disappears.
 */
using UnityEngine;

public class MucusLaser : GameActor
{
	public override void ResetActor ()
	{}

	protected override void Start ()
	{
		base.Start ();
		
		RaycastHit hit;
		Physics.Raycast (transform.position, Vector3.up, out hit, 500, GameManager.LM_COLLISIONS);
		RaycastHit hit2;
		Physics.Raycast (transform.position, Vector3.down, out hit2, 500, GameManager.LM_COLLISIONS);

		// Without both hits, the collider keeps its original size.
		if (hit.collider && hit2.collider)
		{
			// The object moves to the lower hit, so the box centre is raised by half its height.
			transform.position = hit2.point;
			GetComponent<BoxCollider>().size = new Vector3(GetComponent<Collider>().bounds.size.x, hit.point.y - hit2.point.y, 1);
			GetComponent<BoxCollider>().center = Vector3.up * GetComponent<Collider>().bounds.size.y / 2.0f;
			GetComponent<LineRenderer>().SetPosition(1, Vector3.up * GetComponent<Collider>().bounds.size.y);
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.GetComponent<Mucus>())
		{
			col.GetComponent<Mucus>().Disappear();
		}
	}

}
