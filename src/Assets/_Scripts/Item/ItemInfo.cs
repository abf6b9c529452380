/*
 * Plain item data whose copy constructor copies the four fields from origin; a null origin throws.
 * Subclass constructors pass their origin here first.
 */
using UnityEngine;

public class ItemInfo {
    public Item.ItemType                            itemType;

    public string                                   keyword;

    public Item.UsableClass                         usableClass;

    public Sprite                                   profileSprite;

    public ItemInfo(ItemInfo origin)
    {
        usableClass             = origin.usableClass;
        itemType                = origin.itemType;
        keyword                 = origin.keyword;
        profileSprite           = origin.profileSprite;
    }
}
