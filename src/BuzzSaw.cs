/*
 * Gives the saw a random whole-degree roll between 0 and 359 around its forward axis when it
 * starts.
 */
using UnityEngine;

public class BuzzSaw : MonoBehaviour
{
    private void Start ()
    {
        RandomizeRotation();
    }

    public void RandomizeRotation()
    {
        transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360), Vector3.forward);
    }
}
