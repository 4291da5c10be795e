/*
 * Module base holding the resource type, set through ResourceType, that GiftModule colours itself
 * by.
 */
using UnityEngine;

public abstract class ResourceShopModule : FlexGridModule
{
	protected Resource mResourceType;

	protected ResourceShopModule() : base()
	{
	}

	public Resource ResourceType {
		get {
			return mResourceType;
		}
		set {
			mResourceType = value;
		}
	}
}
