/*
 * StartLocate places the marker on a stage button. If GameManager has a move reserved and a next
 * button exists, a coroutine slides the marker there over moveTime_ seconds. When the slide ends,
 * the coroutine records the new stage in GameManager and may load it. StartLocate reads
 * StageMap.SP and StageButtonControl.SP, so both must already be set.
 */
using System.Collections;
using UnityEngine;

// 로비의 플레이어 표시: 마지막으로 고른(또는 가장 높은) 스테이지 버튼 위에 놓인다.
// 처음 클리어하고 돌아오면(ReservedMovingProfile) 다음 스테이지로 옮겨 가고, 예약되어 있으면(ReservedLoadingNextStage) 그 스테이지를 시작한다.
public class ProfileControl : MonoBehaviour
{
    public static ProfileControl SP = null;

    [SerializeField]
    private float moveTime_ = 1f;

    private void Awake()
    {
        SP = this;
    }

    public void StartLocate()
    {
        GameManager gameManager = Singleton<GameManager>.instance;
        // -1 means nothing was chosen yet, so the highest played stage is used instead.
        int stageIndex = gameManager.FinallySelectedStage == -1 ? DataBank.GetPlayHighestStage() : gameManager.FinallySelectedStage;
        // If that is also -1, the last button is used; with 10 button positions this gives index
        // 9.
        stageIndex = (stageIndex == -1) ? StageMap.SP.StageButtonPositionArray.Length - 1 : stageIndex;

        transform.position = StageButtonControl.SP.GetStageButton(stageIndex).transform.position;

        // The reservation flag is cleared whether or not a move starts, so it acts at most once
        // per call.
        if (gameManager.ReservedMovingProfile && stageIndex + 1 < StageMap.SP.StageButtonPositionArray.Length)
        {
            StartCoroutine(MoveToNextStage(stageIndex + 1));
        }
        gameManager.ReservedMovingProfile = false;
    }

    IEnumerator MoveToNextStage(int nextIndex)
    {
        StageButton nextButton = StageButtonControl.SP.GetStageButton(nextIndex);
        Vector3 start = transform.position;
        float time = 0f;
        while (time < 1f)
        {
            yield return null;
            // time is normalized progress. With moveTime_ 1 at 60 fps it grows by about 0.0167 a
            // frame, and Lerp clamps values over 1, so the last frame lands on the button.
            time += Time.deltaTime / moveTime_;
            transform.position = Vector3.Lerp(start, nextButton.transform.position, time);
        }

        Singleton<GameManager>.instance.FinallySelectedStage = nextIndex;
        if (Singleton<GameManager>.instance.ReservedLoadingNextStage)
        {
            Singleton<GameManager>.instance.ReservedLoadingNextStage = false;
            nextButton.LoadGameScene();
        }
    }
}
