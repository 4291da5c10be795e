/*
 * Static helpers that load sprites and materials by path from Unity Resources folders.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteAnimationManager
{
	public SpriteAnimationManager() {}

	public static Dictionary<string, Sprite> LoadFrames(string atlasName, string spriteName) {
		Dictionary<string, Sprite> toReturn = new Dictionary<string, Sprite>();
		
		Sprite[] spriteParts = Resources.LoadAll<Sprite>(atlasName);
		for(int i = 0; i < spriteParts.Length; ++i) {
			// This is a substring match: for example, spriteName "walk" keeps both "walk_0" and
			// "walk_1", keyed by their names. Add throws if two parts have the same name.
			if (spriteParts[i].name.Contains(spriteName)) {
				toReturn.Add(spriteParts[i].name, spriteParts[i]);
			}
		}
		
		return toReturn;
	}

	public static Sprite LoadFrame(string spriteName) {
		return Resources.Load<Sprite>(spriteName);
	}

	public static Material LoadMaterial(string materialName) {
		return Resources.Load<Material>(materialName);
	}
}
