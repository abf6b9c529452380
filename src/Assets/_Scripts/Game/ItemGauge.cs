/*
 * Update fills the gauge from 0 to 1 over the skill's cool time. It then waits until the character
 * is idle, walking or attacking, not fainted, and the skill's condition holds. At that point it
 * resets to 0 and runs UseSkill as a coroutine on the character. SetLinkedCharacter must be called
 * before Update runs. ResetLinkedCharacterItem picks the icon and empties the gauge. UseSkill ends
 * with PrepareRestartSkillCool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

// HP 게이지 옆의 아이템 게이지. 연결된 캐릭터의 아이템(영웅은 스킬, 몬스터는 떨어뜨릴 아이템)을 보여주고,
// 스킬 쿨타임 동안 차오르며, 가득 차면 캐릭터의 스킬을 시작한다.
public class ItemGauge : MonoBehaviour
{
    public Image itemImage;
    public Image gaugeImage;

    GameCharacter linkedCharacter;
    float fillValue;

    public float cFillValue
    {
        get { return fillValue; }
        set
        {
            fillValue = value;
            gaugeImage.fillAmount = fillValue;
        }
    }

    public void SetLinkedCharacter(GameCharacter character)
    {
        linkedCharacter = character;
    }

    public void ResetLinkedCharacterItem()
    {
        Item item = linkedCharacter.cSkill;
        if (linkedCharacter.cModel.cEgoType == Character.EgoType.Monster)
        {
            // Monsters show the first of weapon, armor, skill and potion whose usable class is not
            // Monster; if none qualifies, the sprite is null.
            item = null;
            foreach (Item i in new Item[] { linkedCharacter.cWeapon, linkedCharacter.cArmor, linkedCharacter.cSkill, linkedCharacter.cPosion })
            {
                if (item == null && i != null && i.cUsableClass != Item.UsableClass.Monster)
                    item = i;
            }
        }

        itemImage.sprite = item != null ? item.cProfileSprite : null;
        cFillValue = 0f;
    }

    void Update()
    {
        Skill skill = linkedCharacter.cSkill;
        // Nothing fills or fires while the character can't move or the game timer is stopped.
        if (skill == null || !linkedCharacter.cMoveable || GameTimer.SP.cStopped)
        {
            return;
        }

        if (fillValue < 1f)
        {
            // skillCoolFastRate is a percent: 50 gives speed 1.5, so a 6-second cool time fills in
            // 4 seconds.
            float speed = 1f + linkedCharacter.cEffector.skillCoolFastRate * 0.01f;
            cFillValue = Mathf.Min(1f, fillValue + GameTimer.cDeltaTime * speed / skill.cCoolTime);
            return;
        }

        GameCharacter.State state = linkedCharacter.cState;
        if ((state == GameCharacter.State.Idle || state == GameCharacter.State.Walk || state == GameCharacter.State.Attack)
            && linkedCharacter.cEffector.faintingCount == 0 && IsActivatable(skill))
        {
            // Resetting before starting the coroutine keeps the next frame from firing the skill
            // again.
            cFillValue = 0f;
            // Started on the character, so the coroutine's lifetime follows the character rather
            // than this gauge.
            linkedCharacter.StartCoroutine(UseSkill(linkedCharacter, skill));
        }
    }

    bool IsActivatable(Skill skill)
    {
        if (skill.cActiveCondition == Skill.ActiveCondition.ExistTarget)
        {
            return linkedCharacter.cTarget != null;
        }
        if (skill.cActiveCondition == Skill.ActiveCondition.ExistEnemy)
        {
            // ExistEnemy checks the opposing side: heroes need a live monster, and anything else
            // needs a live hero.
            if (linkedCharacter.cModel.cEgoType == Character.EgoType.Hero)
                return 0 < PlayManager.SP.GetAllLiveMonsterCount(false);
            return 0 < PlayManager.SP.GetLiveHeroCount();
        }
        return true;
    }

    // 스킬 연출: 시전자를 확대하고 스킬 이름을 보여준 뒤, 시전 시간이 지나면 효과를 낸다.
    IEnumerator UseSkill(GameCharacter character, Skill skill)
    {
        SkillPanel.SP.SetSkillKeyword(skill.keyword);
        PlayManager.SP.StartZoomMode(character);
        character.StartSkillAnimation();

        // Projectile skills fire before the casting wait, and Direct skills apply after it.
        if (skill.cApplyType == Skill.ApplyType.Projectile)
        {
            character.ShootSkillProjectile();
        }

        yield return new WaitForSeconds(skill.cCastingTime);

        if (skill.cApplyType == Skill.ApplyType.Direct)
        {
            skill.ActivateDirect();
        }

        // Zoom is stopped only if the camera still zooms on this caster, so a zoom another
        // character started meanwhile is left alone.
        if (GameCamera.SP.GetZoomingCharacter() == character)
        {
            PlayManager.SP.StopZoomMode(character);
        }
        character.PrepareRestartSkillCool();
    }
}
