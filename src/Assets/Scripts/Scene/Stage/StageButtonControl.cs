using UnityEngine;

// 로비 스테이지 버튼들: StageMap의 월드 위치(LobbyStage)에 맞춰 캔버스에 놓고, 열린 스테이지만 누를 수 있게 한다.
public class StageButtonControl : MonoBehaviour
{
    public static StageButtonControl SP = null;

    StageButton[] stageButtonArray_;

    // 첫 번째 버튼의 화면 위치
    public Vector3 FirstButtonPosition
    {
        get { return stageButtonArray_[0].transform.position; }
    }

    private void Awake()
    {
        SP = this;

        // 몇번째에 있더라도 이름순으로 정렬한다.
        stageButtonArray_ = GetComponentsInChildren<StageButton>(true);
        System.Array.Sort(stageButtonArray_, (button1, button2) => button1.name.CompareTo(button2.name));
    }

    public void Initilaize()
    {
        for (int i = 0; i < stageButtonArray_.Length; i++)
        {
            Vector3 canvasPositionOfButton = StageMap.SP.WorldToCanvas(StageMap.SP.StageButtonPositionArray[i].position);
            ((RectTransform)stageButtonArray_[i].transform).anchoredPosition3D = new Vector3(canvasPositionOfButton.x, canvasPositionOfButton.y, 0);

            // 첫 스테이지와 스테이지 데이터가 있는 곳까지 열려 있다.
            stageButtonArray_[i].SetStage(i + 1, i == 0 || i < DataBank.stageDatas.Count);
        }
    }

    public StageButton GetStageButton(int index)
    {
        return stageButtonArray_[index];
    }
}
