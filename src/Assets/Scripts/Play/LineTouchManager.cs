using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// 라인(5개) 터치 패널. 누른 라인에서 손을 떼면 선택한 몬스터를 그 라인에 보내고,
// 보스 모드에서는 보스가 옮겨 갈 라인을 정한다. 영웅이 없는 라인은 선택할 수 없다.
public class LineTouchManager : MonoBehaviour {
	public static LineTouchManager SP = null;

	public List<Image> linePanelList;
	public Color normalColor = new Color(1f, 1f, 1f, 0f);
	public Color bossColor = new Color(1f, 0f, 0f, 0.3f);

	private int pointDownLine = -1;
	private bool bossMode = false;

	void Awake() {
		SP = this;
	}

	public void SetLineTouchPanelSelectable(int lineIndex, bool selectable) {
		linePanelList[lineIndex].gameObject.SetActive(selectable);
	}

	public void StartBossMode() {
		bossMode = true;
		SetPanelColor(bossColor);
	}

	public void CancelPointDown() {
		pointDownLine = -1;
	}

	// 패널의 누름/뗌 이벤트
	public void OnPointDown(int lineIndex) {
		pointDownLine = lineIndex;
	}

	public void OnPointUp(int lineIndex) {
		// A release counts only on the line that was pressed. CancelPointDown resets this to -1,
		// so a press made before a pause cannot complete after it.
		if (pointDownLine != lineIndex) {
			return;
		}
		pointDownLine = -1;

		if (bossMode) {
			bossMode = false;
			SetPanelColor(normalColor);
			PlayManager.SP.StopTravelSelectMode(lineIndex);
		} else if (!GameTimer.SP.cStopped || linePanelList[lineIndex].transform.parent.name == "TutorialUIRoot") {
			MonsterStatePanelGroup.SP.MobilizeSelectedMonster(lineIndex);
		}
	}

	void SetPanelColor(Color color) {
		foreach (Image panel in linePanelList) {
			panel.color = color;
		}
	}
}
