using UnityEngine;

// 플레이 모드: 일반 플레이(하트 소모, 별/서버 기록, 저장)와 레벨 디자인 테스트.
public class ModeManager : Singleton<ModeManager> {
	public enum PlayMode {
		General,
		DesignTest,
	}

	[SerializeField] PlayMode currentMode_ = PlayMode.General;

	public PlayMode CurrentMode {
		get { return currentMode_; }
	}
}
