/*
 * Coordinates the row of monster queue panels. It holds the shared background sprites, tracks
 * which panel is selected and routes deployment requests to that panel. It also returns monsters
 * from the field to the panel given by each monster's cButtonIndex. SP is set in Awake, so the
 * last instance to wake is the one every caller reaches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MonsterStatePanelGroup : MonoBehaviour
{
    public static MonsterStatePanelGroup SP = null;

    public List<MonsterStatePanel> monsterStatePanelList;

    int bossMonsterIndex = -1;

    public int cBossMonsterIndex
    {
        get { return bossMonsterIndex; }
        set { bossMonsterIndex = value; }
    }

    /// <summary>
    /// At most one panel is selected; it is set only through onChangeSelectMonsterPanel, which
    /// panels call from onSelect.
    /// </summary>
    MonsterStatePanel selectedMonsterStatusPanel;

    [SerializeField]
    public Sprite bgNomal;

    [SerializeField]
    public Sprite bgBoss;

    [SerializeField]
    public Sprite bgSelect;


    void Awake()
    {
        SP = this;
    }

    public void SetAllSelectable(bool usable)
    {
        foreach (var panel in monsterStatePanelList)
        {
            panel.SetSelectable(usable);
        }
    }

    public void SetOnSelectState(int index)
    {
        // Goes through the panel's own guards, so a panel that is not selectable, empty or paused
        // is not selected.
        monsterStatePanelList[index].onSelect();
    }

    public void RefreshAllItemColor()
    {
        foreach (var panel in monsterStatePanelList)
        {
            panel.RefreshItemColor();
        }
    }

    public void onChangeSelectMonsterPanel(MonsterStatePanel monsterStatePanel)
    {
        if (selectedMonsterStatusPanel == monsterStatePanel)
        {
            return;
        }

        if (selectedMonsterStatusPanel != null)
        {
            // UnSelect does nothing on a panel that is not selectable, so such a panel keeps the
            // select background.
            selectedMonsterStatusPanel.UnSelect();
        }

        selectedMonsterStatusPanel = monsterStatePanel;
    }

    public bool MobilizeSelectedMonster(int lineIndex)
    {
        if (selectedMonsterStatusPanel == null)
        {
            return false;
        }

        if (selectedMonsterStatusPanel.GetMonsterCount() == 0)
        {
            return false;
        }

        selectedMonsterStatusPanel.MobilizeMonster(lineIndex);

        return true;
    }

    public bool IsSelectedNextMonsterHasItem()
    {
        // A panel must already be selected, since the selection is used without a null check.
        return selectedMonsterStatusPanel.IsNextMonsterHasItem();
    }

    public void MobilizeAllMonsterList()
    {
        foreach(var panel in monsterStatePanelList)
        {
            panel.UnSelect();
            // Each panel runs its own coroutine, so all panels deploy in parallel, one monster per
            // panel every 0.1 seconds.
            panel.MobilizeAllMonster();
        }
    }

    public int GetSelectedMonsterCount()
    {
        if (selectedMonsterStatusPanel == null)
        {
            return 0;
        }

        return selectedMonsterStatusPanel.GetMonsterCount();
    }

    public void RefillLiveMonster(GameMonster monster)
    {
        if (monster == null)
        {
            return;
        }

        monster.SetMoveable(false);
        monster.SetEnablePhysics(false);

        // The monster stays active but frozen and out of view at x -1000 until MobilizeMonster
        // deploys it again.
        monster.transform.position = new Vector3(-1000, 0, 0);

        // cButtonIndex must be a valid index into monsterStatePanelList.
        monsterStatePanelList[monster.cButtonIndex].AddMonster(monster);

        monsterStatePanelList[monster.cButtonIndex].
            ChangeImageGray(MonsterStatePanel.GrayType.None);
    }

    public void RefillAllLiveMonsters()
    {
        // Starts at 4, so panel 4 is selected when there are no live monsters; monsters with
        // button indices 3 and 1 select panel 1.
        int minButtonIndex = 4;

        List<GameCharacter> liveMonsterList = PlayManager.SP.GetAllLiveMonsterList(false);

        for (int i = 0; i < liveMonsterList.Count; i++)
        {
            GameMonster monster = liveMonsterList[i] as GameMonster;
            RefillLiveMonster(monster);

            if (monster.cButtonIndex < minButtonIndex)
            {
                minButtonIndex = monster.cButtonIndex;
            }
        }

        SetOnSelectState(minButtonIndex);
    }

    public bool ExistMobilizableMonsters()
    {
        bool ret = false;

        for (int i = 0; i < monsterStatePanelList.Count; i++)
        {
            // Stops at the first panel with monsters; an empty panel list returns false.
            ret = monsterStatePanelList[i].GetMonsterCount() == 0 ? false : true;

            if (ret)
            {
                break;
            }
        }

        return ret;
    }

    public List<GameMonster> GetAllMoneterList()
    {
        List<GameMonster> monsterList = new List<GameMonster>();

        for( int i =0; i < monsterStatePanelList.Count; ++i)
        {
            MonsterStatePanel panel = monsterStatePanelList[i];
            
            if( panel.GetMonsterCount () == 0 )
            {
                continue;
            }

            // Copies queue contents in panel order, with each panel's front monster first.
            monsterList.AddRange(panel.GetMonsterList ());
        }

        return monsterList;
    }

    public float GetRemainMonstersTotalHp()
    {
        float hp = 0.0f;

        for (int i = 0; i < monsterStatePanelList.Count; ++i)
        {
            MonsterStatePanel panel = monsterStatePanelList[i];
            // Adds each panel's estimate, which is its front monster's max HP times its queue
            // length.
            hp += panel.GetRemainMonstersHp();
        }
        return hp;
    }
}
