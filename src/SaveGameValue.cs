/*
 * Converts property values to and from the strings stored in save files. ToSaveGameValue and
 * FromSaveGameValue have matching branches per type, and each format one writes is split apart by
 * the paired branch of the other. Collection branches reuse the scalar cases for their elements.
 * Types with no branch are written with ToString and read back as the raw string, so string
 * properties round-trip unchanged.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Has no members, so it can only act as a marker on what it decorates.
/// </summary>
public class SaveGameValue : Attribute 
{
	
}

public static class SaveGameValueSerializer
{
	/// <summary>
	/// Branches on the runtime type from GetType, not on T, so a value passed as object still
	/// reaches its specific format.
	/// </summary>
	public static string ToSaveGameValue<T>(this T variable)
	{
		// en-US formatting keeps "." as the decimal separator whatever culture the device uses, so
		// saves read back the same everywhere.
		var nfi = new CultureInfo("en-US").NumberFormat;
		
		// A null value is stored as an empty string.
		if(variable == null) 
		{
			return string.Empty;
		}
		
		Type variableType = variable.GetType();
		
		if(variableType == typeof(Vector3)) 
		{
			Vector3 vector = (Vector3)(object)variable;
			// For example (1, 2.5, -3) becomes "Vector3(1.0000|2.5000|-3.0000)". Components are
			// rounded to four decimals.
			return string.Format(nfi, "Vector3({0:0.0000}|{1:0.0000}|{2:0.0000})", vector.x, vector.y, vector.z);
		}	
		
		if(variableType == typeof(Color))
		{
			Color color = (Color)(object)variable;
			// Colors use ", " between parts rather than "|". The reader splits on "," and
			// float.Parse accepts the leading spaces.
			return string.Format(nfi, "Color({0:0.0000}, {1:0.0000}, {2:0.0000}, {3:0.0000})", color.r, color.g, color.b, color.a);
		}
		
		if(variableType == typeof(Vector2)) 
		{
			Vector2 vector = (Vector2) (object) variable;
			return string.Format(nfi, "Vector2({0:0.0000}|{1:0.0000})", vector.x, vector.y);
		}
		
		if(variableType.IsEnum)
		{
			// Enums are stored by member name. A value with no named member gets a null name and
			// is written as an empty string.
			return string.Format(nfi, "{0}", Enum.GetName(variableType, variable));
		}
		
		if(variableType == typeof(SheepValue)
			|| variableType.IsSubclassOf(typeof(SheepValue))) 
		{
			SheepValue sheepValue = (SheepValue)(object) variable;
			// These floats use nfi but no fixed decimal count, so they keep default float
			// formatting rather than four decimals.
			return string.Format(nfi, 
				"SheepValue({0}, {1}, {2}, {3}, {4}, {5})",
				sheepValue.value,
				sheepValue.valueChangeOverTime,
				sheepValue.valueChangeOverTimeTarget,
				sheepValue.moodChange,
				sheepValue.woolChange,
				sheepValue.healthChange);
		}
		
		if(variableType == typeof(float)) 
		{
			float result = (float)(object)variable;
			// Rounded to four places, for example 0.123456 becomes "0.1235".
			return string.Format(nfi, "{0:0.0000}", result);
		}
		if(variableType == typeof(int)) 
		{
			int result = (int)(object) variable;
			return result.ToString();
		}
		if(variableType == typeof(long)) 
		{
			long result = (long)(object) variable;
			return result.ToString();
		}
		if(variableType == typeof(Dictionary<Resource, int>)) 
		{
			string saveString = string.Empty;
			Dictionary<Resource, int> resources = (Dictionary<Resource, int>)(object) variable;
			foreach(Resource r in resources.Keys)
			{
				// Each entry is "key amount,", with the key in its own save form, for example "K
				// 3,".
				saveString += string.Format(nfi, "{0} {1},", r.ToSaveGameValue<Resource>(), resources[r].ToSaveGameValue<int>());
			}
			return saveString;
		}
		if(variableType == typeof(List<int>))
		{
			string saveString = string.Empty;
			List<int> integers = (List<int>)(object)variable;
			for(int i = 0; i < integers.Count; ++i) 
			{
				// For example [1,2] becomes "1,2,". The reader drops the empty entry after the
				// trailing comma.
				saveString += string.Format(nfi, "{0},", integers[i].ToSaveGameValue<int>());
			}
			return saveString;
		}
		// Entries go from top to bottom without changing the stack, and loading pushes them in
		// reverse file order.
		if(variableType == typeof(Stack<Type>)) 
		{
			string saveString = string.Empty;
			Stack<Type> stack = (Stack<Type>) (object) variable;
			
			foreach(Type stackEntry in stack) 
			{
				saveString += string.Format(nfi, "{0},", stackEntry.ToSaveGameValue<Type>());
			}
			return saveString;
		}
		if(variableType == typeof(List<Type>)) 
		{
			string saveString = string.Empty;
			List<Type> typeList = (List<Type>)(object)variable;
			for(int i = 0; i < typeList.Count; ++i) 
			{
				saveString += string.Format(nfi, "{0},", typeList[i].ToSaveGameValue<Type>());
			}
			return saveString;
		}
		if(typeof(Type).IsAssignableFrom(variableType)) 
		{
			Type type = (Type)(object)variable;
			// Every PlanInteraction subclass is written under PlanGuessIntention's name, so on
			// load all such entries resolve to that one name.
			if(type.IsSubclassOf(typeof(PlanInteraction)))
			{
				return typeof(PlanGuessIntention).Name;
			}
			// Only the short name is written, with no namespace or assembly. The reader passes it
			// to Type.GetType.
			return type.Name;
		}
		if(variableType == typeof(bool)) 
		{
			// Gives "True" or "False". The reader treats only bool.TrueString as true.
			return variable.ToString();
		}
		if(variableType == typeof(DateTime)) 
		{
			string saveString = string.Empty;
			// Six comma-terminated fields run from year to second. Milliseconds are not written.
			saveString += string.Format(nfi, "{0},", ((DateTime)(object)variable).Year);
			saveString += string.Format(nfi, "{0},", ((DateTime)(object)variable).Month);
			saveString += string.Format(nfi, "{0},", ((DateTime)(object)variable).Day);
			saveString += string.Format(nfi, "{0},", ((DateTime)(object)variable).Hour);
			saveString += string.Format(nfi, "{0},", ((DateTime)(object)variable).Minute);
			saveString += string.Format(nfi, "{0},", ((DateTime)(object)variable).Second);
			return saveString;
		}
		if(variableType == typeof(int[])) 
		{
			string saveString = string.Empty;
			int[] array = (int[]) (object) variable;
			// A length prefix comes first, for example {4,7} becomes "2,4,7," and an empty array
			// becomes "0,".
			saveString += string.Format(nfi, "{0},", array.Length.ToString());
			for(int i = 0; i < array.Length; ++i ) 
			{
				saveString += string.Format(nfi, "{0},", array[i].ToString());
			}
			return saveString;
		}
		if(variableType == typeof(DateTime[])) 
		{
			string saveString = string.Empty;
			
			DateTime[] dateTimeArray = (DateTime[])(object)variable;
			
			foreach(DateTime dateTime in dateTimeArray)
			{
				// Each date's own commas stay inside, and "||" separates dates so the array reader
				// can split them before parsing each one.
				saveString += dateTime.ToSaveGameValue<DateTime>();
				saveString += "||";
			}
			return saveString;
		}
		if(variableType == typeof(List<AchievementManager.Achievement>)) 
		{
			string saveString = string.Empty;
			List<AchievementManager.Achievement> achievements = (List<AchievementManager.Achievement>)(object)variable;
			for(int i = 0; i < achievements.Count; ++i) 
			{
				// One line per achievement, "identifier,progress,steps", ending in "\n".
				saveString += string.Format(nfi, "{0},{1},{2}\n", achievements[i].identifier, achievements[i].progress, achievements[i].steps);
			}
				
			return saveString;
		}
		if(variableType == typeof(List<StatisticsManager.StatisticsToken>)) 
		{
			string saveString = string.Empty;
			List<StatisticsManager.StatisticsToken> tokens = (List<StatisticsManager.StatisticsToken>)(object)variable;
			for(int i = 0; i < tokens.Count; ++i) 
			{
				saveString += string.Format(nfi, "{0},{1}\n", tokens[i].identifier, tokens[i].value);
			}
				
			return saveString;
		}
		if(variableType == typeof(Dictionary<Environments, PastureLimitter.ActiveLimit>)) 
		{
			string saveString = string.Empty;
			Dictionary<Environments, PastureLimitter.ActiveLimit> dict = (Dictionary<Environments, PastureLimitter.ActiveLimit>)(object)variable;
			foreach(KeyValuePair<Environments, PastureLimitter.ActiveLimit> pair in dict)
			{
				string environment = pair.Key.ToSaveGameValue<Environments>();
				string left = pair.Value.left.ToSaveGameValue<int>();
				string right = pair.Value.right.ToSaveGameValue<int>();
				
				// For example left 2 and right 5 give "E,2||5", where E is the environment's save
				// name.
				saveString += string.Format(nfi, "{0},{1}||{2}\n", environment, left, right);
			}
			return saveString;
		}
		return variable.ToString();
	}

	/// <summary>
	/// Chooses the branch by the declared property type. Malformed numbers or too few parts throw,
	/// and LoadComponent catches and logs that.
	/// </summary>
	public static object FromSaveGameValue(string inputString, Type propertytype)
	{
		var nfi = new CultureInfo("en-US").NumberFormat;
		
		if(propertytype == typeof(Vector3)) 
		{
			// Removes the prefix and every ")" and then splits on "|", so
			// "Vector3(1.0000|2.5000|-3.0000)" yields three parts.
			inputString = inputString.Replace("Vector3(", string.Empty).Replace(")", string.Empty);
			string[] components = inputString.Split(new string[]{"|"}, StringSplitOptions.RemoveEmptyEntries);
			
			float x = float.Parse(components[0], nfi);
			float y = float.Parse (components[1], nfi);
			float z = float.Parse (components[2], nfi);
			
			return new Vector3(x,y,z);
		}
		if(propertytype == typeof(Color))
		{
			inputString = inputString.Replace("Color(", string.Empty).Replace(")", string.Empty);
			string[] components = inputString.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
			
			float r = float.Parse(components[0], nfi);
			float g = float.Parse(components[1], nfi);
			float b = float.Parse(components[2], nfi);
			float a = float.Parse(components[3], nfi);
			
			return new Color(r,g,b,a);
		}	
		if(propertytype == typeof(Vector2)) 
		{
			
			inputString = inputString.Replace("Vector2(", string.Empty).Replace(")", string.Empty);
			string[] components = inputString.Split(new string[]{"|"}, StringSplitOptions.RemoveEmptyEntries);
			
			float x = float.Parse(components[0], nfi);
			float y = float.Parse(components[1], nfi);
			
			return new Vector2(x, y);
		}
		if(propertytype == typeof(SheepValue)
			|| propertytype.IsSubclassOf(typeof(SheepValue))) 
		{
			inputString = inputString.Replace("SheepValue(", string.Empty).Replace(")", string.Empty);
			string[] components = inputString.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
			
			float value = float.Parse(components[0], nfi);
			float valueDeltaOverTime = float.Parse(components[1], nfi);
			float valueDeltaOverTimeTarget = float.Parse(components[2], nfi);
			
			float moodChange = float.Parse(components[3], nfi);
			float woolChange = float.Parse(components[4], nfi);
			float healthChange = float.Parse(components[5], nfi);
			
			// Creates the declared property type, not the saved runtime type, so that type needs a
			// parameterless constructor.
			object result = Activator.CreateInstance(propertytype);
			
			SheepValue resultInstance = result as SheepValue;
			
			resultInstance.value = value;
			resultInstance.valueChangeOverTime = valueDeltaOverTime;
			resultInstance.valueChangeOverTimeTarget = valueDeltaOverTimeTarget;
			resultInstance.moodChange = moodChange;
			resultInstance.woolChange = woolChange;
			resultInstance.healthChange = healthChange;
			
			return resultInstance;
		}
		if(propertytype == typeof(float)) 
		{
			return float.Parse(inputString, nfi);
		}
		if(propertytype == typeof(int)) 
		{
			return int.Parse(inputString);
		}
		if(propertytype == typeof(long)) 
		{
			return long.Parse (inputString);
		}
		if(propertytype == typeof(Dictionary<Resource, int>)) 
		{
			// "A 3,B 5," splits into "A 3" and "B 5", then each splits on the space. A repeated
			// key makes Dictionary.Add throw.
			string[] resourceStrings = inputString.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
			Dictionary<Resource, int> resultDictionary = new Dictionary<Resource, int>();
			foreach(string resourceString in resourceStrings) 
			{
				string[] pair = resourceString.Split (new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);
				Resource resource = (Resource)FromSaveGameValue(pair[0], typeof(Resource));
				int amount = (int)FromSaveGameValue(pair[1], typeof(int));
				
				resultDictionary.Add(resource, amount);
			}
			return resultDictionary;
		}
		if(propertytype == typeof(List<int>)) 
		{
			string[] savedValues = inputString.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
			List<int> result = new List<int>();
			for(int i = 0; i < savedValues.Length; ++i) 
			{
				result.Add((int)FromSaveGameValue(savedValues[i], typeof(int)));
			}
			return result;
		}
		if(propertytype == typeof(Stack<Type>)) 
		{
			string[] savedValues = inputString.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
			Stack<Type> result = new Stack<Type>();
			for(int i = savedValues.Length - 1; i >= 0; --i) 
			{
				result.Push((Type)FromSaveGameValue(savedValues[i], typeof(Type)));
			}
			return result;
		}	
		if(propertytype == typeof(List<Type>)) 
		{
			string[] savedValues = inputString.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
			List<Type> result = new List<Type>();
			for(int i = 0; i < savedValues.Length; ++i) 
			{
				result.Add((Type)FromSaveGameValue(savedValues[i], typeof(Type)));
			}
			return result;
		}
		if(propertytype == typeof(Type)) 
		{
			// Type.GetType with a bare name returns null when it can't resolve the type.
			return Type.GetType(inputString);
		}
		if(propertytype.IsEnum) 
		{
			// Matching is case-sensitive, and an unknown name throws ArgumentException.
			return Enum.Parse(propertytype, inputString);
		}
		if(propertytype == typeof(bool)) 
		{
			return inputString == bool.TrueString ? true : false;
		}
		if(propertytype == typeof(DateTime)) 
		{
			string[] inputStrings = inputString.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);
			// Reads the first six fields in year-to-second order and ignores any extra ones.
			return new DateTime(int.Parse(inputStrings[0]),
				int.Parse(inputStrings[1]),
				int.Parse(inputStrings[2]),
				int.Parse(inputStrings[3]),
				int.Parse(inputStrings[4]),
				int.Parse(inputStrings[5]));
		}
		if(propertytype == typeof(int[])) 
		{
			string[] inputStrings = inputString.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);
			// The prefix decides how many values are read. Extra values are ignored, and too few
			// throw.
			int length = int.Parse(inputStrings[0]);
			int[] resultArray = new int[length];
			for(int i = 0; i < length; ++i)
			{
				resultArray[i] = int.Parse(inputStrings[i+1]);
			}
			return resultArray;
		}
		if(propertytype == typeof(DateTime[])) 
		{
			// For example "y,m,d,h,m,s,||y,m,d,h,m,s,||" gives two substrings, each parsed by the
			// DateTime branch.
			string[] substrings = inputString.Split(new string[]{"||"}, StringSplitOptions.RemoveEmptyEntries);
			List<DateTime> dateTimeList = new List<DateTime>();
			foreach(string substring in substrings)
			{
				dateTimeList.Add((DateTime)FromSaveGameValue(substring, typeof(DateTime)));
			}
			return dateTimeList.ToArray();
		}
		if(propertytype == typeof(List<AchievementManager.Achievement>)) 
		{
			List<AchievementManager.Achievement> result = new List<AchievementManager.Achievement>();
			
			string[] achievements = inputString.Split(new string[]{"\n"}, StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < achievements.Length; ++i)
			{
				string[] achDetails = achievements[i].Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
				result.Add(new AchievementManager.Achievement(achDetails[0], int.Parse(achDetails[1]), int.Parse(achDetails[2])));
			}
				
			return result;
		}
		if(propertytype == typeof(List<StatisticsManager.StatisticsToken>)) 
		{
			List<StatisticsManager.StatisticsToken> result = new List<StatisticsManager.StatisticsToken>();
			
			string[] stats = inputString.Split(new string[]{"\n"}, StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < stats.Length; ++i)
			{
				string[] statDetails = stats[i].Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
				// A token saved with an empty value is written "id,\n". Splitting drops the empty
				// part, leaving one entry, so the value becomes an empty string.
				string statValue = statDetails.Length > 1 ? statDetails[1] : string.Empty;
				result.Add(new StatisticsManager.StatisticsToken((StatisticsManager.StatisticsTokenIdentifier)Enum.Parse(typeof(StatisticsManager.StatisticsTokenIdentifier), statDetails[0]), string.Empty, statValue));
			}
				
			return result;
		}
		if(propertytype == typeof(Dictionary<Environments, PastureLimitter.ActiveLimit>)) 
		{
			Dictionary<Environments, PastureLimitter.ActiveLimit> result = new Dictionary<Environments, PastureLimitter.ActiveLimit>();
			
			string[] lines = inputString.Split(new string[]{"\n"}, StringSplitOptions.RemoveEmptyEntries);
			for(int i = 0; i < lines.Length; ++i)
			{
				string[] lineValues = lines[i].Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
				// For example "E,2||5" gives lineValues "E" and "2||5", and condition "2" and "5".
				string[] condition = lineValues[1].Split (new string[]{"||"}, StringSplitOptions.RemoveEmptyEntries);
				Environments environment = (Environments)FromSaveGameValue(lineValues[0], typeof(Environments));
				int left = (int)FromSaveGameValue(condition[0], typeof(int));
				int right = (int)FromSaveGameValue(condition[1], typeof(int));
				// A repeated environment line makes Dictionary.Add throw.
				result.Add(environment, new PastureLimitter.ActiveLimit(left, right));
			}	
			return result;
		}
		return inputString;
	}
}
