// Stand-in for the Unity engine's exception types.
using System;

namespace UnityEngine
{
	/// <summary>
	/// In Unity these derive from SystemException instead.
	/// </summary>
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}

	public class MissingComponentException : Exception
	{
		public MissingComponentException(string message) : base(message)
		{
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message)
		{
		}
	}
}
