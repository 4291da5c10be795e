/*
 * Restores saved component state onto live scene objects from an XML save file. LoadGame first
 * reads the file through a decrypting CryptoStream, and if anything throws it reads the same path
 * again as plain XML. The reader walks the document, and each element ending in "_GameObject" is
 * resolved to a scene object by GetGameObject from its ObjectType, ObjectIdentifier and
 * ObjectUniqueId values. Each nested "_Component" element then has its child elements written into
 * same-named public properties through SaveGameValueSerializer. The two scene lookups are cached
 * on first load and reused.
 */
using UnityEngine;
using System.IO;
using System;
using System.Reflection;
using System.Xml;
using System.Security.Cryptography;

public class SaveGameDeserializer
{
	private GlobalManager mGlobalManager;
	private ShopItemHolder mShopItemHolder;
	
	public SaveGameDeserializer ()
	{
		
	}
	
	/// <summary>
	/// Errors are logged, not thrown. Values applied before a failure in the encrypted pass stay
	/// set, and the plain pass then reapplies the file from the start.
	/// </summary>
	public void LoadGame (string fileName)
	{
		if(mGlobalManager == null)
		{
			mGlobalManager = GlobalManager.FindObjectOfType<GlobalManager>();

		}
		if(mShopItemHolder == null)
		{
			mShopItemHolder = ShopItemHolder.FindObjectOfType<ShopItemHolder>();
		}
		try 
		{
			using (FileStream fileStream = new FileStream(fileName, FileMode.Open)) 
			{
				using (CryptoStream reader = new CryptoStream(fileStream, SaveGameManager.GetDecryptionKey(), CryptoStreamMode.Read)) 
				{
					using (XmlReader xr = XmlReader.Create(reader)) 
					{
						LoadFromXmlReader(xr);
					}
				}
			}
		}
		catch(Exception e) {
			Debug.LogWarning("Couldn't load encrypted savegame at path: " + fileName + "\n" + e.Message);

			try 
			{
				using(XmlReader xr = XmlReader.Create(GetPath(fileName))) 
				{
					LoadFromXmlReader(xr);
				}
			}
			catch(Exception ex) {
				Debug.LogError("Error loading game at path: " + fileName + "\n" + ex.Message);
			}		
		}
		
	}
	
	private void LoadFromXmlReader(XmlReader xr)
	{
		xr.Read(); // Read out main info node
		
		while(xr.Read ()) 
		{
			if(xr.NodeType == XmlNodeType.Element) 
			{
				// Only "_GameObject" elements start an object, so the per-type grouping elements
				// that wrap them are simply read past.
				if(xr.Name.EndsWith("_GameObject")) 
				{
					LoadGameObject(xr);
				}
			}
		}
	}
	
	private string GetPath(string fileName) 
	{
		return fileName;
	}
	
	private void LoadGameObject(XmlReader xr) 
	{
		// Kept so the component loop stops at this object's own end tag rather than at a nested
		// one.
		string startGameObject = xr.Name;
		// Advances the reader past the three header values. If it returns null, the loop below is
		// skipped and the outer loop ignores the component elements, since their names don't end
		// in "_GameObject".
		GameObject gameObject = GetGameObject(xr);
		
		if(gameObject != null) 
		{
			// Iterate through the components
			while(xr.Read()) 
			{
				if(xr.NodeType == XmlNodeType.EndElement && xr.Name.Equals(startGameObject)) 
				{
					// GameObject Stop detected
					break;
				}
				
				if(xr.NodeType == XmlNodeType.Element) 
				{
					if(xr.Name.EndsWith("_Component")) 
					{
						LoadComponent(xr, gameObject);
					}
				}
			}
			
			// Post-Load some gameObjects might want to check stuff
			PastureLimitCheck pastureLimitCheck = gameObject.GetComponent<PastureLimitCheck>();
			// Runs only after every component has been filled, so the check sees the loaded
			// values.
			if(pastureLimitCheck != null) 
			{
				pastureLimitCheck.CheckInsideLimits();
			}
			else 
			{
				// poolObjects that are on screen need to be registered in the objectsInPasture list again
				SaveGameObjectPool saveGameObjectPool = gameObject.GetComponent<SaveGameObjectPool>();
				if(saveGameObjectPool != null) 
				{
					ObjectPool.GetInstance().AddObjectToObjectsInPasture(gameObject, saveGameObjectPool.type);
				}
			}
		}
	}
	
