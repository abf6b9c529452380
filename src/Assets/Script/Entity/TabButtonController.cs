using System.Collections.Generic;
using UnityEngine;

// 팝업의 탭 버튼들: 선택된 탭은 on_ 이미지, 나머지는 off_ 이미지로 바꾼다.
public class TabButtonController : MonoBehaviour {
	[SerializeField] List<ChangeSpriteButtonImage> tabButtons_ = new List<ChangeSpriteButtonImage>();
	// 영웅 정보 탭은 아이콘을 쓰므로 선택 표시 오브젝트를 켜고 끈다.
	[SerializeField] List<GameObject> selectedMarks_ = new List<GameObject>();

	public void SelectTabButton(int index) {
		for (int i = 0; i < tabButtons_.Count; i++)
			tabButtons_[i].button_.image.sprite = i == index ? tabButtons_[i].on_ : tabButtons_[i].off_;
	}

	public void SelectTabButtonForPCInfo(int index) {
		SelectTabButton(index);
		for (int i = 0; i < selectedMarks_.Count; i++)
			selectedMarks_[i].SetActive(i == index);
	}
}
