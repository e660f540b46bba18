/*
 * Draws pointList as a line offset from its first point and tracks the highest offset. Start
 * clears the shared list, so only points added afterwards are drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class MetricCurve : MonoBehaviour {
    public MetricPointList pointList;

    [HideInInspector]
    public Vector3 highestPoint = Vector3.zero;

    void Start() {
        pointList.points = new List<Vector3>();
    }

    public void UpdatePointList() {
        LineRenderer lRend = GetComponent<LineRenderer>();
        lRend.SetVertexCount(pointList.points.Count);
        int i = 0;
        highestPoint = Vector3.zero;
        Vector3 pos;
        foreach (var point in pointList.points) {
            pos = point - pointList.points[0];
            lRend.SetPosition(i++, pos);
            // highestPoint starts at zero and stays zero if no point rises above the first.
            if (highestPoint.y < pos.y) {
                highestPoint = pos;
            }
        }
    }
}
