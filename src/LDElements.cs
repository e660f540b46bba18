/*
 * Groups level-design elements with a start element and run and difficulty limits.
 */
using System.Collections.Generic;
using UnityEngine;

public class LDElements : ScriptableObject {
    public LDElement startElement;

    public List <LDElement> Elements;

    public int MaxConsecutiveRuns = 4;
    public int MaxDifficulty = 10;
    public int MaxOverDifficulty = 3;
}
