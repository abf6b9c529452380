/*
 * After a half-second delay, and once the server manager has finished initializing and syncing,
 * routes the player onward. If the opening cutscene has not played, it loads the first stage for
 * the tutorial. Otherwise it destroys any StageInfoSender and changes to the stage scene.
 */
using UnityEngine;
using System.Collections;

public class LevelDesigin : MonoBehaviour
{
	void Start ()
	{
		StartCoroutine(LoadStageScene());
	}

	private IEnumerator LoadStageScene()
	{
		yield return new WaitForSeconds(0.5f);

		// 서버 초기화와 데이터 동기화가 끝날 때까지 기다린다.
		while (Singleton<ServerManager>.instance.Initializing) {
			yield return null;
		}

		while (Singleton<ServerManager>.instance.SyncingDatas) {
			yield return null;
		}

		// 오프닝 컷씬을 보지 않았으면 튜토리얼용 첫 스테이지로 보낸다.
		if (!CutSceneManager.IsCutScenePlayed(EnumClass.EnumCutScene.opening)) {
			LoadFirstStageForTutorial1();
		}
		else {
			if (GameObject.Find("StageInfoSender") != null) {
				Destroy(StageInfoSender.SP.gameObject);
			}

			Singleton<GameManager>.instance.ChangeScene(Singleton<GameManager>.instance.SCENE_NAME_STAGE_SCENE);
		}
	}

	private void LoadFirstStageForTutorial1()
	{
		TutorialManager.cOpeningCutSceneReserved = true;

		StageInitialInfo stageInfo = StageInfoList.SP.GetStageInfo("StageInfo0001");

		// When the first stage's info is missing, no scene change happens and the game stays on
		// this scene.
		if (stageInfo == null) {
			return;
		}

		StageInfoSender.SP.SetStageInfoBundle(stageInfo.stageInfoBundle);
		Singleton<GameManager>.instance.ChangeScene(Singleton<GameManager>.instance.SCENE_NAME_GAME_SCENE);
	}
}
