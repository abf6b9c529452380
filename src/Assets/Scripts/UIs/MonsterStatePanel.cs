/*
 * Shows one queue of waiting monsters as a selectable UI button. monsterList is the queue: its
 * first entry is the next monster deployed, and the count text shows its length.
 * MonsterStatePanelGroup fills the queue through AddMonster, selects panels through onSelect and
 * deploys the front monster onto a field line with MobilizeMonster. The monster set with
 * SetItemMonster carries an item, whose icons are in full color only while it is next in line.
 * Each frame the panel fades to 0.2 alpha while the game timer is stopped, except under the
 * tutorial root, and back to full otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MonsterStatePanel : MonoBehaviour, IDragHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler
{
    public Image profileImage;

    public Image itemImage;
    public Image itemHeroImage;
    public Transform itemParticle;

    public TMPro.TextMeshProUGUI countText;

    public Image bgImage;
    /// <summary>
    /// Only alpha changes; red, green and blue stay at 1 once Start runs, so the images keep their
    /// sprite colors.
    /// </summary>
    private Color alphaColor;
    private float downAlpha = 0.2f;
    /// <summary>
    /// Set once any added monster is a boss and never cleared here; it picks the boss background
    /// whenever the panel is not selected.
    /// </summary>
    private bool boss = false;

    public List<Sprite> heroSpriteList;

    private List<GameMonster> monsterList;

    bool selectable = false;

    /// <summary>
    /// The queued monster holding the item. It is compared with monsterList[0] to decide icon
    /// color, tutorials and the drop-ready effect.
    /// </summary>
    GameMonster itemMonster = null;

    public GameMonster cItemMonster
    {
        get { return itemMonster; }
    }

    void Awake()
    {
        monsterList = new List<GameMonster>();
    }

    // Use this for initialization
    void Start()
    {
        alphaColor = new Color(1, 1, 1, 1);

        bgImage = gameObject.GetComponent<Image>();
        // The copies let ChangeImageGray and RefreshItemColor set shader values on this panel
        // only, not on every image sharing the asset.
        if (bgImage.material != null)
        {
            bgImage.material = new Material(bgImage.material);
        }

        if (profileImage.material != null)
        {
            profileImage.material = new Material(profileImage.material);
        }
        
        if (itemImage.material != null)
        {
            itemImage.material = new Material(itemImage.material);
        }
        if (itemHeroImage.material != null)
        {
            itemHeroImage.material = new Material(itemHeroImage.material);
        }
    }

    // Start에서 만든 머티리얼을 지운다.
    void OnDestroy()
    {
        Destroy(bgImage.material);
        Destroy(profileImage.material);
        Destroy(itemImage.material);
        Destroy(itemHeroImage.material);
    }

    // Update is called once per frame
    void Update()
    {
        if (GameTimer.SP.cStopped)
        {
            // tutorial working now.
            if (transform.parent.name == "TutorialUIRoot")
            {
                // Show monster in tutorial.
                if (1.0f > alphaColor.a)
                {
                    // Alpha moves 10 units per second, so a swing between 1 and 0.2 takes 0.08
                    // seconds, about five frames at 60 fps. It is clamped, and colors are written
                    // only while it is still changing.
                    alphaColor.a += Time.deltaTime * 10.0f;

                    if (1.0f < alphaColor.a)
                    {
                        alphaColor.a = 1.0f;
                    }
                    bgImage.color = alphaColor;
                    profileImage.color = alphaColor;
                    itemImage.color = alphaColor;
                    itemHeroImage.color = alphaColor;
                    countText.color = alphaColor;
                }
                return;
            }
            if (downAlpha < alphaColor.a)
            {
                alphaColor.a -= Time.deltaTime * 10.0f;

                if (alphaColor.a < downAlpha)
                {
                    alphaColor.a = downAlpha;
                }
                bgImage.color = alphaColor;
                profileImage.color = alphaColor;
                itemImage.color = alphaColor;
                itemHeroImage.color = alphaColor;

                countText.color = alphaColor;
            }
        }
        else if (alphaColor.a < 1.0f)
        {
            alphaColor.a += Time.deltaTime * 10.0f;

            if (1.0f < alphaColor.a)
            {
                alphaColor.a = 1.0f;
            }
            bgImage.color = alphaColor;
            profileImage.color = alphaColor;
            itemImage.color = alphaColor;

            itemHeroImage.color = alphaColor;
            countText.color = alphaColor;
        }
    }

    public void SetSelectable(bool usable)
    {
        // An empty panel is never selectable, whatever the caller asks.
        if (monsterList.Count == 0)
        {
            selectable = false;
            return;
        }

        selectable = usable;
    }

    public void RefreshItemColor()
    {
        // Grayscale 0 shows the icon in color and 1 in gray. The icon is colored only while the
        // item monster is the next one to be deployed.
        if (itemImage.sprite != null && 0 < monsterList.Count)
        {
            if (monsterList[0] == itemMonster)
            {
                itemImage.material.SetFloat("_GrayscaleAmount", 0);
            }
            else
            {
                itemImage.material.SetFloat("_GrayscaleAmount", 1);
            }
        }

        if (itemHeroImage.sprite != null && 0 < monsterList.Count)
        {
            if (monsterList[0] == itemMonster)
            {
                itemHeroImage.material.SetFloat("_GrayscaleAmount", 0);
            }
            else
            {
                itemHeroImage.material.SetFloat("_GrayscaleAmount", 1);
            }
        }
    }

    public void SetProfileImage(Sprite sprite)
    {
        if (sprite == null)
        {
            return;
        }

        profileImage.enabled = true;
        profileImage.sprite = sprite;

        // Enable.
        countText.gameObject.SetActive(true);

        // Color.
        ChangeImageGray(GrayType.None);
    }

    public void onSelect()
    {
        // The hover view is hidden on every call, even when the guards below reject the selection.
        HoverView.SP.HideHoverMoster();

        if (!selectable)
        {
            return;
        }

        if (monsterList.Count == 0)
        {
            return;
        }

        // While the timer is stopped, only a panel under the tutorial root can be selected.
        if (GameTimer.SP.cStopped && transform.parent.name != "TutorialUIRoot")
            return;

        bgImage.sprite = MonsterStatePanelGroup.SP.bgSelect;

        MonsterStatePanelGroup.SP.onChangeSelectMonsterPanel(this);

        // show monster info
        if (0 < monsterList.Count)
        {
            string name = monsterList[0].name;
            // Drops the last seven characters, the length of Unity's "(Clone)" suffix; for
            // example, "Slime(Clone)" becomes "Slime". The name must be at least seven characters
            // long, or Remove throws.
            name = name.Remove(name.Length - 7, 7);
            HoverView.SP.ShowHoverMonster(name);
        }
    }

    public void UnSelect()
    {
        if (!selectable)
        {
            return;
        }

        if (boss)
        {
            bgImage.sprite = MonsterStatePanelGroup.SP.bgBoss;
        }
        else
        {
            bgImage.sprite = MonsterStatePanelGroup.SP.bgNomal;
        }
    }

    public void AddMonster(GameMonster monster)
    {
        if (monster == null)
        {
            return;
        }

        // The model must be a Monster, because classType is read from it without a check.
        Monster model = monster.cModel as Monster;
        if (model.classType == Monster.ClassType.Boss)
        {
            boss = true;
        }

        monsterList.Add(monster);
        countText.text = string.Format("x{0}", monsterList.Count);

        if (boss)
        {
            bgImage.sprite = MonsterStatePanelGroup.SP.bgBoss;
        }
        else
        {
            bgImage.sprite = MonsterStatePanelGroup.SP.bgNomal;
        }
    }

    public void SetItem(Item item)
    {
        if (item == null)
        {
            return;
        }

        itemImage.sprite = item.cProfileSprite;
        itemImage.gameObject.SetActive(true);

        // The usable class's enum value indexes heroSpriteList, so the list must follow the enum
        // order. A class past the end leaves the hero icon as it was.
        if ((int)item.cUsableClass < heroSpriteList.Count)
        {
            itemHeroImage.sprite = heroSpriteList[(int)item.cUsableClass];
            itemHeroImage.gameObject.SetActive(true);
        }
    }

    public void SetItemMonster(GameMonster monster)
    {
        if (monster == null)
        {
            return;
        }

        itemMonster = monster;
    }

    public void MobilizeMonster(int lineIndex)
    {
        if (monsterList.Count == 0)
        {
            return;
        }

        // The front of the queue is the one deployed; it is reinitialized and activated before it
        // is registered and starts moving.
        GameMonster monster = monsterList[0];
        monster.Initialize();
        monster.gameObject.SetActive(true);
        monster.cLineIndex = lineIndex;

        monsterList.RemoveAt(0);
        countText.text = string.Format("x{0}", monsterList.Count);

        PlayManager.SP.RegisterLiveMonster(monster, PlayManager.PlaceType.place);
        monster.StartMovement();

        ParticleManager.instance.ShowParticle(monster, Particle.ParticleType.ef_summon);
        SoundManager.instance.PlaySound(EnumClass.EffectSound.ch_summon, 1, EnumClass.SoundChannel.Nomal);

        if (monster == itemMonster)
        {
            itemImage.gameObject.SetActive(false);
            itemHeroImage.gameObject.SetActive(false);

            if (itemMonster.cPosion != null)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Posion))
                {
                    if (GameTutorial.SP.IsTutorialShown())
                    {
                        GameTutorial.SP.HideTutorial();
                    }

                    // Invoke calls by method name 0.5 seconds later in scaled time, so the string
                    // must match the method below. A monster with both cPosion and cSkill set
                    // triggers only the Posion tutorial.
                    Invoke("TutorialPosionMonsterSummoned", 0.5f);
                }
            }
            else if (itemMonster.cSkill != null)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Skill))
                {
                    if (GameTutorial.SP.IsTutorialShown())
                    {
                        GameTutorial.SP.HideTutorial();
                    }

                    Invoke("TutorialSkillMonsterSummoned", 0.5f);
                }
            }
        }
        else
        {
            // A different monster left the queue, so the item monster may now be at the front and
            // its icons need recoloring.
            RefreshItemColor();
        }

        if (monsterList.Count == 0)
        {
            // An emptied panel is grayed; RefillLiveMonster in the group ungrays it when monsters
            // come back.
            ChangeImageGray(GrayType.Gray);
        }

        // check next monster!
        if (IsNextMonsterHasItem())
        {
            if (itemMonster.cPosion != null)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Posion))
                {   
                    // Show tutorial
                    TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Posion, 1);
                }
            }
            else if (itemMonster.cWeapon != null)
            {
                if (!TutorialManager.IsTutorialPlayed(TutorialManager.TutorialKind.Equip))
                {
                    if (PlayManager.SP.GetLiveHeroInLine(2) != null)
                    {
                        // Show Tutorial.
                        TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Equip, 2);
                    }
                }
            }

            // particle
            ParticleManager.instance.ShowParticle(itemParticle, Particle.ParticleType.ef_drop_ready);
            SoundManager.instance.PlaySound(EnumClass.EffectSound.stage_appearance, 1, EnumClass.SoundChannel.System);
        }
    }

    void TutorialPosionMonsterSummoned()
    {
        // The monster's HP gauge must have a child named TutPos; the tutorial marker is placed at
        // its world position.
        Vector3 pos = itemMonster.cHpGauge.transform.FindChild("TutPos").position;
        TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Posion, 2, pos);
    }
    void TutorialSkillMonsterSummoned()
    {
        Vector3 pos = itemMonster.cHpGauge.transform.FindChild("TutPos").position;
        TutorialManager.ShowTutorial(TutorialManager.TutorialKind.Skill, 2, pos);
    }

    public void MobilizeAllMonster()
    {
        // Started by name, so it can be stopped by name. A second call runs another coroutine
        // alongside the first.
        StartCoroutine("AutoMobilizeMonster");
    }

    IEnumerator AutoMobilizeMonster()
    {
        while (0 < monsterList.Count)
        {
            // Deployment pauses while the game timer is stopped and resumes with whatever is left
            // in the queue.
            while (GameTimer.SP.cStopped)
            {
                yield return null;
            }


            int lineIndex = PlayManager.SP.GetRandomLineIndex();

            // -1 means no line is available, which ends the whole automatic run, not just this
            // step.
            if (lineIndex == -1)
            {
                yield break;
            }

            MobilizeMonster(lineIndex);

            // One monster per 0.1 seconds: a queue of five empties in at least 0.4 seconds of
            // unpaused time.
            yield return new WaitForSeconds(0.1f);
        }

    }


    public int GetMonsterCount()
    {
        return monsterList.Count;
    }

    public bool IsNextMonsterHasItem()
    {
        if (monsterList.Count == 0)
        {
            return false;
        }

        if (monsterList[0] == itemMonster)
        {
            return true;
        }

        return false;
    }

    public enum GrayType { None, Gray };

    public void ChangeImageGray(GrayType type)
    {
        // Only the background and profile images change here; the item icons follow
        // RefreshItemColor. Gray halves the tint and applies full grayscale.
        if (type == GrayType.None)
        {
            Color color = new Color(1.0f, 1.0f, 1.0f);
            bgImage.material.SetColor("_Color", color);
            profileImage.material.SetColor("_Color", color);

            bgImage.material.SetFloat("_GrayscaleAmount", 0);
            profileImage.material.SetFloat("_GrayscaleAmount", 0);
        }
        else if (type == GrayType.Gray)
        {
            Color color = new Color(0.5f, 0.5f, 0.5f);
            bgImage.material.SetColor("_Color", color);
            profileImage.material.SetColor("_Color", color);

            bgImage.material.SetFloat("_GrayscaleAmount", 1);
            profileImage.material.SetFloat("_GrayscaleAmount", 1);
        }
    }

    /// <summary>
    /// Dragging keeps resetting the hover view's position, and ending the drag or lifting the
    /// pointer hides it.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        HoverView.SP.ResetHoverMonsterPosition();
    }

    public void OnDrag(PointerEventData eventData)
    {
        HoverView.SP.ResetHoverMonsterPosition();
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        HoverView.SP.HideHoverMoster();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        HoverView.SP.HideHoverMoster();
    }

    public List<GameMonster> GetMonsterList()
    {
        // Returns the queue itself, so any change the caller makes alters what this panel deploys
        // and counts.
        return monsterList;
    }

    public float GetRemainMonstersHp()
    {
        if(monsterList.Count == 0)
        {
            return 0f;
        }

        // Treats every queued monster as having the front one's max HP; for example, three
        // monsters with MaxHP 120 give 360.
        return (monsterList[0].cModel.cStet.GetValue (Stet.StetType.MaxHP )* (float)monsterList.Count);

    }
}
