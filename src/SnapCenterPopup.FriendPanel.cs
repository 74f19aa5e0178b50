public partial class SnapCenterPopup
{
	// The friends' scores beside the brief and summary popups, where the prefab has one.
	public FriendPanel friendPanel;
}
