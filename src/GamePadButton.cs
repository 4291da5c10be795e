/// <summary>
/// Gamepad buttons as single bits from 1 to 512; kNone is also a bit, 1024, and not zero.
/// </summary>
public enum GamePadButton
{
	kButtonA = 1,
	kButtonB = 2,
	kButtonX = 4,
	kButtonY = 8,
	kButtonLeftShoulderUpper = 16,
	kButtonRightShoulderUpper = 32,
	kButtonStart = 64,
	kButtonSelect = 128,
	kButtonPushAnalogRight = 256,
	kButtonPushAnalogLeft = 512,
	kNone = 1024
}
