/*
 * Holds the shop rows that share one group within a category.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewShopItemGroup 
{
    public int Group;
    public List<NewShopData> item;
}
