/*
 * Holds a store product's ID and its display-formatted price.
 */
using System;
using UnityEngine;

public class rcIAPProduct
{
    public String productID;
	public String formattedPrice;
}
