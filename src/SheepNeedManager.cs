using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Maps each need to a shuffled list of solutions and picks among them, favouring entries that were
/// not used recently.
/// </summary>
public class SheepNeedManager : MonoBehaviour
{
	#region Fields
	public List<Sprite> fallbackSprites;

	public List<SheepNeedSolution>  thirstSolutions;
	public List<SheepNeedSolution>  hungerSolutions;
	public List<SheepNeedSolution>  playSolutions;
	public List<SheepNeedSolution>  healthSolutions;
	public List<SheepNeedSolution>  heatSolutions;
	public List<SheepNeedSolution>  energySolutions;
	public List<SheepNeedSolution>  loveSolutionsForFemale;
	public List<SheepNeedSolution>  loveSolutionsForMale;
	public List<SheepNeedSolution>  poisonSolutions;
	public List<SheepNeedSolution>  woolSolutions;
	#endregion

	#region Members
    private List<SheepNeedHandler> mHandlers;

	private Dictionary<FlockSheep.Needs, List<SheepNeedSolution>> mNeedsToSolutions;
	#endregion

	#region Events
	public void Start()
	{
		RandomizeList(ref thirstSolutions);
        RandomizeList(ref hungerSolutions);
        RandomizeList(ref playSolutions);
        RandomizeList(ref healthSolutions);
        RandomizeList(ref heatSolutions);
        RandomizeList(ref energySolutions);
        RandomizeList(ref loveSolutionsForMale);
        RandomizeList(ref loveSolutionsForFemale);
		RandomizeList(ref poisonSolutions);
        RandomizeList(ref woolSolutions);
        
		// Love is left out of this map, so love solutions are never reordered after use.
		mNeedsToSolutions = new Dictionary<FlockSheep.Needs, List<SheepNeedSolution>>();
        mNeedsToSolutions.Add(FlockSheep.Needs.kDrink, thirstSolutions);
        mNeedsToSolutions.Add(FlockSheep.Needs.kEat, hungerSolutions);
        mNeedsToSolutions.Add(FlockSheep.Needs.kEnergy, energySolutions);
        mNeedsToSolutions.Add(FlockSheep.Needs.kHealth, healthSolutions);
        mNeedsToSolutions.Add(FlockSheep.Needs.kHeat, heatSolutions);
		mNeedsToSolutions.Add(FlockSheep.Needs.kPoison, poisonSolutions);
        mNeedsToSolutions.Add(FlockSheep.Needs.kPlay, playSolutions);
        mNeedsToSolutions.Add(FlockSheep.Needs.kWool, woolSolutions);
	}

	private void RandomizeList (ref List<SheepNeedSolution> input)
	{
		// makes sure it gets shuffled sufficiently. 0 items = 0 runs; 1 item = 5 runs; 2 items=10 runs; ...
		for (int i = input.Count == 0? 0 : 5 * input.Count; i > 0; i--)
		{
			// Moves a random entry to the front, 5 times per item in the list.
			var d = input[UnityEngine.Random.Range(0, input.Count)];
			input.Remove(d);
			input.Insert(0, d);
		}
	}
	#endregion

	#region Handler registration

	/// <summary>
	/// Registers a sheepneed handler to the list of handlers.
	/// </summary>
	/// <param name="shn">The Sheep need handler to add.</param>
	public void RegisterHandler (SheepNeedHandler shn)
	{
		if (mHandlers == null)
		{
			mHandlers = new List<SheepNeedHandler>();
		}
		
		if (!mHandlers.Contains(shn))
		{
			mHandlers.Add(shn);
		}
	}
	#endregion

	#region Functionality
    /// <summary>
    /// Get icon representing an empty need bar, if no need is currently available.
    /// </summary>
    /// <returns>The random fallback icon.</returns>
    public UnityEngine.Sprite GetRandomFallbackIcon()
    {
        // Moving the chosen icon to the front makes it the least likely choice next time.
        Sprite ret = fallbackSprites[GetWeightedRandomIndex(fallbackSprites.Count)];
        fallbackSprites.Remove(ret);
        fallbackSprites.Insert(0, ret);
        return ret;
    }

	/// <summary>
	/// Remove a sheep need handler to the list of handlers.
	/// </summary>
	/// <param name="shn">The Sheep need handler to remove.</param>
	public void RemoveHandler (SheepNeedHandler shn)
	{
		// Assumes RegisterHandler was called first; otherwise the list is still null.
		mHandlers.Remove(shn);
	}
	
