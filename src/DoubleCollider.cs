/*
 * Creates a child object carrying a copy of this object's collider, with the same transform, tag,
 * layer and enabled state, and exposes the copy through col. A box is checked first, then a
 * capsule, and otherwise a sphere is assumed.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class DoubleCollider : MonoBehaviour {
    [NonSerialized]
    public Collider col;
    BoxCollider box1, box2;

    void Awake() {
        box1 = GetComponent<BoxCollider>();
        var capsule = GetComponent<CapsuleCollider>();
        var sphere = GetComponent<SphereCollider>();
        var go = new GameObject(name + "_Collision", box1 ? typeof(BoxCollider) : capsule ? typeof(CapsuleCollider) : typeof(SphereCollider));
        // The world transform is copied before parenting, and setting the parent keeps world
        // placement, so the copy lines up with the source.
        go.transform.position = transform.position;
        go.transform.rotation = transform.rotation;
        go.transform.localScale = transform.localScale;
        if (box1) {
            box2 = go.GetComponent<BoxCollider>();
            UpdateBoxCollider();
        } else if (capsule) {
            var capsule2 = go.GetComponent<CapsuleCollider>();
            capsule2.radius = capsule.radius;
            capsule2.height = capsule.height;
            capsule2.direction = capsule.direction;
            capsule2.center = capsule.center;
        } else {
            var sphere2 = go.GetComponent<SphereCollider>();
            sphere2.radius = sphere.radius;
            sphere2.center = sphere.center;
        }
        go.transform.parent = transform;
        go.tag = tag;
        go.layer = gameObject.layer;
        go.GetComponent<Collider>().enabled = GetComponent<Collider>().enabled;
        col = go.GetComponent<Collider>();
    }

    /// <summary>
    /// Only box sources set box2, so this works only for them; call it after changing box1 to keep
    /// the copy matching.
    /// </summary>
    public void UpdateBoxCollider() {
        box2.size = box1.size;
        box2.center = box1.center;
    }
}
