/*
 * Empty marker component that Backpack looks for on Deadly colliders.
 */
using UnityEngine;

public class Liquid : MonoBehaviour {



}
