/*
 * Holds four per-side flags, each true by default, with no behaviour of its own.
 */
using UnityEngine;

public class TileKill : MonoBehaviour
{
    public bool top = true;
    public bool bottom = true;
    public bool left = true;
    public bool right = true;
}
