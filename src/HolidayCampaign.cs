using System;

/// <summary>
/// A holiday event's name and the UTC time span it runs (GameConfig's HolidayCampaigns).
/// </summary>
public class HolidayCampaign
{
	public string Name;
	public DateTime StartDate;
	public DateTime EndDate;
}
