using UnityEngine;

// 몬스터 패널을 누르는 동안 손가락을 따라 다니는 몬스터 미리보기. 자식 중 몬스터 이름(mon_xxxx)과 같은 것을 켠다.
public class HoverView : MonoBehaviour
{
    public static HoverView SP = null;

    private Transform hoverMonster_;

    void Awake()
    {
        SP = this;
    }

    public void ShowHoverMonster(string name)
    {
        HideHoverMoster();

        hoverMonster_ = transform.Find(name);
        if (hoverMonster_ == null)
        {
            return;
        }

        hoverMonster_.gameObject.SetActive(true);
        ResetHoverMonsterPosition();
    }

    public void HideHoverMoster()
    {
        if (hoverMonster_ != null)
        {
            hoverMonster_.gameObject.SetActive(false);
            hoverMonster_ = null;
        }
    }

    // 누르고 있는 화면 위치로 옮긴다.
    public void ResetHoverMonsterPosition()
    {
        if (hoverMonster_ != null)
        {
            hoverMonster_.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, hoverMonster_.position.z);
        }
    }
}
