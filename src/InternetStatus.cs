/// <summary>
/// States of an internet check; IsChecking is another name for Checking.
/// </summary>
public enum InternetStatus
{
	Checking,
	Connected,
	NoConnectivity,
	BadInternet,
	IsChecking = Checking
}
