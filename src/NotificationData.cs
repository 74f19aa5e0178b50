/*
 * Holds a local notification's title, content, ID, index and time count as settable properties.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public class NotificationData
{
	public NotificationData()
	{
	}

	public string Title { get; set; }

	public int Index { get; set; }

	public long Id { get; set; }

	public string Content { get; set; }

	public int TimeCount { get; set; }
}
