/// @file AnimationData.cs
using System;

/// Animation helper class containing name of the animation and the duration
public class AnimHelper
{
	public string name;
	public float duration;
	
	public AnimHelper(string _name)
	{
		name = _name;
		
		duration = AnimationLoader.GetAnimationDuration(name);
	}
	
	/// Constructor with differing names for animation state and blend tree state
	/// \param _name Name in the animation state
	/// \param _blendTreeName Name of the animation in the blendtree
	public AnimHelper(string _name, string _blendTreeName)
	{
		// The stored name is the blend tree name while the duration is looked up by the state
		// name.
		name = _blendTreeName;
		
		duration = AnimationLoader.GetAnimationDuration(_name);
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		
		AnimHelper helper = obj as AnimHelper;
		if (helper == null)
			return false;
		
		// Equality uses the name only, and so does the hash.
		return (name.Equals(helper.name));
	}
	
	public override int GetHashCode()
	{
		// name[0] throws on an empty name.
		return name.Length ^ name[0];
	}
}

/// \class AnimationData
/// Contains one to three animations with different emotions behind it
/// GetName returns the correct animation or the normal one if no other fits
public class AnimationData
{
	private AnimHelper normal;
	private AnimHelper happy;
	private AnimHelper angry;
	
	/// <summary>
	/// Empty or missing happy and angry names leave those moods null, so GetName and GetDuration
	/// fall back to normal.
	/// </summary>
	public AnimationData(string _normal, string _happy = "", string _angry = "", bool _separateHeadAnimation = false, bool _babyAnimation = false, bool _showPoison = true)
	{
		showPoisonEffect = _showPoison;
		
		normal = new AnimHelper(_normal);
		
		if (!string.IsNullOrEmpty(_happy))
			happy = new AnimHelper(_happy);
		
		if (!string.IsNullOrEmpty(_angry))
			angry = new AnimHelper(_angry);
		
		separateHeadAnimation = _separateHeadAnimation;
		babyAnimation = _babyAnimation;
	}
	
	/// Constructor with animation and BlendTree state name
	/// \param _normal Normal animation state
	/// \param _happy Happy animation state
	/// \param _angry Angry animation state
	/// \param _blendTreeNormal Normal blend tree state
	/// \param _blendTreeHappy Happy blend tree state
	/// \param _blendTreeAngry Angry blend tree state
	/// \param _separateHeadAnimation Is head animated separately from the body
	/// \param _babyAnimation Is this baby animation data
	/// \param _showPoison Should show poison effect
	public AnimationData(string _normal, string _happy, string _angry, string _blendTreeNormal, string _blendTreeHappy, string _blendTreeAngry, bool _separateHeadAnimation = false, bool _babyAnimation = false, bool _showPoison = true)
	{
		showPoisonEffect = _showPoison;
		
		normal = new AnimHelper(_normal, _blendTreeNormal);
		
		if (!string.IsNullOrEmpty(_happy))
			happy = new AnimHelper(_happy, _blendTreeHappy);
		
		if (!string.IsNullOrEmpty(_angry))
			angry = new AnimHelper(_angry, _blendTreeAngry);
		
		separateHeadAnimation = _separateHeadAnimation;
		babyAnimation = _babyAnimation;
	}
	
	public bool separateHeadAnimation { get; private set; }
	public bool babyAnimation { get; private set; }
	public bool showPoisonEffect { get; private set; }
	
	/// Get animation name for given moodValue
	/// \param moodValue -100 to 100 animal mood
	/// \return Name of the animation to play
	public string GetName(float moodValue)
	{
		// Beyond -50 picks angry and beyond 50 picks happy; exactly -50 or 50 stays normal.
		if (moodValue < -50f && angry != null)
			return angry.name;
		
		if (moodValue > 50f && happy != null)
			return happy.name;
		                              
		return normal.name;
	}
	
	/// Get animation duration for given moodValue
	/// \param moodValue -100 to 100 animal mood
	/// \return Duration of the animation to play
	public float GetDuration(float moodValue)
	{
		// Must keep the same thresholds as GetName so the duration belongs to the chosen
		// animation.
		if (moodValue < -50f && angry != null)
			return angry.duration;
		
		if (moodValue > 50f && happy != null)
			return happy.duration;
		
		return normal.duration;
	}
	
	public override string ToString()
	{
		string normalString = normal.name;
		string happyString = (happy != null ? happy.name : "NULL");
		string angryString = (angry != null ? angry.name : "NULL");
		
		return string.Format("normal: {0}, happy: {1}, angry: {2}", normalString, happyString, angryString);
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;
		
		AnimationData data = obj as AnimationData;
		if (data == null)
			return false;
		
		bool equalsNormal = normal.Equals(data.normal);
		// A null mood only matches a null mood on the other side.
		bool equalsHappy = object.Equals(happy, data.happy);
		bool equalsAngry = object.Equals(angry, data.angry);
		
		return (equalsNormal && equalsHappy && equalsAngry);
	}
	
	public override int GetHashCode()
	{
		// Only the normal animation feeds the hash, which is consistent with equality because
		// equal objects share it.
		return normal.name.Length ^ normal.name[0];
	}
}
