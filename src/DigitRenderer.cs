using UnityEngine;

/// <summary>
/// Renders a number through all its children as digit sprites.
/// </summary>
public class DigitRenderer : MonoBehaviour {

	/// <summary>
	/// The number to render.
	/// </summary>
	int number;
	public int Number {
		
		get { return number; }
		set {
			number = value;
			
			// Negative numbers put a '-' here, which int.Parse rejects.
			string str = string.Empty + number;
			int thisChild = 0;
			// Digits are written least significant first, starting at child 0, so there must be at
			// least as many children as digits.
			for(int i = str.Length-1; i >= 0; i--) {
				transform.GetChild(thisChild).GetComponent<SpriteRenderer>().sprite = GameActor.GD.digitSprites[int.Parse(str[i]+string.Empty)];
				++thisChild;
			}
			// Unused leading children are blanked, so a shorter number leaves no old digits
			// behind.
			for(; thisChild < transform.childCount; ++thisChild) transform.GetChild(thisChild).GetComponent<SpriteRenderer>().sprite = null;
		}
	}
}
