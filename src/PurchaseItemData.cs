/*
 * Holds one purchasable item's name, ID, index, quantity and price.
 */
using System;
using UnityEngine;

public class PurchaseItemData
{
	public PurchaseItemData()
	{
		
	}
	
	public string Name { get; set; }
	
	public string Id { get; set; }
	
	public int Index { get; set; }
	
	public int Quantity { get; set; }
	
	public float Price { get; set; }
}
