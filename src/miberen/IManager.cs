/*
 * Manager contract with one member, Dispose, which takes no arguments and returns nothing.
 */
namespace miberen
{
	public interface IManager
	{
		void Dispose();
	}
}
