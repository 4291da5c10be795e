/// @file AnimationLoader.cs
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

/// \class AnimationLoader
/// Static class to load and keep animation data
public static class AnimationLoader
{
	private static string FILE_PATH = "AnimationSystem";
	public static Dictionary<string, float> animationDuration = new Dictionary<string, float>();
	
	// Fill the duration dictionary with data from the animation files
	private static bool initialized = false;
	public static void Init()
	{
		TextAsset[] textFiles = Resources.LoadAll<TextAsset>(FILE_PATH);
		// Durations are parsed with en-US format so a decimal point reads correctly on any device
		// locale.
		NumberFormatInfo floatFormatInfo = new CultureInfo("en-US").NumberFormat;

		foreach (TextAsset xmlText in textFiles)
		{
			XmlReader reader = XmlReader.Create(new StringReader(xmlText.text));
			
			// Only elements after the first AnimationData node are read; each element name becomes
			// a key and its Duration attribute the value.
			reader.ReadToFollowing("AnimationData");
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					string animationName = reader.Name;
					float animationDuration = float.Parse(reader.GetAttribute("Duration"), floatFormatInfo);
					
					// Add throws on a name repeated across files, and a missing Duration attribute
					// makes the parse fail.
					AnimationLoader.animationDuration.Add(animationName, animationDuration);
				}
			}
		}
		
		// Set only after all files load, so an exception leaves it false and the next lookup loads
		// again.
		initialized = true;
	}
	
	/// Get animation duration by animation name and handles errors
	/// \param animationName Name of the animation used by an animator controller
	/// \return Duration time in seconds of the used animation
	public static float GetAnimationDuration(string animationName)
	{
		// Init AnimationLoader if it hasn't been already
		if (initialized == false)
			Init();
		
		if (string.IsNullOrEmpty(animationName))
			return 0f;

		if (animationDuration.ContainsKey(animationName))
			return animationDuration[animationName];
		
		Debug.LogError("Couldn't find animation duration for animation: \"" + animationName + "\".");
		// A tiny non-zero value is returned for an unknown name, apparently to avoid a zero
		// duration downstream; an empty name returns 0.
		const float errorValue = 0.000001f;
		return errorValue;
	}
}
