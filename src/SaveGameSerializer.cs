using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System;
using System.Reflection;
using System.Linq;
using System.Security.Cryptography;

/// <summary>
/// Writes all scene SaveGameObjects as hand-built XML text; values are not XML-escaped.
/// </summary>
public class SaveGameSerializer
{		
	Dictionary<Type, List<SaveGameObject>> saveGameObjects;
	
	/// <summary>
	/// Prepares a dictionary to get all SaveGameObject by Component-Type
	/// </summary>
	public SaveGameSerializer ()
	{
		// Objects are grouped by their concrete SaveGameObject subtype, and SaveGame looks them up
		// by that key.
		SaveGameObject[] allObjects = UnityEngine.Object.FindObjectsOfType<SaveGameObject>().Where(x => x.SafeObject()).ToArray();
			
		saveGameObjects = new Dictionary<Type, List<SaveGameObject>>();
		for(int i = 0; i < allObjects.Length; i++) 
		{
			Type componentType = allObjects[i].GetType();
			
			if(!saveGameObjects.ContainsKey(componentType)) 
			{
				saveGameObjects.Add(componentType, new List<SaveGameObject>());
			}
			
			saveGameObjects[componentType].Add(allObjects[i]);
		}
	}
	
	/// <summary>
	/// Saves the game.
	/// </summary>
	public string SaveGame (Type[] saveTypes, Type[] attributes)
	{		
		XMLBuilder xb = new XMLBuilder();
		
		using(new XMLBuilderNode(xb, "cloudsandsheep2")) 
		{
			for(int i = 0; i < saveTypes.Length; ++i) 
			{
				// Check if there is a savegameobject that fits the saveType, else skip it
				if(saveGameObjects.ContainsKey(saveTypes[i])) 
				{
					List<SaveGameObject> saveGameObjectList = saveGameObjects[saveTypes[i]];
					SaveGameObject.SaveType objectType = saveGameObjectList[0].GetObjectType();
				
					using(new XMLBuilderNode(xb, objectType.ToString())) 
					{
						for(int j = 0; j < saveGameObjectList.Count; ++j) 
						{
							SaveGameObjectToXML(saveGameObjectList[j], xb, attributes);
						}
					}
				}
			}
		}			
		return xb.stringBuilder.ToString();
	}
	
	/// <summary>
	/// Takes a savegameobject and generates xml for it, which is added
	/// to the XMLBuilder
	/// </summary>
	/// <param name='saveGameObject'>
	/// Save game object.
	/// </param>
	/// <param name='xb'>
	/// Xml Builder.
	/// </param>
	protected void SaveGameObjectToXML (SaveGameObject saveGameObject, XMLBuilder xb, Type[] attributes)
	{
		GameObject gameObject = saveGameObject.gameObject;
		// Spaces and "(Clone)" are removed so the name is a valid element name. For example, "Big
		// Tree (Clone)" becomes "BigTree_GameObject".
		string prefabName = gameObject.name.Replace(" ", string.Empty);
		prefabName = prefabName.Replace("(Clone)", string.Empty);
		using(new XMLBuilderNode(xb, string.Format("{0}_GameObject", prefabName))) 
		{			
			XMLBuilderValue.Write(xb, "ObjectType", saveGameObject.GetObjectType().ToString());
			XMLBuilderValue.Write(xb, "ObjectIdentifier", saveGameObject.GetObjectIdentifier());
			// The header values must keep this order, because GetGameObject reads them in
			// sequence.
			XMLBuilderValue.Write(xb, "ObjectUniqueId", saveGameObject.uniqueId.ToSaveGameValue<long>());

			// We also need savegameobjecttypes, as they might have progress to save
			foreach(MonoBehaviour component in gameObject.GetComponents<MonoBehaviour>().Where(x => x is ISavegameSerializeable))
			{
				Type componentType = component.GetType();
				List<PropertyInfo> properties= GetPropertiesWithAttributes(componentType, attributes);
				
				if(properties.Count > 0) 
				{
					using(new XMLBuilderNode(xb, string.Format("{0}_Component", componentType.Name))) 
					{
						for(int i = 0; i < properties.Count; ++i) 
						{						
							try 
							{
								// A null property value throws here and is logged, so that
								// property is left out of the save.
								string valueString = properties[i].GetValue(component, null).ToSaveGameValue<object>();
								XMLBuilderValue.Write(xb, properties[i].Name, valueString);
							}
							catch 
							{
								Debug.LogWarning("Error saving property: " + saveGameObject.name + " =>" + componentType + " => " + properties[i].Name);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns all propertyinfos of a type that have one or more attributes of given type(s).
	/// </summary>
	/// <returns>The properties with attributes.</returns>
	/// <param name="componentType">Component type.</param>
	/// <param name="attributes">Attributes.</param>
	private List<PropertyInfo> GetPropertiesWithAttributes (Type componentType, params Type[] attributes)
	{
		List<PropertyInfo> properties = new List<PropertyInfo>();
		
		for(int i = 0; i < attributes.Length; ++i)
		{
			PropertyInfo[] allProperties = componentType.GetProperties();

			for(int j = 0; j < allProperties.Length; ++j)
			{
				if(allProperties[j].GetCustomAttributes(attributes[i], true).Length > 0) 
				{
					properties.Add(allProperties[j]);
				}
			}
		}
		
		return properties;
	}
}
