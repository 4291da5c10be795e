/// <summary>
/// Gamepad axes, each a single bit from 2048 upward, above every GamePadButton value.
/// </summary>
public enum GamePadAxis
{
	kAxisRightAnalogX = 2048,
	kAxisRightAnalogY = 4096,
	kAxisDPadX = 8192,
	kAxisDPadY = 16384,
	kAxisLeftAnalogX = 32768,
	kAxisLeftAnalogY = 65536,
	kAxisShoulderLeft = 131072,
	kAxisShoulderRight = 262144
}
