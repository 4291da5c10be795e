using System;

namespace galrerel
{
	/// <summary>
	/// Marks a class that plugs into the framework through its static RegisterPlugin method;
	/// PluginRegistry.Startup calls the RegisterPlugin of each plugin of the build.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class PluginAttribute : Attribute
	{
	}
}
