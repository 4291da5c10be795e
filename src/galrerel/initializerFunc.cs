/*
 * Callback type that takes no parameters and returns nothing.
 */
namespace galrerel
{
	public delegate void initializerFunc();
}
