/*
 * Fills an item detail popup from optional metadata entries. A keyword gives a localized name and
 * story through the "name_" and "story_" prefixes, and the entries also supply a sprite, a kind
 * label and an acquired flag. Each part is skipped when its entry is null or its widget is
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class PopupItemInfo : PopupNormal
{
    /// <summary>
    /// 아이템 프로필 사진.
    /// </summary>
    [SerializeField]
    protected Image itemProfileImage_;
    /// <summary>
    /// 아이템 이름.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI itemNameText_;
    /// <summary>
    /// 아이템 종류(무기, 방어구).
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI itemKindText_;
    /// <summary>
    /// 아이템 설명.
    /// </summary>
    [SerializeField]
    protected TextMeshProUGUI itemDiscText_;
    /// <summary>
    /// 획득 백그라운드.
    /// </summary>
    [SerializeField]
    protected GameObject itemAcquireBg_;

    /// <summary>
    /// 초기화.
    /// </summary>
    public override bool Init(Metadata metadata)
    {
        if (!base.Init(metadata))
        {
            return false;
        }

        // A null lookup result leaves the prefab's existing text in place.
        if (metadata["keyword"] != null)
        {
            string key = metadata["keyword"].ToString();

            string name = Singleton<DataManager>.instance.GetVaule("name_" + key);

            if (name != null && itemNameText_ != null)
            {
                itemNameText_.text = name;
            }

            string story = Singleton<DataManager>.instance.GetVaule("story_" + key);

            if (story != null && itemDiscText_ != null)
            {
                itemDiscText_.text = story;
            }
        }

        if (metadata["itemProfileImage"] != null)
        {
            // A value that is not a Sprite becomes null through `as` and is ignored.
            Sprite profileImage = metadata["itemProfileImage"] as Sprite;

            if (profileImage != null && itemProfileImage_ != null)
            {
                itemProfileImage_.sprite = profileImage;
            }
        }

        if (metadata["itemKindText"] != null && itemKindText_ != null)
        {
            // A value that is not a string is assigned as null.
            itemKindText_.text = metadata["itemKindText"] as string;
        }

        // This only turns the acquired background on. A false flag leaves it in whatever state the
        // prefab has.
        if (metadata["isAcquire"] != null && itemAcquireBg_ != null)
        {
            bool isAcquire = Convert.ToBoolean(metadata["isAcquire"]);

            if(isAcquire)
            {
                itemAcquireBg_.SetActive(true);
            }
        }

        return true;
    }

}
