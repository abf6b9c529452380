/*
 * Runs the info buttons on the pre-game start panel for the current stage. Initialize stores the
 * bundle and turns on one character button per usable hero line. For each of the six monster
 * slots, it turns on a character button and at most one item button, each in a normal or new
 * variant. Click handlers map a button index to the matching stage entry and open the hero,
 * monster or item information popup through PopupManager. HideAllInfoButtons clears every button
 * when play begins.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameStartPanel : MonoBehaviour
{
    /// <summary>
    /// Set only by Initialize and read by the click handlers, so clicks must come after
    /// initialization.
    /// </summary>
    private StageInfoBundle stageInfoBundle;

    public List<GameObject> heroCharButtonList;
    public List<GameObject> monsterCharButtonList;
    public List<GameObject> monsterItemButtonList;

    public List<GameObject> monsterCharNewButtonList;
    public List<GameObject> monsterItemNewButtonList;

    public void onHeroCharInfoButtonClick(int index)
    {
        // The button index is a zero-based line, converted to the hero list index of the usable
        // hero on that line. For example, button 2 finds the hero whose lineNumber is 3. FindIndex
        // gives -1 when no usable hero is on that line, and then nothing opens.
        index = stageInfoBundle.GetStageHeroInfoList().FindIndex((heroInfo) => heroInfo.usable && heroInfo.lineNumber - 1 == index);
        if (0 <= index)
        {
            Singleton<PopupManager>.instance.OpenHeroInformation(false, index);
        }
    }

    public void onMonsterCharInfoButtonClick(int index)
    {
        // Monster buttons pass their slot index straight through, unlike hero buttons, which are
        // remapped.
        Singleton<PopupManager>.instance.OpenMonsterInformation(false, index);
    }

    public void onMonsterItemInfoButtonClick(int index)
    {
        var monsterInfoList = stageInfoBundle.GetStageMonsterInfoList();
        // The index is the monster slot, used directly on the bundle's monster info list.
        ShowMonsterItemPopup(monsterInfoList[index]);
    }

    private void ShowMonsterItemPopup(StageMonsterInfo monsterInfo)
    {
        if (!monsterInfo.usable) return;

        // Shows the first item present in the order weapon, armor, skill, potion. An unusable slot
        // or a monster with no item opens nothing.
        ItemInfo clickedItemInfo = null;

        if (monsterInfo.cWeaponInfo != null)
            clickedItemInfo = monsterInfo.cWeaponInfo;
        else if (monsterInfo.cAromorInfo != null)
            clickedItemInfo = monsterInfo.cAromorInfo;
        else if (monsterInfo.cSkillInfo != null)
            clickedItemInfo = monsterInfo.cSkillInfo;
        else if (monsterInfo.cPosionInfo != null)
            clickedItemInfo = monsterInfo.cPosionInfo;

        if (clickedItemInfo != null)
        {
            // Closing uses CloseLastPopup, so the item popup must still be the topmost popup.
            Action onClick = () =>
            {
                CloseItemAcquirePopup();
            };

            Singleton<PopupManager>.instance.OpenItemInformation(onClick, clickedItemInfo, false);
        }
    }

    private void CloseItemAcquirePopup()
    {
        Singleton<PopupManager>.instance.CloseLastPopup();
    }
    
    public void Initialize(StageInfoBundle infoBundle)
    {
        stageInfoBundle = infoBundle;

        List<StageHeroInfo> heroInfoList = stageInfoBundle.GetStageHeroInfoList();
        // Exactly five hero entries and six monster entries are read, so the bundle's lists must
        // hold at least that many.
        for (int i = 0; i < 5; i++)
        {
            MakeHeroInfoUI(heroInfoList[i]);
        }
        
        List<StageMonsterInfo> monsterInfoList = stageInfoBundle.GetStageMonsterInfoList();
        for (int i = 0; i < 6; i++)
        {
            MakeMonserInfoUI(i, monsterInfoList[i]);
        }
    }
    
    public void MakeHeroInfoUI(StageHeroInfo heroInfo)
    {
        if (!heroInfo.usable) return;
        
        // Hero buttons are indexed by line, which is lineNumber minus one.
        heroCharButtonList[heroInfo.lineNumber - 1].SetActive(true);
    }

    public void MakeMonserInfoUI(int lineIndex, StageMonsterInfo monsterInfo)
    {
        if (!monsterInfo.usable) return;
        
        // Each slot shows either the new or the normal character button, never both.
        if (monsterInfo.newMonster)
        {
            monsterCharNewButtonList[lineIndex].SetActive(true);
        }
        else
        {
            monsterCharButtonList[lineIndex].SetActive(true);
        }
        
        // Only the first non-null item, in the order weapon, armor, skill, potion, decides the
        // item button. If that item is monster-only, no item button appears even when a later item
        // is usable. The matching new flag picks the new variant.
        if (monsterInfo.cWeaponInfo != null)
        {
            if(monsterInfo.cWeaponInfo.usableClass != Item.UsableClass.Monster)
            {
                if (monsterInfo.newWeapon)
                {
                    monsterItemNewButtonList[lineIndex].SetActive(true);
                }
                else
                {
                    monsterItemButtonList[lineIndex].SetActive(true);
                }
            }
        }
        else if (monsterInfo.cAromorInfo != null)
        {
            if (monsterInfo.cAromorInfo.usableClass != Item.UsableClass.Monster)
            {
                if (monsterInfo.newArmor)
                {
                    monsterItemNewButtonList[lineIndex].SetActive(true);
                }
                else
                {
                    monsterItemButtonList[lineIndex].SetActive(true);
                }
            }
        }
        else if (monsterInfo.cSkillInfo != null)
        {
            if(monsterInfo.cSkillInfo.usableClass != Item.UsableClass.Monster)
            {
                if (monsterInfo.newSkill)
                {
                    monsterItemNewButtonList[lineIndex].SetActive(true);
                }
                else
                {
                    monsterItemButtonList[lineIndex].SetActive(true);
                }
            }
        }
        else if (monsterInfo.cPosionInfo != null)
        {
            if (monsterInfo.cPosionInfo.usableClass != Item.UsableClass.Monster)
            {
                if (monsterInfo.newPosion)
                {
                    monsterItemNewButtonList[lineIndex].SetActive(true);
                }
                else
                {
                    monsterItemButtonList[lineIndex].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Turns off every button in all five lists, whatever Initialize activated. StartPlayAction in
    /// GameSceneUI calls it when play begins.
    /// </summary>
    public void HideAllInfoButtons()
    {
        for (int i = 0; i < heroCharButtonList.Count; i++)
        {
            heroCharButtonList[i].SetActive(false);
        }
        for (int i = 0; i < monsterCharButtonList.Count; i++)
        {
            monsterCharButtonList[i].SetActive(false);
        }
        for (int i = 0; i < monsterCharNewButtonList.Count; i++)
        {
            monsterCharNewButtonList[i].SetActive(false);
        }
        for (int i = 0; i < monsterItemButtonList.Count; i++)
        {
            monsterItemButtonList[i].SetActive(false);
        }
        for (int i = 0; i < monsterItemNewButtonList.Count; i++)
        {
            monsterItemNewButtonList[i].SetActive(false);
        }
    }
}
