/*
 * Relays a method name to parentObject through Unity's SendMessage.
 */
using UnityEngine;

public class ParentExecuteFunction : MonoBehaviour {
	public GameObject parentObject;

	public void ParentExecute(string functionName) {
		parentObject.SendMessage(functionName);
	}
}