	/// <summary>
	/// Selects a sheep need, that is the most urgent need of the sheep.
	/// </summary>
	/// <returns>The sheep need.</returns>
	/// <param name="flockSheep">The sheep.</param>
	public SheepNeedSolution SelectSheepNeed(FlockSheep flockSheep)
	{
		var need = GetMostUrgentNeed(flockSheep);
		if (need == null)
		{
			// When there is no urgent need, a sheep with mood below 0 is still given a play need.
			if (flockSheep.mood < 0)
			{
				need = FlockSheep.Needs.kPlay;
			}
			else
			{
				return null;
			}
		}
		
		List<SheepNeedSolution> solutions = null;
		SheepNeedSolution solution = null;

		if (need != FlockSheep.Needs.kLove)
		{
			// Only solutions that are unlocked are offered, and adults-only solutions are not
			// offered to babies.
			solutions = mNeedsToSolutions[need.Value].Where(x => x.IsAvailable() && (!x.AdultsOnly || !(flockSheep.IsBaby() == x.AdultsOnly))).ToList();
		}
		else
		{
			if (flockSheep.gender == FlockSheep.SheepGender.Male)
			{
				solutions = loveSolutionsForMale;
			}
			else
			{
				solutions = loveSolutionsForFemale;
			}
		}
		
		if (solutions != null && solutions.Count > 0)
		{
			solution = solutions[GetWeightedRandomIndex(solutions.Count)];
			
			var list = mNeedsToSolutions.Keys.Contains(need.Value) ? mNeedsToSolutions[need.Value] : null;
			
			if (list != null)
			{
				// first remove the used solution from list...
				list.Remove(solution);
				// ... and then insert it at index 0 so it is less likely to be picked next time
				list.Insert(0, solution);
			}
		}
		
		return solution;
	}

	/// <summary>
	/// Chooses a number between 0 and length randomly.
	/// Each index n is weighted by n * n, favouring the higher indices over the lower ones.
	/// </summary>
	/// <returns>The index.</returns>
	/// <param name="length">The probability space.</param>
	private int GetWeightedRandomIndex(int length)
	{
		// With weight n*n, index 0 never gets picked, so a list of two items is handled here with
		// an even 50/50 choice.
		if (length == 2)
		{
			return UnityEngine.Random.Range(0, 2);
		}
		
		// distribution over all numbers
		int seqSum = 0;
		for (int n = 0; n < length; n++)
		{
			seqSum += n * n;
		}
		
		// x falls in 1..seqSum. For length 3 the weights are 0, 1, 4, so index 1 has a 1 in 5
		// chance and index 2 a 4 in 5 chance.
		int x = 1 + UnityEngine.Random.Range(0, seqSum);
		int xseqSum = 0;
		
		//find the probability x(probability) falls into.
		for (int n = 0; n < length; n++)
		{
			xseqSum += n * n;
			if (xseqSum >= x)
			{
				return n;
			}
		}
		
		// Only reached when seqSum is 0, that is, when length is 1 or less.
		return length - 1;		
	}

	/// <summary>
	/// Checks the sheep's attention value and returns its need, if there is one.
	/// Otherwise return the most important need, or play if the sheep has no need and is sad.
	/// </summary>
	/// <returns>The most urgent need.</returns>
	/// <param name="flockSheep">Flock sheep.</param>
	private FlockSheep.Needs? GetMostUrgentNeed (FlockSheep flockSheep)
	{
		var attentionValue = flockSheep.attentionValue;
		if (attentionValue != null)
		{
			return attentionValue.need;
		}
		
		var needs = flockSheep.GetNeedsByImportance();
		
		/* Don't put new needs on non adult sheep */
		if (needs != null && flockSheep.IsBaby())
		{
			// This removes love from the list returned by GetNeedsByImportance.
			needs.Remove(FlockSheep.Needs.kLove); // remove love need on non adults
		}
		
		if (needs == null || needs.Count == 0)
		{
			// The sheep asks to play only when its mood is below -25.
			if (flockSheep.mood < -25f)
			{
				return FlockSheep.Needs.kPlay;
			}
			else
			{
				return null;
			}
		}
		else
		{
			return needs[0];
		}
	}
	#endregion
}
