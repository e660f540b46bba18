/*
 * Holds a list of positions shared by the recorder and the curve.
 */
using System.Collections.Generic;
using UnityEngine;

public class MetricPointList : ScriptableObject {
    public List<Vector3> points;
}
