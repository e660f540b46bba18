/*
 * Holds only a public white flag and defines no behaviour.
 */
using UnityEngine;

public class AmbiantOcclusionFix : MonoBehaviour {

    public bool white;
}
