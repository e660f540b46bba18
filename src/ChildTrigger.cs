/*
 * Passes trigger enter, stay and exit events from a child collider up to its parent, or to its
 * grandparent when grandParent is set, so a script higher in the hierarchy can react to a trigger
 * volume placed on a child.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class ChildTrigger : MonoBehaviour {
    public bool grandParent = false;

    void OnTriggerEnter(Collider col) {
        if (grandParent) {
            // SendMessage calls the handler on every MonoBehaviour of the target, and
            // DontRequireReceiver stops an error being logged when none has one; the parent is
            // read on each event, so reparenting takes effect at once.
            transform.parent.parent.SendMessage("OnTriggerEnter", col, SendMessageOptions.DontRequireReceiver);
        } else {
            transform.parent.SendMessage("OnTriggerEnter", col, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnTriggerStay(Collider col) {
        if (grandParent) {
            transform.parent.parent.SendMessage("OnTriggerStay", col, SendMessageOptions.DontRequireReceiver);
        } else {
            transform.parent.SendMessage("OnTriggerStay", col, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnTriggerExit(Collider col) {
        if (grandParent) {
            transform.parent.parent.SendMessage("OnTriggerExit", col, SendMessageOptions.DontRequireReceiver);
        } else {
            transform.parent.SendMessage("OnTriggerExit", col, SendMessageOptions.DontRequireReceiver);
        }
    }
}
