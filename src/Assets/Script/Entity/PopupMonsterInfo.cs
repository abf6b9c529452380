/*
 * Builds a popup that lists monster slots and shows the selected monster as a 3D model with its
 * name, type or level, story, four stat values and growth gauges. Init reads isLobby and
 * selectIndex from the metadata, fills the static labels, and then AddItem creates the slots and
 * selects the starting one. In lobby mode the slots come from the sprite array through
 * indexMapping_ and CharacterManager data; in stage mode they come from the stage's usable monster
 * entries. SelectItem swaps the model and calls SetInfo, and Update scrolls the list once to the
 * starting slot after its size is known.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PopupMonsterInfo : PopupNormal {
	[SerializeField]
	protected RotateYAxis			characterRotate_;
	[SerializeField]
	protected TextMeshProUGUI		name_;					// 몬스터 이름
	[SerializeField]
	protected TextMeshProUGUI		type_;					// 몬스터 타입
	[SerializeField]
	protected TextMeshProUGUI		statTitle_;				// 능력치 타이틀
	[SerializeField]
	protected TextMeshProUGUI		textStr_;				// 힘 타이틀
	[SerializeField]
	protected TextMeshProUGUI		textAgi_;				// 민첩 타이틀
	[SerializeField]
	protected TextMeshProUGUI		textInt_;				// 지능 타이틀
	[SerializeField]
	protected TextMeshProUGUI		textEndu_;				// 지구력 타이틀
	[SerializeField]
	protected TextMeshProUGUI		strValue_;				// 힘 값
	[SerializeField]
	protected TextMeshProUGUI		agiValue_;				// 민첩 값
	[SerializeField]
	protected TextMeshProUGUI		intValue_;				// 지능 값
	[SerializeField]
	protected TextMeshProUGUI		enduValue_;				// 지구력 값
	[SerializeField]
	protected Image[]				strGauge_;				// 힘 성장 게이지
	[SerializeField]
	protected Image[]				agiGauge_;				// 민첩 성장 게이지
	[SerializeField]
	protected Image[]				intGauge_;				// 지능 성장 게이지
	[SerializeField]
	protected Image[]				enduGauge_;				// 지구력 성장 게이지
	[SerializeField]
	protected TextMeshProUGUI		explanation_;			// 설명문
	[SerializeField]
	protected Image					bgYellow_;				// 노란색 배경
	[SerializeField]
	protected Image					bgGray_;				// 회색 배경
	[SerializeField]
	protected RectTransform			scrollRoot_;			// 스크롤 뷰
	[SerializeField]
	protected Transform				contentParent_;			// 캐릭터 목록이 생성될 부모 개체
	[SerializeField]
	protected GameObject			contentCharacterItem_;	// 캐릭터 슬롯 프리팹
	/// <summary>
	/// Indexed by monster index, not by slot position; in lobby mode the slot count equals this
	/// array's length.
	/// </summary>
	[SerializeField]
	protected Sprite[]				characterSrpties_;		// 캐릭터 아이콘


	/// <summary>
	/// The name uses this color for monsters that have appeared; unknown ones use the color on the
	/// next line.
	/// </summary>
	private readonly Color			nameAppearanceColor_		= new Color(90f/255f,	18f/255f,	18f/255f);
	private readonly Color			nameUnAppearanceColor_		= new Color(255f/255f,	255f/255f,	255f/255f);
	private readonly Color			statAppearanceBlueColor_	= new Color(33f/255f,	122f/255f,	191f/255f);
	private readonly Color			statAppearanceGrayColor_	= new Color(148f/255f,	148f/255f,	148f/255f);

	/// <summary>
	/// Resources path prefix; SelectItem appends the MonsterList enum name of the chosen monster
	/// index.
	/// </summary>
	private readonly string	modelParent_ = "Prefab/Character/Viewer/";
	private GameObject		model_;

	private Camera characterCamera_;
	// 카메라 크기에 따른 모델 중앙 조절
	private readonly Vector3 cameraPosition_	= new Vector3(0f, 11f, -30f);
	private readonly float cameraSize_			= 14f;
	/// <summary>
	/// Placeholder for every text field of a monster that has not appeared yet.
	/// </summary>
	private readonly string notKnowText			= "???";

	// 캐릭터 index 매핑 번호 (ProtoDefine ENUM -> ClientDefine ENUM)
	private int[] indexMapping_ = {
		0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
		15, 16, 13, 11, 12, 18, 19, 14, 17, 20
	};

	private List<CharacterInfoItem> characterInfoItemList_ = new List<CharacterInfoItem>();
	/// <summary>
	/// Position in characterInfoItemList_ of the highlighted slot; it stays -1 until the first
	/// SelectItem, so no earlier slot is cleared then.
	/// </summary>
	private int selectItemIndex_ = -1;
	/// <summary>
	/// Starting slot position from metadata; it also drives the one-time scroll in Update.
	/// </summary>
	private int selectIndex_;

	// lobby, stage 구분
	private bool isLobby_ = true;

	/// <summary>
	/// Finds the scene object named CharacterCamera by name, so one must exist when the popup
	/// wakes; it is enabled here and disabled again in OnDestroy.
	/// </summary>
	void Awake() {
		characterCamera_				= GameObject.Find("CharacterCamera").GetComponent<Camera>();
		characterCamera_.enabled		= true;
		characterCamera_.transform.position		= cameraPosition_;
		characterCamera_.orthographicSize		= cameraSize_;
	}

	public override bool Init(Metadata metadata) {
		if (!base.Init(metadata))
			return false;

		// Convert turns a null value into false or 0, which gives stage mode and the first slot.
		isLobby_ = Convert.ToBoolean(metadata["isLobby"]);
		selectIndex_ = Convert.ToInt32(metadata["selectIndex"]);

		// Labels are set before AddItem, whose initial selection fills the remaining texts.
		SetText();
		AddItem();

		return true;
	}

	void OnDestroy() {
		// The model is spawned with no parent, so it has to be removed here along with the popup;
		// the shared camera is then switched off.
		if (model_ != null)
			Destroy(model_);
		if (characterCamera_ != null)
			characterCamera_.enabled = false;
	}

	// 성장 상태(게이지)
	private void SetGauge(Image[] gauge, int value) {
		// Enables the first value images and disables the rest: with 5 images and value 3, images
		// 0 to 2 show and 3 to 4 hide; 0 hides all.
		for (int i = 0; i < gauge.Length; ++i)
		{
			if (i < value)
				gauge[i].enabled = true;
			else
				gauge[i].enabled = false;
		}
	}

	// 정적 텍스트
	private void SetText() {
		// Each label is optional; a missing reference is skipped.
		if (statTitle_ != null)
			statTitle_.text = Singleton<DataManager>.instance.GetVaule("label1");
		if (textStr_ != null)
			textStr_.text = Singleton<DataManager>.instance.GetVaule("label2");
		if (textAgi_ != null)
		textAgi_.text = Singleton<DataManager>.instance.GetVaule("label3");
		if (textInt_ != null)
			textInt_.text = Singleton<DataManager>.instance.GetVaule("label4");
		if (textEndu_ != null)
			textEndu_.text = Singleton<DataManager>.instance.GetVaule("label5");
	}

	// 캐릭터 슬롯 생성
	private void AddItem() {
		if(isLobby_) {
			// Slot i shows monster indexMapping_[i] and that monster's sprite; for example, slot
			// 11 shows monster 15 with sprite 15.
			for (int i = 0; i < characterSrpties_.Length; ++i)
			{
				// Item 생성
				Transform item = Instantiate(contentCharacterItem_).transform;
				item.SetParent(contentParent_);
				item.localScale = Vector3.one;
				item.localPosition = Vector3.zero;

				CharacterInfoItem itemScript = item.GetComponent<CharacterInfoItem>();
				itemScript.Index = indexMapping_[i];
				itemScript.CharacterType = CharacterInfoItem.EnumCharacterType.monster;
				itemScript.UpdateNewIcon();
				itemScript.IsAppearance = CharacterManager.IsMonsterAppearance(indexMapping_[i]);
				itemScript.SelectAction = SelectItem;
				itemScript.IconSprite = characterSrpties_[indexMapping_[i]];
				itemScript.SetSelected(false);

				characterInfoItemList_.Add(itemScript);
			}
		} else {
			List<StageMonsterInfo> monsterInfoList = StageInfoSender.SP.GetStageInfoBundle().GetStageMonsterInfoList();
			// Walks backwards so RemoveAt does not shift entries still to be checked; afterwards
			// only usable entries remain, in their original order.
			for (int i = monsterInfoList.Count - 1; 0 <= i; --i)
			{
				if (!monsterInfoList[i].usable)
					monsterInfoList.RemoveAt(i);
			}

			for (int i = 0; i < monsterInfoList.Count; ++i)
			{
				// The keyword-derived index picks the icon sprite here and, in SelectItem, the
				// model.
				int monsterIndex = SkinManager.SP.GetMonsterIndex(monsterInfoList[i].cMonsterInfo.keyword);

				// Item 생성
				Transform item = Instantiate(contentCharacterItem_).transform;
				item.SetParent(contentParent_);
				item.localScale = Vector3.one;
				item.localPosition = Vector3.zero;

				CharacterInfoItem itemScript = item.GetComponent<CharacterInfoItem>();

				itemScript.CharacterType = CharacterInfoItem.EnumCharacterType.monster;
				itemScript.Index = monsterIndex;
				itemScript.UpdateNewIcon();
				// Always true here, since unusable entries were removed above.
				itemScript.IsAppearance = monsterInfoList[i].usable;
				itemScript.SelectAction = SelectItem;
				itemScript.IconSprite = characterSrpties_[monsterIndex];
				itemScript.SetSelected(false);

				characterInfoItemList_.Add(itemScript);	
			}
		}

		// The first selection passes isFirstSelected, and selectIndex_ must be a valid position in
		// the list just built.
		SelectItem(characterInfoItemList_[selectIndex_], true);
		// The scroll helper is fetched only for a nonzero start, so Update does nothing when the
		// first slot is the starting one.
		if (selectIndex_ > 0)
			listSizeCalculator_ = contentParent_.GetComponent<ListSizeCalculator>();
	}

	// 선택된 캐릭터의 외형 변경
	private void SelectItem(CharacterInfoItem item, bool isFirstSelected = false) {
		// Clears the highlight on the previously selected slot before the new one is marked.
		if (selectItemIndex_ != -1) {
			characterInfoItemList_[selectItemIndex_].SetSelected(false);
		}

		item.SetSelected(true, isFirstSelected);
		// Finds the slot's position by reference; stage slots are built in the order of the
		// filtered usable list, so this position also indexes that list below.
		selectItemIndex_ = characterInfoItemList_.FindIndex(
			delegate (CharacterInfoItem param) {
				return param == item;
			}
		);

		int monsterIndex = indexMapping_[selectItemIndex_];
		// Stage mode rebuilds the usable list with FindAll and reads the keyword at the same
		// position, which replaces the lobby mapping result.
		if(!isLobby_)
			monsterIndex = SkinManager.SP.GetMonsterIndex(StageInfoSender.SP.GetStageInfoBundle().GetStageMonsterInfoList().FindAll(m => m.usable)[selectItemIndex_].cMonsterInfo.keyword);
		// Character 외형 교체
		if (model_ != null)
			Destroy(model_);

		// The prefab path is the prefix plus the MonsterList enum name of the index; the model is
		// placed at the origin with unit scale.
		model_ = Instantiate(Resources.Load<GameObject>(modelParent_ + (EnumClass.MonsterList)monsterIndex));
		model_.transform.localPosition = Vector3.zero;
		model_.transform.localScale = Vector3.one;
		characterRotate_.monTransform_ = model_.transform;

		// Monsters that have not appeared yet are drawn with their material color set to black.
		if (item.IsAppearance == false) {
			var renderers = model_.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; ++i)
			{
				for(int j = 0; j <  renderers[i].materials.Length; ++j)
					renderers[i].sharedMaterials[j].SetColor("_Color", Color.black);
			}
		}

		SetInfo(item.IsAppearance);
	}

	// 캐릭터 정보 설정
	private void SetInfo(bool isAppearance) {
		// Stage mode ignores isAppearance and always shows full data for the entry at the selected
		// position, filtered the same way as in AddItem.
		if(!isLobby_) {
			List<StageMonsterInfo> monsterInfoList = StageInfoSender.SP.GetStageInfoBundle().GetStageMonsterInfoList();
			for (int i = monsterInfoList.Count - 1; 0 <= i; --i)
			{
				if (!monsterInfoList[i].usable)
					monsterInfoList.RemoveAt(i);
			}

			var monsterInfo = monsterInfoList[selectItemIndex_];
			bgGray_.enabled = false;
			bgYellow_.enabled = true;
			name_.text = Singleton<DataManager>.instance.GetVaule("name_" + monsterInfo.cMonsterInfo.keyword);
			name_.color = nameAppearanceColor_;
			// Type line is the level label and the level number joined by a dot.
			type_.text = string.Format("{0}.{1}", Singleton<DataManager>.instance.GetVaule("character_level"), monsterInfo.level);
			explanation_.text = Singleton<DataManager>.instance.GetVaule("story_" + monsterInfo.cMonsterInfo.keyword);

			// Stat values are computed from the entry's level and truncated to int; the gauges use
			// the per-stat growth values instead.
			var str = (int)monsterInfo.cMonsterInfo.stetFactor.getStr(monsterInfo.level);
			strValue_.text = str.ToString();
			strValue_.color = statAppearanceBlueColor_;
			var intelligence = (int)monsterInfo.cMonsterInfo.stetFactor.getInt(monsterInfo.level);
			intValue_.text = intelligence.ToString();
			intValue_.color = statAppearanceBlueColor_;
			var dex = (int)monsterInfo.cMonsterInfo.stetFactor.getDex(monsterInfo.level);
			agiValue_.text = dex.ToString();
			agiValue_.color = statAppearanceBlueColor_;
			var vit = (int)monsterInfo.cMonsterInfo.stetFactor.getVit(monsterInfo.level);
			enduValue_.text = vit.ToString();
			enduValue_.color = statAppearanceBlueColor_;

			SetGauge(strGauge_, (int)monsterInfo.cMonsterInfo.stetFactor.incStr);
			SetGauge(agiGauge_, (int)monsterInfo.cMonsterInfo.stetFactor.incDex);
			SetGauge(intGauge_, (int)monsterInfo.cMonsterInfo.stetFactor.incInt);
			SetGauge(enduGauge_, (int)monsterInfo.cMonsterInfo.stetFactor.incVit);
		} else {
				// Lobby data comes from CharacterManager for the monster that the selected slot
				// maps to.
				CharacterInfoSet info = CharacterManager.GetMonsterInfoSet(indexMapping_[selectItemIndex_]);

				if (isAppearance == true) {
					bgGray_.enabled = false;
					bgYellow_.enabled = true;
					name_.text = info.charName;
					name_.color = nameAppearanceColor_;
					// Only reached in lobby mode, so the charType side is the one taken.
					type_.text = isLobby_ ? info.charType :  string.Format("{0}.{1}", Singleton<DataManager>.instance.GetVaule("character_level"), info.level);
					explanation_.text = info.charStory;

					strValue_.text = info.stetStr.ToString();
					strValue_.color = statAppearanceBlueColor_;
					intValue_.text = info.stetInt.ToString();
					intValue_.color = statAppearanceBlueColor_;
					agiValue_.text = info.stetDex.ToString();
					agiValue_.color = statAppearanceBlueColor_;
					enduValue_.text = info.stetVit.ToString();
					enduValue_.color = statAppearanceBlueColor_;

					SetGauge(strGauge_, info.stetFactorStr);
					SetGauge(agiGauge_, info.stetFactorDex);
					SetGauge(intGauge_, info.stetFactorInt);
					SetGauge(enduGauge_, info.stetFactorVit);
				} else {
					// Unknown monsters switch to the gray background, placeholders and empty
					// gauges.
					bgGray_.enabled = true;
					bgYellow_.enabled = false;
					name_.text = notKnowText;
					name_.color = nameUnAppearanceColor_;
					type_.text = notKnowText;
					explanation_.text = notKnowText;

					strValue_.text = notKnowText;
					strValue_.color = statAppearanceGrayColor_;
					intValue_.text = notKnowText;
					intValue_.color = statAppearanceGrayColor_;
					agiValue_.text = notKnowText;
					agiValue_.color = statAppearanceGrayColor_;
					enduValue_.text = notKnowText;
					enduValue_.color = statAppearanceGrayColor_;

					SetGauge(strGauge_, 0);
					SetGauge(agiGauge_, 0);
					SetGauge(intGauge_, 0);
					SetGauge(enduGauge_, 0);
				}
		}
		

	}

	/// <summary>
	/// Set once the scroll position has been applied, so Update acts a single time.
	/// </summary>
	bool isFirstCalcSize_ = false;
	private ListSizeCalculator listSizeCalculator_;
	// 선택된 캐릭터가 있으면 위치 이동
	private void Update() {
		if (isFirstCalcSize_ == false)
		{
			// Waits until the helper reports a nonzero MinSize before using the content size.
			if (listSizeCalculator_ != null && listSizeCalculator_.MinSize != 0)
			{
				isFirstCalcSize_ = true;

				var parentRectTransform = contentParent_ as RectTransform;
				var parentSize = parentRectTransform.sizeDelta;

				// Largest offset that keeps the viewport filled: content height minus scroll view
				// height.
				var yMinPosition	= parentSize.y - scrollRoot_.sizeDelta.y;
				// Spreads the content evenly per slot: height 1000, 10 slots and start 3 give 300;
				// start 8 gives 800, which is clamped to 600 when the view is 400 tall.
				var yPosition		= parentSize.y / characterInfoItemList_.Count * (selectIndex_);
				if (yPosition > yMinPosition)
					yPosition = yMinPosition;
				parentRectTransform.anchoredPosition	= new Vector2(0, yPosition);
			}
		}
	}

}
