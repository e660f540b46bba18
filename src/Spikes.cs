/*
 * Places a row of spike particle effects along the edges of the object's Ferr2D path and fires the
 * visible ones at random. Start walks each edge from vertex i to vertex j and puts an effect every
 * DistanceStep units, offset by normals[i], so normals and magnitudes must match the vertex count.
 * An endless coroutine then gives each on-screen effect a one-in-FxRareness chance to play on each
 * pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

public class Spikes : MonoBehaviour
{
    [HideInInspector]
    public BoxCollider[] boxColliders;
    [HideInInspector]
    public Vector2[] normals;
    [HideInInspector]
    public float[] magnitudes;

    public const int DistanceStep = 2;
    public const int FxRareness = 20;

    private List<ParticleSystem> fxs;

    void Start()
    {
        // With the renderer hidden, no effects are made and the coroutine never starts.
        if (!this.GetComponent<MeshRenderer>().enabled)
            return;
        List<Vector2> verts = this.GetComponent<Ferr2D_Path>().GetVertsRaw();

        // Create FX
        fxs = new List<ParticleSystem>();
        ParticleSystem fx = null;
        ParticleSystem.EmissionModule fxEmission;
        int i = 0, j = 1;
        Vector2 segment = Vector2.zero;
        bool closed = this.GetComponent<Ferr2D_Path>().closed;
        float k = 1;
        while (i < verts.Count)
        {
            segment = (verts[j] - verts[i]).normalized;

            Vector3 vertPos = verts[i] + normals[i] + segment * k;
            fx = Instantiate<ParticleSystem>(GameData.Instance.SpikeFX);
            fxEmission = fx.emission;
            fxEmission.enabled = false;
            fx.transform.parent = this.transform;
            fx.transform.localPosition = vertPos;
            fxs.Add(fx);

            k += DistanceStep;
            // Example: magnitudes[i] of 5 places effects at 1, 3 and 5; then k reaches 7 and the
            // walk moves on. At the last vertex a closed path wraps to vertex 0, while an open
            // path steps i past the end, which ends the loop.
            if (k > magnitudes[i])
            {
                i++;
                if (i == verts.Count - 1)
                {
                    if (closed)
                        j = 0;
                    else
                        i++;
                }
                else
                {
                    j++;
                }

                k = 1;
            }
        }

        StartCoroutine(Coroutine_SpikeFX());
    }

    IEnumerator Coroutine_SpikeFX()
    {
        int index = 0;

        while(true)
        {
            while (index < fxs.Count)
            {
                // Integer Range(0, 20) returns 0 to 19, so this passes one time in 20.
                if (UnityEngine.Random.Range(0, FxRareness) == 1 && GameManager.Instance.IsOnScreen(fxs[index].transform.position))
                {
                    ParticleSystem.EmissionModule spikeFx_em = fxs[index].emission;
                    spikeFx_em.enabled = true;
                    fxs[index].Clear();
                    fxs[index].Play();
                }

                index++;
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
            index = 0;            
        }
    }
}
