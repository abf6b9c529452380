/*
 * Base data shared by every item kind: type, keyword, usable class, profile sprite and the owning
 * character, which is set through cOwner. Subclasses fill the protected fields in their
 * constructors. ChangeOwner does nothing here, and subclasses may override it.
 */
using UnityEngine;

public class Item
{
    protected ItemType          				itemType;
    public    string            				keyword = string.Empty;
    protected UsableClass       				usableClass;
    protected Sprite            				profileSprite;
    protected GameCharacter                     owner;

    public ItemType cItemType
    {
        get { return itemType; }
    }

    public UsableClass cUsableClass
    {
        get { return usableClass; }
        set { usableClass = value; }
    }

    public Sprite cProfileSprite
    {
        get { return profileSprite; }
    }

    public GameCharacter cOwner
    {
        get { return owner; }
        set { owner = value; }
    }

    public virtual void ChangeOwner(GameCharacter newOwner) {}

    public enum UsableClass {
        Warrior
        , Wizard
        , Druid
        , Archer
        , Thief
        , Monster
        , All
    }

    public enum ItemType
    {
        Skill
        , Weapon
        , Armor
        , Posion
    }
}
