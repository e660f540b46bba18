using System;
using UnityEngine;

/// <summary>
/// Overlay data is an entity being an atom of the FX.
/// </summary>
public class Overlay : ScriptableObject
{	
	/// <summary>
	/// The overlay object containing the renderers (rendering mask and backgrounding).
	/// </summary>
    public GameObject overlayObject;
	
	/// <summary>
	/// The mask texture.
	/// </summary>
    public Texture2D maskTexture;
	
	/// <summary>
	/// The particle system of each overlay.
	/// </summary>
    public ParticleSystem particles;
    
	/// <summary>
	/// Initialize the specified mask and object.
	/// </summary>
	/// <param name='mask'>
	/// Mask.
	/// </param>
	/// <param name='obj'>
	/// Object.
	/// </param>
    public void Initialize(Texture2D mask, GameObject obj) {
        overlayObject = obj;
        maskTexture = mask;
    }
    
	/// <summary>
	/// Destroy the overlay and its references.
	/// </summary>
    void OnDestroy() {
        // Destroying the overlay asset also destroys the scene object it references.
        UnityEngine.Object.Destroy(overlayObject);
    }
}
