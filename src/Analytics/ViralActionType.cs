namespace Analytics
{
	/// <summary>
	/// Social actions, by their analytics action number.
	/// </summary>
	public enum ViralActionType
	{
		Action_304_RequestHeart,
		Action_306_SendHeart,
		Action_310_RequestPassport
	}
}
