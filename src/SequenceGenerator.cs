/*
 * Holds inspector settings for sequence generation: the element set, difficulty, element and
 * checkpoint counts, a text visual and factors for each mechanic.
 */
using UnityEngine;

public class SequenceGenerator : MonoBehaviour {
    public LDElements elements;
    [Range (2, 10)]
    public int difficulty = 2;
    public int elementCount = 10;
    public int checkpointCount = 6;
    public TextMesh elementVisual;

    [Range(0, 10)]
    public int shootingFactor = 3;
    [Range(0, 9)]
    public int groundFactor = 5;
    [Range(0, 9)]
    public int wallFactor = 5;
    [Range(0, 9)]
    public int ceilingFactor = 5;
    [Range(0, 9)]
    public int geyserFactor = 2;
    [Range(0, 9)]
    public int stickFactor = 5;
    [Range(0, 9)]
    public int bounceFactor = 5;
}
