/// <summary>
/// Receives back button presses and supplies an integer priority for them.
/// </summary>
public interface IBackButtonReceiver
{
	void OnBackButtonPressed();

	int GetBackButtonPriority();
}
