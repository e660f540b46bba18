using UnityEngine;

/// <summary>
/// The HUB data to display medals on the hub screen.
/// </summary>
public class HubData : ScriptableObject {
	/// <summary>
	/// The no medal sprite shows if the player didn't reached any medal for this level.
	/// </summary>
	public Sprite NoMedal_Sprite,
		
		/// <summary>
		/// The platine medal sprite.
		/// </summary>
		PlatineMedal_Sprite,
		
		/// <summary>
		/// The gold medal sprite shows if the player reached the gold medal for this level.
		/// </summary>
		GoldMedal_Sprite,
		
		/// <summary>
		/// The silver medal sprite shows if the player reached the silver medal for this level.
		/// </summary>
		SilverMedal_Sprite,
		
		/// <summary>
		/// The bronze medal sprite shows if the player reached the bronze medal for this level.
		/// </summary>
		BronzeMedal_Sprite,
		
		/// <summary>
		/// The complete sprite.
		/// </summary>
		Complete_Sprite,
		
		/// <summary>
		/// The uncomplete sprite.
		/// </summary>
		Uncomplete_Sprite,

		/// <summary>
		/// The locked sprite.
		/// </summary>
		Locked_Sprite;

	/// <summary>
	/// The medal silhouette sprite. Its use is set by the code that reads it.
	/// </summary>
	public Sprite MedalSilhouette_Sprite;
	
	/// <summary>
	/// The door led off.
	/// </summary>
	public Sprite DoorLedOff_Sprite,
		
		/// <summary>
		/// The door led no.
		/// </summary>
		DoorLedNo_Sprite,
		
		/// <summary>
		/// The door led yes.
		/// </summary>
		DoorLedYes_Sprite,
		
		/// <summary>
		/// The door led all.
		/// </summary>
		DoorLedAll_Sprite;
		
	/// <summary>
	/// The medal colors.
	/// </summary>
	public Color[] MedalColors;
}
