/*
 * A slot in the hero or monster collection list shows an icon, a selection mark and a new mark.
 * Index and CharacterType choose which GameManager new flags it reads and clears. A touch hands
 * the slot to SelectAction. SetSelected clears the character's new flag and then redraws the new
 * mark from the flags that remain.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// 영웅/몬스터 도감 목록의 캐릭터 슬롯: 아이콘(미획득은 검게), 선택 표시, 새 표시. 터치하면 SelectAction.
public class CharacterInfoItem : MonoBehaviour {

	public enum EnumCharacterType {
		hero,
		monster
	}

	[SerializeField]
	protected Image					icon_;
	[SerializeField]
	protected GameObject			selected_;
	[SerializeField]
	protected Image					newIcon_;

	private bool					isAppearance_;

	public int Index { get; set; }
	public EnumCharacterType CharacterType { get; set; }
	public Action<CharacterInfoItem, bool> SelectAction { get; set; }

	public bool IsAppearance {
		get { return isAppearance_; }
		set {
			isAppearance_	= value;
			// The color multiplies the sprite, so black hides all its detail and white shows it
			// unchanged.
			icon_.color		= value ? Color.white : Color.black;
		}
	}

	public Sprite IconSprite {
		set { icon_.sprite = value; }
	}

	// 영웅은 영웅/스킬/무기/방어구 중 하나라도 새 것이면 표시한다.
	public void UpdateNewIcon() {
		GameManager gm = Singleton<GameManager>.instance;
		if (CharacterType == EnumCharacterType.hero)
			newIcon_.enabled = gm.IsNewHero(Index, GameManager.EnumHeroNewIconType.hero) || gm.IsNewHero(Index, GameManager.EnumHeroNewIconType.skill)
				|| gm.IsNewHero(Index, GameManager.EnumHeroNewIconType.weapon) || gm.IsNewHero(Index, GameManager.EnumHeroNewIconType.armor);
		else
			newIcon_.enabled = gm.IsNewMonster(Index);
	}

	// 선택되면 본 것이므로 캐릭터의 새 표시를 끈다. 터치로 고른 것이면 소리를 낸다.
	public void SetSelected(bool isSelected, bool isFirstSelected = false) {
		// The mark follows isSelected in both cases, but flags and sound are only touched when
		// selecting.
		selected_.SetActive(isSelected);
		if (!isSelected)
			return;

		GameManager gm = Singleton<GameManager>.instance;
		// Only the hero flag is cleared here; skill, weapon or armor flags stay set, so
		// UpdateNewIcon can still show the mark after selection.
		if (CharacterType == EnumCharacterType.hero && gm.IsNewHero(Index, GameManager.EnumHeroNewIconType.hero))
			gm.SetNewHero(Index, GameManager.EnumHeroNewIconType.hero, GameManager.EnumNewIcon.newIconOff);
		else if (CharacterType == EnumCharacterType.monster && gm.IsNewMonster(Index))
			gm.SetNewMonster(Index, GameManager.EnumNewIcon.newIconOff);
		UpdateNewIcon();

		if (!isFirstSelected)
			Singleton<SoundManager>.instance.PlaySound(EnumClass.EffectSound.ui_button, 1.0f, EnumClass.SoundChannel.System);
	}

	public void TouchButton() {
		// A touch always passes false as the second argument.
		if (SelectAction != null)
			SelectAction(this, false);
	}

}
