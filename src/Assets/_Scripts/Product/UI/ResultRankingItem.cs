/*
 * SetScoreInfo fills the name and max score from a Server.Score and asks ServerManager to load the
 * player's picture into the thumbnail. Name can also be set alone.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// 결과창 친구 순위 항목: 이름, 최고 점수, 사진.
public class ResultRankingItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI nameText;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private RawImage thumbnail;

    public string Name
    {
        get { return nameText.text; }
        set { nameText.text = value; }
    }

    public void SetScoreInfo(Server.Score score)
    {
        Name = score.player.name;
        scoreText.text = score.scoreMax.ToString();
        // picture is an empty string for players without a Facebook id.
        ServerManager.instance.StartFetchTexture(thumbnail, score.player.picture, true);
    }
}
