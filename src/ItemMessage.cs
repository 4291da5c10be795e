/*
 * Queued message type carrying a list of icon objects assigned by MessageSystem.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemMessage : IMessageType {	
	public List<GameObject> mIcons;
}
