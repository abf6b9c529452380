using System;

// 스테이지 진행 기록 (DataBank가 PlayerPrefs에 저장)
[Serializable]
public class StageData
{
	public int cIndex;				// 스테이지 인덱스 (스테이지 번호 - 1)
	public bool cCleared;
	public double cBestScore;
	public int cFirstClearCount;	// 첫 클리어까지 도전한 횟수
	public int cTotalClearCount;
}
