/*
 * Contract for keeping a list of input modules that can be added, removed, read and sorted.
 */
using System.Collections.Generic;

public interface IInputModuleDispatcher
{
	void AddInputModule(IInputModule module);

	void RemoveInputModule(IInputModule module);

	List<IInputModule> GetModules();

	void SortModules();
}
