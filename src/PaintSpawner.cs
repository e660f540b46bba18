/*
 * At Start, samples ground points along the line from this object to `to`, casting along its up
 * axis every StepDist. Each Update paints a spot at every pending point once it is on screen, or
 * at once when spawnOffscreen is set. A per-node done flag prevents repainting until ResetActor
 * clears every flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class PaintSpawner : GameActor
{
    public GameObject to;
    public PaintType paintType;
    public bool spawnOffscreen;

    /// <summary>
    /// A struct, so each loop copies the node, changes it and writes it back to the list.
    /// </summary>
    private struct Node
    {
        public Vector3 position;
        public bool done;
    }
    /// <summary>
    /// Stays empty without `to`.
    /// </summary>
    private List<Node> nodes = new List<Node>();

    public override void ResetActor()
    {
        for (int i = 0; i < nodes.Count; ++i)
        {
            Node node = nodes[i];
            node.done = false;
            nodes[i] = node;
        }
    }

    protected override void Start()
    {
        base.Start();

        //get a list of all points to paint
        if (to)
        {
            Vector3 diff = to.transform.position - transform.position;
            // Example: distance 10 with StepDist 3 gives 3 samples at offsets 0, 3 and 6; the end
            // point itself is not sampled.
            int sampleCount = (int)(diff.magnitude / GD.PaintSpawnerData.StepDist);

            nodes = new List<Node>();
            for (int i = 0; i < sampleCount; ++i)
            {
                RaycastHit hit;

                // Samples whose ray finds no ground are dropped, so nodes can be shorter than
                // sampleCount.
                if (Physics.Raycast(transform.position + (diff.normalized * i * GD.PaintSpawnerData.StepDist),
                    transform.up, out hit, GD.PaintSpawnerData.RaycastDist, GameManager.LM_COLLISIONS))
                {
                    Node node = new Node();
                    node.position = hit.point;
                    nodes.Add(node);
                }
            }
        }
    }

    private void Update()
    {
        for (int i = 0; i < nodes.Count; ++i)
        {
            Node node = nodes[i];
            if (!node.done)
            {
                if (spawnOffscreen || GM.IsSphereOnScreen(node.position, 1))
                {
                    // Painted once, then marked done.
                    GM.PaintSpot(node.position, paintType, spawnOffscreen);
                    node.done = true;
                    nodes[i] = node;
                }
            }
        }
    }

    public override int GetCollectableCount()
    {
        // Goldink counts one collectable per assist-sphere diameter of length: 10 units with
        // radius 0.5 gives 10; other paint types count 0.
        return paintType == PaintType.Goldink ?
            Mathf.RoundToInt(Vector3.Distance(to.transform.position, transform.position) / (GD.GoldinkAssit.GetComponent<SphereCollider>().radius * 2)) :
            0;
    }
}
