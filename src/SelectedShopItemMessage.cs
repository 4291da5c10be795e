/// <summary>
/// Name and icon of the shop item just selected. MessageSystem keeps only the newest of these in
/// its queue and shows it next.
/// </summary>
public class SelectedShopItemMessage : TextWithIconMessage {
}
