using UnityEngine;

// 모든 팝업의 기본 클래스: PopupManager가 열 때 Init(metadata), 화면 갱신 시 UpdateDisplay()를 호출한다.
public class Popup : MonoBehaviour {

	public virtual bool Init(Metadata metadata) {
		return metadata != null;
	}

	public virtual void UpdateDisplay() {
	}
}
