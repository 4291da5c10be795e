/// <summary>
/// Parameterless callback that returns an int, named for a shop item success.
/// </summary>
public delegate int ShopItemSuccess();
