using UnityEngine;

/// <summary>
/// Script responsible for scrolling the background in a loop in the menu
/// </summary>
public class ScrollingBackgroundMenu : MonoBehaviour {

	public Vector2 scrollSpeed = Vector2.zero;

	Material material;

	void Start () 
	{
		material = GetComponent<MeshRenderer>().material;
	}
	

	void Update () 
	{
		// The offset keeps growing. The loop relies on the texture wrap mode.
		material.mainTextureOffset += scrollSpeed * Time.deltaTime;
	}
}
