/*
 * Holds a review prompt's header, content, button labels, URL and a level number.
 */
using UnityEngine;
using System.Xml.Serialization;

public class ReviewNotificationData
{
	public ReviewNotificationData()
	{
	}
	
	public string Url { get; set; }
	
	public int Level { get; set; }
	
	public string Header { get; set; }
	
	public string Content { get; set; }
	
	public string OkButton { get; set; }
	
	public string CancelButton { get; set; }
}
