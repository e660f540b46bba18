/*
 * Stores one level-design element's progression requirement, allowed and excluded inputs,
 * difficulty and repeat limit.
 */
using UnityEngine;
using System.Collections.Generic;

public class LDElement : ScriptableObject {
    [Range(0, 2)]
    public int requiredProgression = 0;
    public List<LDElement> input;
    public List<LDElement> inputExclude;
    [Range(1, 8)]
    public int difficulty = 1;
    [Range(1, 4)]
    public int maxRepeats = 1;
}
