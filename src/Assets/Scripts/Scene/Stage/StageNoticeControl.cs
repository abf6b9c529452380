/*
 * Positions notice images on the canvas to match the world-space notice markers that StageMap
 * collected.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageNoticeControl : MonoBehaviour
{
    public static StageNoticeControl SP = null;
    RectTransform[]     noticeTransformArray_;

    [SerializeField]
    int chpaterMax_;

    private void Awake()
    {
        SP = this;

        // GetComponentsInChildren also returns an Image on this object itself.
        Image[] imageArray = GetComponentsInChildren<Image>();

        noticeTransformArray_ = new RectTransform[imageArray.Length];

        for (int i = 0; i < imageArray.Length; i++)
        {
            noticeTransformArray_[i] = imageArray[i].rectTransform;
        }
    }

    /// <summary>
    /// Places the first chpaterMax_ images at the canvas positions of StageMap's name-sorted
    /// notices. chpaterMax_ must not exceed the length of either array.
    /// </summary>
    public void Initilaize()
    {
        int indexOfTransformArray = 0;

        for (int i = 0; i < chpaterMax_; i++)
        {
            Vector3 canvasPositionOfNotice = StageMap.SP.WorldToCanvas(StageMap.SP.NoticePositionArray[i].position);
            noticeTransformArray_[indexOfTransformArray++].anchoredPosition3D = new Vector3(canvasPositionOfNotice.x, canvasPositionOfNotice.y, 0);
        }
    }
}
