/// <summary>
/// Pool callbacks for creation, activation and deactivation, plus an integer pool priority.
/// </summary>
public interface IPoolable
{
	void OnActivated();

	void OnDeactivated();

	void OnCreated();

	int GetPoolPriority();
}
