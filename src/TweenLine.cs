/*
 * Reconfigures the first tween on the parent's tween component so it slides the parent along a
 * straight segment. The segment comes from the path's first two vertices, or else from this
 * object's local position. This object is then moved up to the grandparent so it stays put while
 * the parent travels.
 */
using UnityEngine;
using Holoville.HOTween.Core;

public class TweenLine : GameActor {
	public bool autoStart = true;
	[Range(0, 1)]
	public float cycleOffset;
	public bool reverse;
	[Tooltip("Will automatically set the duration from a speed if Speed is greater than 0")]
	public float speed;

	private Holoville.HOTween.Tweener tweener;

	public override void ResetActor () {
		if (cycleOffset != 0) {
			tweener.GoToAndPlay(cycleOffset * tweener.duration);
		}
		
		if (!autoStart) {
			tweener.Pause();
		}
	}
	
	void Awake() {
		Transform parent = transform.parent;
		HOTweenComponent tween = parent.GetComponent<HOTweenComponent>();
		if (tween) {
			var parms = new Holoville.HOTween.TweenParms();

			var path = GetComponent<Ferr2D_Path>();
			Vector2 pathSegment = path ? path.pathVerts[1] - path.pathVerts[0] : new Vector2(transform.localPosition.x, transform.localPosition.y);
			// The final argument makes the move relative to the parent's starting position.
			parms.Prop("localPosition", reverse ? new Vector3(-pathSegment.x, -pathSegment.y) : new Vector3(pathSegment.x, pathSegment.y), true);

			parms.Delay(tween.tweenDatas[0].delay);
			parms.TimeScale(tween.tweenDatas[0].timeScale);
			parms.Loops(tween.tweenDatas[0].loops, tween.tweenDatas[0].loopType);
			parms.UpdateType(tween.tweenDatas[0].updateType);
			parms.Ease(tween.tweenDatas[0].easeType);
			// Keeping the tweener alive lets ResetActor seek it again later.
			parms.AutoKill(false);

			tween.tweenDatas[0].propDatas[0].endValVector3 = pathSegment;

			tweener = tween.generatedTweeners[0];
			// Speed sets the duration: a segment of length 6 at speed 2 takes 3 seconds.
			tweener.ResetAndChangeParms(Holoville.HOTween.TweenType.To, speed > 0 ? pathSegment.magnitude / speed : tween.tweenDatas[0].duration, parms);

			parent.gameObject.AddComponent<MovingObject>();

			// Reparent
			transform.parent = parent.parent;

			// Reverse starts the parent at the far end, e.g. shifted by (4, 0) before tweening by
			// (-4, 0) back.
			if (reverse) {
				parent.transform.position += new Vector3(pathSegment.x, pathSegment.y);
			}

			// An offset of 0.25 on a 3-second tween starts it 0.75 seconds in.
			if (cycleOffset != 0) {
				tweener.GoToAndPlay(cycleOffset * tweener.duration);
			}

			if (!autoStart) {
				tweener.Pause();
			}
		}
	}
}
