/*
 * Moves a character along x on its line with GameTimer's delta, and turns its body toward a point
 * with Time.deltaTime. The line index, read by GoLeft, and the moveable flag are plain settable
 * fields.
 */
using UnityEngine;

// 캐릭터의 이동(라인, x축 전진)과 애니메이터. 게임 시간(GameTimer)으로 움직인다.
public class GameMovement : MonoBehaviour
{
    public enum MoveType
    {
        GoRight,
        GoLeft,
        GoRightFast
    }

    [SerializeField]
    protected Animator animator;
    [SerializeField]
    protected Transform anchor;
    public float rotateSpeed = 10f;
    public float fastRate = 10f;

    protected bool moveable = false;
    protected int lineIndex;

    public bool cMoveable
    {
        get { return moveable; }
        set { moveable = value; }
    }

    public int cLineIndex
    {
        get { return lineIndex; }
        set { lineIndex = value; }
    }

    public Transform cAnchor
    {
        get { return anchor; }
    }

    public void LookAtSmooth(Vector3 position)
    {
        Vector3 dir = position - transform.position;
        dir.y = 0f;
        if (dir == Vector3.zero)
        {
            return;
        }
        // Turns the anchor when one is assigned, otherwise the animator's own transform.
        Transform body = anchor != null ? anchor : animator.transform;
        body.rotation = Quaternion.Slerp(body.rotation, Quaternion.LookRotation(dir), Time.deltaTime * rotateSpeed);
    }

    public void MoveForward(MoveType type, float speed)
    {
        // 오른쪽으로 걷고, 왼쪽으로는 라인의 영웅 출발점까지 걷는다. (빠르게 가기는 fastRate배로 오른쪽으로 간다)
        Vector3 pos = transform.position;
        float dx = speed * GameTimer.cDeltaTime;
        if (type == MoveType.GoRight)
        {
            pos.x += dx;
        }
        else if (type == MoveType.GoLeft)
        {
            // GoLeft stops at the line's hero start x: from 0.3 with dx 0.5 and start 0 it lands
            // on 0. A character already left of the start, say at -1, stays there.
            pos.x = Mathf.Max(pos.x - dx, Mathf.Min(pos.x, PlayManager.SP.GetHeroStartPosition(lineIndex).x));
        }
        else
        {
            // Example: speed 2 and a delta of 0.1 move 0.2 normally, or 2 with fastRate 10.
            pos.x += dx * fastRate;
        }
        transform.position = pos;
    }

    public float GetAnimationLength(string clipName)
    {
        foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips)
        {
            if (clip.name == clipName)
            {
                return clip.length;
            }
        }
        // An unknown clip name gives length 0.
        return 0f;
    }
}
