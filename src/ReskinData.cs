using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reskin data follows a set of specific naming for sprites to swich between a kind of each in prefabs.
/// </summary>
public class ReskinData : ScriptableObject
{
	/// <summary>
	/// The sprites list.
	/// </summary>
	public List<Sprite> sprites;
	
	/// <summary>
	/// The sprites hashtable > increase perfs.
	/// </summary>
	Dictionary<string, int> table;
	
	
	/// <summary>
	/// Returns the sprite by its name.
	/// </summary>
	/// <returns>The reskined sprite.</returns>
	/// <param name="s">The override sprite to find.</param>
	public Sprite GetReskinedSprite(Sprite s) {
		// The table is built lazily on first use. Sprites added to the list afterwards are never
		// indexed.
		if(table == null) CreateTable();
		// Lookup is by name, so two sprites with the same name make CreateTable throw. A name
		// missing from the list throws KeyNotFoundException.
		return sprites[table[s.name]];
	}
	
	/// <summary>
	/// Creates the table.
	/// </summary>
	void CreateTable() {
		table = new Dictionary<string, int>(sprites.Count);
		for(int i=0; i<sprites.Count; i++) {
			table.Add(sprites[i].name, i);
		}
	}
}
