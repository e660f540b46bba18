using UnityEngine;

/// <summary>
/// The Tile is an entity of one existing surface prefab and the TileSet it belongs to.
/// </summary>
public class Tile {
	
	/// <summary>
	/// The prefab tile.
	/// </summary>
	public GameObject prefabTile;
	
	
	/// <summary>
	/// The tile set.
	/// </summary>
	public TileSet tileSet;
}

/// <summary>
/// The Tile Set is a data model use to get sprites by their index or their position.
/// Most of this data are used in editor to assemble level with it.
/// </summary>
public class TileSet : ScriptableObject {
    /// <summary>
    /// The tag.
    /// </summary>
    public TileTag tag;
    
	/// <summary>
    /// Tags availbale : 
	/// - Basic are any sticky and slide-capatible baseline surface
	/// - Grid are any sticky and non-slide-capatible baseline surface
	/// - Sticky are surface such as spikes for instance : nothing can slide on this surface
	/// - Bouncy are, as their name says, boosting bouncing forces
	/// - Speedy are speed bump : accelerate on one direction, decelerate on the opposit one, does nothing along the surface
	/// - NoPaint surfaces can accept anything regarding slide or sticky properties but no projection coud affect them (usefull when levels deal with rendering)
	/// </summary>
    public enum TileTag {
        /// <summary>
        /// The names returned by Tag must stay in step with these values. Any value not listed
        /// becomes "Speedy".
        /// </summary>
        Basic,
        NoPaint,
        Grid,
        Sticky,
        Bouncy,
        Speedy
    }

    /// <summary>
    /// Gets the tag string.
    /// </summary>
    /// <value>The tag.</value>
    public string Tag {
        get {
            return tag == TileTag.Basic? "Basic": tag == TileTag.NoPaint? "NoPaint": tag == TileTag.Grid? "Grid" : (tag == TileTag.Sticky ? "Sticky" : (tag == TileTag.Bouncy ? "Bouncy" :  "Speedy"));
        }
    }
    
	/// <summary>
	/// The sorting order.
	/// </summary>
	public int sortingOrder;
	
	/// <summary>
	/// The associated sprites.
	/// Be carreful to use powers of two as sizes.
	/// </summary>
	public Sprite[] sprites;
    
	/// <summary>
	/// The base texture used to generated the ambiant occlusion.
	/// </summary>
	public Texture2D baseTexture;
	
	/// <summary>
	/// The associated friend TileSet array.
	/// Basically tells you what tileset can be lied to this set in the tile editor.
	/// </summary>
    public TileSet[] friends;
}