	private void LoadComponent(XmlReader xr, GameObject gameObject) 
	{
		string startComponent = xr.Name;
		// The component is found by its type name with the suffix removed, for example
		// "Foo_Component" is looked up as "Foo". If it isn't present, the loop still consumes the
		// element up to its end tag.
		Component component = gameObject.GetComponent(startComponent.Replace("_Component", string.Empty));
		
		while(xr.Read()) 
		{
			if(xr.NodeType == XmlNodeType.EndElement && xr.Name.Equals(startComponent)) 
			{
				// Component Stop detected
				break;				
			}
			
			if(component != null) 
			{
				try 
				{
					Type type = component.GetType();
					if(xr.NodeType == XmlNodeType.Element) 
					{
						string propertyName = xr.Name;
						
						// Steps onto the text node, whose Value holds the saved string.
						xr.Read();
						string propertyValue = xr.Value;
						// Elements with no matching public property are ignored. Conversion errors
						// are logged and the next element is read.
						PropertyInfo propertyInfo = type.GetProperty(propertyName);
						if(propertyInfo != null) 
						{
							propertyInfo.SetValue(component, SaveGameValueSerializer.FromSaveGameValue(propertyValue, propertyInfo.PropertyType), null);
						}
					}
				}
				catch(Exception e) {
					Debug.Log(e.GetType() + " " + e.Message);
				}
			}
		}
		
		// OnLoad runs once per component after all its properties have been set, even when none of
		// them matched.
		if(component != null) 
		{
			(component as ISavegameSerializeable).OnLoad();
		}
	}
	
	private GameObject GetGameObject(XmlReader xr) 
	{
		// Check Object Type
		xr.ReadToFollowing("ObjectType");
		xr.Read();
		
		SaveGameObject.SaveType type = ((SaveGameObject.SaveType)SaveGameValueSerializer.FromSaveGameValue(xr.Value, typeof(SaveGameObject.SaveType)));
		
		xr.ReadToFollowing("ObjectIdentifier");
		xr.Read();
		
		string name = xr.Value;
		
		xr.ReadToFollowing("ObjectUniqueId");
		xr.Read();
		long uniqueId = (long)SaveGameValueSerializer.FromSaveGameValue(xr.Value, typeof(long));
		
		switch(type) 
		{
		case SaveGameObject.SaveType.kManagerObject:
			
			Transform managerChildTransform = mGlobalManager.transform.Find(name);
			return managerChildTransform.gameObject;
			
		case SaveGameObject.SaveType.kItemObject:
			Transform itemChildTransform = mShopItemHolder.transform.Find(name);
			if(itemChildTransform != null) 
			{
				return itemChildTransform.gameObject;
			}
			return null;
			
		case SaveGameObject.SaveType.kPoolObject:
			// Pool identifiers are "type;id", for example "X;3" gives pool type X and id 3. The
			// fetched object then gets the saved unique id.
			string[] nameInformation = name.Split(new string[] {";"}, StringSplitOptions.RemoveEmptyEntries);
			ObjectPool.ObjectType objectType = (ObjectPool.ObjectType)Enum.Parse(typeof(ObjectPool.ObjectType), nameInformation[0]);
			int typeId = int.Parse(nameInformation[1]);
			
			GameObject retrievedGameObjet = ObjectPool.GetInstance().GetObject(objectType, typeId, false, false, null, null);
			retrievedGameObjet.GetComponent<SaveGameObject>().uniqueId = uniqueId;
			return retrievedGameObjet;
		case SaveGameObject.SaveType.kOther:
			GameObject gameObject = GameObject.Find(name);
			return gameObject;
		}	
		
		// An unmatched type yields null, so that object's components are not loaded.
		return null;
	}	
}
