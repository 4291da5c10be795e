/*
 * Stores a public reference to an InputHandler on its GameObject.
 */
using UnityEngine;

public class InputCollider : MonoBehaviour 
{
	public InputHandler handler;
}
