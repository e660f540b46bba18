/*
 * Holds one menu stop's four neighbours, the per-direction camera dip flags, an optional animator
 * and the scene it loads.
 */
using UnityEngine;

public class MainMenuItem : MonoBehaviour
{
	public MainMenuItem leftItem;
	public bool moveBackwardL;

	public MainMenuItem rightItem;
	public bool moveBackwardR;

	public MainMenuItem topItem;
	public bool moveBackwardT;

	public MainMenuItem bottomItem;
	public bool moveBackwardB;

	public Animator animator;

	public string sceneName;
}
