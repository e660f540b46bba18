/*
 * Clears the shared point list, then adds this object's position every 0.1 s until pointCount
 * points exist. Recording waits until the player ground- or wall-bounces, or falls right after
 * sticking to a ceiling.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MetricRecorder : MonoBehaviour {
    public MetricPointList pointList;
    public int pointCount = 30;

    void Start () {
        pointList.points = new List<Vector3>();
        StartCoroutine(Coroutine_Record());
    }

    IEnumerator Coroutine_Record() {
        // prevState carries the last frame's state so the change from ceiling to falling can be
        // detected.
        PlayerState prevState = PlayerState.Grounded;
        while (PlayerController.Instance.State != PlayerState.GroundBouncing && PlayerController.Instance.State != PlayerState.WallBouncing &&
            !(PlayerController.Instance.State == PlayerState.Falling && prevState == PlayerState.StuckToCeiling)) {
            prevState = PlayerController.Instance.State;
            yield return null;
        }
        print("RECORDING");
        while (pointList.points.Count < pointCount) {
            pointList.points.Add(transform.position);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
