/*
 * Scrolls a world-space stage-select map horizontally and keeps it in step with a UI scroll
 * content. Awake gathers the stage buttons and notices by tag and sorts them by name. Initialize,
 * run from Start, picks the current stage, computes the scroll bounds from the screen edges and
 * places the map. It then lets the button, notice and profile controls lay themselves out and
 * aligns the LobbyContent RectTransform with the map. Each LateUpdate converts the content's
 * anchored position back to world space to move the map, and shifts the foreground objects by a
 * scaled amount. A mouse-driven drag path, with gliding and bound-recovery coroutines, also moves
 * the map, and WorldToCanvas and CanvasToWorld translate between the two spaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//====================================================================================
// 상속 : MonoBehaviour
//====================================================================================
// 2016.11.21
// 스테이지 선택시 스테이지 선택 버튼들과 대화상자가 Canvas UI가 아닌 World공간에 구현되어 있다.
// 사이즈 및 위치 조절은 Canvas UI 상에서 하길 원하므로, 2차원에서 계산되는 값들을
// 3차원에서 사용할 수 있도록 변환하는 함수가 필요해졌다.

public class StageMap : MonoBehaviour
{
    /// <summary>
    /// Set to the last StageMap that ran Awake. StageNoticeControl reads the notice positions and
    /// WorldToCanvas through it.
    /// </summary>
    public static StageMap SP;
    /// <summary>
    /// Multiplies the release delta in SlidingLeft and SlidingRight, so the per-frame step is
    /// slidingVector * slidingAcceleration * deltaTime.
    /// </summary>
    public float slidingAcceleration = 1f;
    /// <summary>
    /// Amount taken off the magnitude of slidingVector per second while gliding, so a larger value
    /// stops the glide sooner.
    /// </summary>
    public float slidingDamping = 1f;
    /// <summary>
    /// Speed in world units per second at which RecoverToLeftBound and RecoverToRightBound pull the
    /// map back inside its bounds.
    /// </summary>
    public float recoverAcceleration = 1f;
    /// <summary>
    /// How far in world units a drag may push startTransform past a bound before HandleTouchMove
    /// clamps the map. It also sets elasticityPosition.
    /// </summary>
    public float elasticity = 1f;
    /// <summary>
    /// The x distance from startTransform to endTransform is the map's scroll length.
    /// startTransform's x is what the drag and coroutine code compares against the bounds.
    /// </summary>
    public Transform startTransform;
    public Transform endTransform;

    /// <summary>
    /// PlayerPrefs key under which the map's x position is stored and read back.
    /// </summary>
    private readonly string KEY_SCROLLED_DISTANCE = "ScrolledDistance";

    public Transform[] NoticePositionArray { get { return noticePositionArray_; } }
    public Transform[] StageButtonPositionArray { get { return stageButtonPositionArray_; } }

    [SerializeField]
    private GameObject frontObject_;             // 전경을 가지고 있는 오브젝트.
    [SerializeField]
    private float frontScrollSpeed_; // 전경 부착 스크롤 배경속도.

    private Transform[] noticePositionArray_;
    private Transform[] stageButtonPositionArray_;

    /// <summary>
    /// Children of frontObject_, paired by index with frontOriginalPositionArray_: LateUpdate moves
    /// entry i using original position i.
    /// </summary>
    private Transform[] frontTrasnformArray_;
    private Vector3[]     frontOriginalPositionArray_;    // 프리팹에 저장된 각 전경들의 초기 위치. = 전경들의 원래 시작점

    /// <summary>
    /// Largest x the map may take. It is the world point at the screen's left edge at middle
    /// height, with z later set to 0.
    /// </summary>
    private Vector3 rightBoundPosition;     // 왼쪽 한계 위치
    /// <summary>
    /// Smallest x the map may take. It is the world point at the screen's right edge minus the
    /// scroll length.
    /// </summary>
    private Vector3 leftBoundPosition;      // 오른쪽 한계 위치
    private Vector3 elasticityPosition;     // 한계 탄력 위치
    
    private bool touchOn;       // 터치의 ON OFF 여부
    private Vector3 onPosition;    // 터치된 마우스 좌표

    private Transform buttonTransform;  // 터치된 버튼의 Transform
    /// <summary>
    /// World-space x moved by the last drag step. Its sign picks which gliding coroutine runs and
    /// which one a new press stops.
    /// </summary>
    private float slidingVector;       // 슬라이딩 벡터.         (-), (+)
    private int currentStageIndex;
    private Vector3 startFirstButtonPosition_;      // 첫번째 버튼이 위치할 지점.
    private Vector3 initLobbyContentPosition_;      // 초기 LobbyContent의 canvas공간에서의 좌표 값. (scrollOffset)
    private RectTransform lobbyContent_;    // 로비 컨텐츠 = 이걸 scroll시킬 것이다.
    private RectTransform canvas_rect;

    void Awake()
    {
        // Singleton
        SP = this;

        // 몇번째에 있더라도 이름순으로 Button들과 Notice들을 정렬한다.
        // 버튼들 정렬
        GameObject[] buttonObejctArray = GameObject.FindGameObjectsWithTag("LobbyStage");
        // Buttons are ordered by name through string.CompareTo, not by hierarchy, so index i is
        // the i-th name. This is a text order, so "Stage10" sorts before "Stage2".
        stageButtonPositionArray_ = new Transform[buttonObejctArray.Length];
        for (int i = 0; i < buttonObejctArray.Length; ++i) stageButtonPositionArray_[i] = buttonObejctArray[i].transform;
        System.Array.Sort(stageButtonPositionArray_, (trans1, trans2) => trans1.name.CompareTo(trans2.name));

        // Notice들 정렬
        GameObject[] noticeObejctArray = GameObject.FindGameObjectsWithTag("LobbyNotice");
        noticePositionArray_ = new Transform[noticeObejctArray.Length];
        for (int i = 0; i < noticeObejctArray.Length; ++i) noticePositionArray_[i] = noticeObejctArray[i].transform;
        System.Array.Sort(noticePositionArray_, (trans1, trans2) => trans1.name.CompareTo(trans2.name));

        // Only the first Canvas found is used. Its sizeDelta defines the canvas space of
        // WorldToCanvas and CanvasToWorld.
        canvas_rect = FindObjectOfType<Canvas>().transform as RectTransform;
    }

    //============================================
    // 라이프 사이클
    //============================================

    void Start ()
    {
        Initialize();
    }

    public void Initialize()
    {
        //============================================
        // 변수 초기화

        if (Singleton<GameManager>.instance.FinallySelectedStage == -1)
        {
            // With no stage picked yet, start from the highest played stage.
            currentStageIndex = DataBank.GetPlayHighestStage();
        }
        else
        {
            currentStageIndex = Singleton<GameManager>.instance.FinallySelectedStage;
        }

        // A value of -1 at this point falls back to the last button. Any other value is used as an
        // index and must be below the button count.
        currentStageIndex = (currentStageIndex == -1)? stageButtonPositionArray_.Length - 1 : currentStageIndex;

        // Captured here, before the map is moved below.
        Vector3 originPos = stageButtonPositionArray_[currentStageIndex].position;

        //============================================

        float mapScrollBoundary = endTransform.position.x - startTransform.position.x;
        // Screen-edge points become the x limits. For example, with the left edge at world x -5,
        // the right edge at 5 and a scroll length of 30, the map may range from 5 - 30 = -25 up to
        // -5.
        rightBoundPosition = Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height * 0.5f, 0));       // 맨 왼쪽 한계점
        leftBoundPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * 0.5f, 0));        // 맨 오른쪽 한계점
        leftBoundPosition.x -= mapScrollBoundary;


        // Temporary placement from the first button, clamped to the upper bound. The control
        // initializers below run with the map in this position.
        transform.position = new Vector3(-stageButtonPositionArray_[0].position.x, 0,0);

        if (transform.position.x > rightBoundPosition.x)
        {
            transform.position = rightBoundPosition;
        }

        // These run after that placement and before the map moves to the current stage. They rely
        // on the sorted arrays Awake built.
        StageButtonControl.SP.Initilaize();
        StageNoticeControl.SP.Initilaize();
        ProfileControl.SP.StartLocate();

        //=================전경 초기화======================
        GameObject[] frontList = GameObject.FindGameObjectsWithTag("LobbyFront");

        // Sorted by name, and LateUpdate pairs the i-th of these with the i-th child of
        // frontObject_.
        Array.Sort(frontList, (param1, param2) => { return param1.name.CompareTo(param2.name); });

        frontOriginalPositionArray_ = new Vector3[frontList.Length];

        for (int i = 0; i < frontList.Length; i++)
        {
            frontOriginalPositionArray_[i] = frontList[i].transform.position;
        }
        //=================끝===============================

        //=================Front 초기화======================
        //  Front Transform 리스트 초기화
        frontTrasnformArray_ = new Transform[frontObject_.transform.childCount];

        // frontObject_ must have at least as many children as there are LobbyFront objects, or
        // LateUpdate indexes past this array.
        for (int i = 0; i < frontObject_.transform.childCount; i++)
        {
            frontTrasnformArray_[i] = frontObject_.transform.GetChild(i);
        }
        //============================================================

        // 시작 버튼의 초기 위치
        startFirstButtonPosition_ = Camera.main.ScreenToWorldPoint(StageButtonControl.SP.FirstButtonPosition);

        // ScreenToWorldPoint with screen z 0 returns a point at the camera's own depth. Zeroing z
        // keeps the bound assignments below from moving the map off z 0.
        rightBoundPosition.z = 0;
        leftBoundPosition.z = 0;

        elasticityPosition = new Vector3(elasticity, 0, 0);

        // Move the map by minus the current button's x, then clamp it into the bounds.
        transform.position = new Vector3(-originPos.x, 0, 0);

        // Start 위치가 default인 오른쪽한계를 넘어갈 경우 : 맵이 바뀔경우
        if (transform.position.x > rightBoundPosition.x) transform.position = rightBoundPosition;
        // Start 위치가 default인 왼쪽한계(최대 오른쪽 이동)를 넘어갈 경우 : 버튼 갯수가 엄청 많을 경우
        else if (transform.position.x < leftBoundPosition.x) transform.position = leftBoundPosition;


        //=========LobbyContent위치 초기화=========

        // 화면 우측 경계점 canvas 좌표계상에서의 위치.
        Vector3 screenRightBoundCanvasPosition = WorldToCanvas(transform.position) - WorldToCanvas(rightBoundPosition);
        
        // 화면 우측 경계점
        initLobbyContentPosition_ = WorldToCanvas(rightBoundPosition); // 아직 카메라가 옮겨지지 않은 상태이기 때문에 world를 canvas로 바꿔줌

        lobbyContent_ = GameObject.FindGameObjectWithTag("LobbyContent").transform as RectTransform;
        // The content's anchored x is the canvas-space gap between the map and the upper bound,
        // and initLobbyContentPosition_ is the bound's canvas position. In LateUpdate their sum is
        // therefore the map's canvas position, so CanvasToWorld returns the map to where it was
        // placed here.
        lobbyContent_.anchoredPosition3D = new Vector3(screenRightBoundCanvasPosition.x, 0, 0);
    }

    //============================================
    // 라이프 사이클
	void LateUpdate ()
    {
        // 어차피 로비씬은 터치해서 움직이지 않는다.
        // 그래서 lateUpdate에서 scrollView의 anchoredPosition3D을 카메라가 따라 가게 움직인 뒤
        // 그 위치만큼 Front요소들을 다시 움직이는 방식으로 구현해본다.
        transform.position = CanvasToWorld(lobbyContent_.anchoredPosition3D + initLobbyContentPosition_);

        // The map's final position each frame comes from lobbyContent_. Each foreground then keeps
        // its y, sits 5 units lower in z than its stored position, and takes x = original x *
        // frontScrollSpeed_ + (map x - upper bound x) * frontScrollSpeed_. With speed 0.5,
        // original x 10 and the map 4 below the bound, x = 5 - 2 = 3.
        Vector3 frontScrollVector3 = (transform.position - rightBoundPosition) * frontScrollSpeed_;
        for (int i = 0; i < frontOriginalPositionArray_.Length; i++)
        {
            Vector3 fixedPosition = frontOriginalPositionArray_[i];
            frontTrasnformArray_[i].position = new Vector3(fixedPosition.x * frontScrollSpeed_ + frontScrollVector3.x, fixedPosition.y, fixedPosition.z - 5);
        }
    }

    /// <summary>
    /// Mouse-button path: a press starts a drag, holding moves the map and release ends it. Move
    /// and end run only after a press has set touchOn, and two or more touches skip the frame.
    /// </summary>
    void HandleTouch()
    {
        // 터치된 갯수가 2개 이상일 경우, Do nothing
        if (2 <= Input.touchCount)
        {
            // Do nothing
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            HandleTouchBeging(Input.mousePosition);
            
        }
        else if (Input.GetMouseButton(0))
        {
            if (touchOn)
            {
                HandleTouchMove(Input.mousePosition);
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (touchOn)
            {
                HandleTouchEnd(Input.mousePosition);
            }
        }
    }

    /// <summary>
    /// Halts any glide or bound recovery so the new drag takes over, and clears the velocity. It
    /// then records the press point and any StageButton-tagged object under it.
    /// </summary>
    void HandleTouchBeging(Vector2 mousePos)
    {
        // 1) 슬라이딩 벡터에 따라 Stop 코루틴
        if (slidingVector < 0)
        {
            // stop SlidingLeft
            StopCoroutine("SlidingLeft");
        }
        else if (0 < slidingVector)
        {
            // stop SlidingRight
            StopCoroutine("SlidingRight");
        }

        // 2) 스크롤 한계 초과에 대해 경계로 돌아가는 코루틴
        if (startTransform.position.x < leftBoundPosition.x)
        {
            // stop RecoverToLeftBound
            StopCoroutine("RecoverToLeftBound");
        }
        else if (rightBoundPosition.x < startTransform.position.x)
        {
            // stop RecoverToRightBound
            StopCoroutine("RecoverToRightBound");
        }

        slidingVector = 0;
        touchOn = true;

        // 4) 버튼 터치 검사
        // for mouse touch
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(mousePos);
        // A zero-direction 2D raycast tests only the colliders at the point itself.
        RaycastHit2D hit = Physics2D.Raycast(mousePosition, Vector2.zero);

        onPosition = mousePosition;

        if (hit)
        {
            // 터치된 버튼이 StageButton이면
            if (hit.transform.tag == "StageButton")
            {
                buttonTransform = hit.transform;
            }
        }

    }

    void HandleTouchMove(Vector2 mousePos)
    {
        // for mouse touch
        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(mousePos);

        // Delta since the previous drag frame, because onPosition is updated at the end of each
        // call. The map moves by exactly this much in x.
        slidingVector = mousePosition.x - onPosition.x;

        if (rightBoundPosition.x < startTransform.position.x)
        {

        }
        if (leftBoundPosition.x > startTransform.position.x)
        {

        }

        Vector3 mapPosition = transform.position;
        mapPosition.x += slidingVector;
        transform.position = mapPosition;

        // When startTransform's x passes a bound by more than elasticity, the map is set to that
        // bound offset by elasticity. For example, an upper bound of -5 and elasticity 1 give map
        // x -4.
        if (rightBoundPosition.x + elasticity < startTransform.position.x)
        {
            transform.position = (rightBoundPosition + elasticityPosition);
        }
        if (leftBoundPosition.x - elasticity > startTransform.position.x)
        {
            transform.position = (leftBoundPosition - elasticityPosition);
        }

        onPosition = mousePosition;
    }

    /// <summary>
    /// A stage loads only when press and release hit the same transform, that transform has a
    /// StageButton, and the button is selectable. After that, the release delta decides between
    /// gliding and recovering.
    /// </summary>
    void HandleTouchEnd(Vector2 mousePos)
    {
        // 1)  버튼 터치 되었는지 검사한다. 사전 준비
        // for mouse touch
        RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(mousePos), Vector2.zero);

        // 1) 버튼 터치가 되어 있고,
        if (hit)
        {
            // 버튼 터치 시작 때와 버튼 터치가 끝을 때가 동일한 버튼이면.
            if (hit.transform == buttonTransform)
            {
                // 현재 버튼이 StageButton Tag를 가지고 있으면
                StageButton tempStageButton = hit.transform.gameObject.GetComponent<StageButton>();

                // The scroll position is saved whenever the tapped object has a StageButton,
                // selectable or not.
                if (tempStageButton != null)
                {
                    if (tempStageButton.selectable)
                    {
                        if (tempStageButton.stressTest)
                        {
                            tempStageButton.LoadStressScene();
                        }
                        else
                        {
                            tempStageButton.LoadGameScene();

                        }
                    }
                    // 터치가 끝났을 때 스크롤 했던 거리를 저장한다.
                    SaveScolledDistance();
                }
            }
        }
        // 2) 그리고 touch가 Off 되었을 때를 저장.
        touchOn = false;

        // for mouse touch
        Vector3 endPosition = Camera.main.ScreenToWorldPoint(mousePos);
        // Uses the last move's delta, not the whole drag, as the glide velocity.
        slidingVector = endPosition.x - onPosition.x;

        
        // Inside both bounds the map glides in the release direction; outside one, it is pulled
        // back instead. A zero delta starts nothing.
        if (leftBoundPosition.x < startTransform.position.x && startTransform.position.x < rightBoundPosition.x)
        {
            if (slidingVector < 0)
            {
                // start SlidingLeft
                StartCoroutine("SlidingLeft");
            }
            else if (0 < slidingVector)
            {
                // start SlidingRight
                StartCoroutine("SlidingRight");
            }
        }
        else
        {
            if (startTransform.position.x < leftBoundPosition.x)
            {
                // start RecoverToLeftBound
                StartCoroutine("RecoverToLeftBound");
            }
            else if (rightBoundPosition.x < startTransform.position.x)
            {
                // start RecoverToRightBound
                StartCoroutine("RecoverToRightBound");
            }
        }
    }

    public bool IsTouchOn()
    {
        return touchOn;
    }

    /// <summary>
    /// Each frame moves the map right by slidingVector * slidingAcceleration * deltaTime, then
    /// lowers slidingVector by deltaTime * slidingDamping. Passing the upper bound snaps the map to
    /// it and ends the glide. For example, 0.3 with damping 1 at 60 frames per second lasts about
    /// 18 frames.
    /// </summary>
    IEnumerator SlidingRight()
    {
        while (0 < slidingVector)
        {
            Vector3 newMapPosition = transform.position;
            newMapPosition.x += slidingVector * slidingAcceleration * Time.deltaTime;
            transform.position = newMapPosition;

            if (rightBoundPosition.x < startTransform.position.x)
            {
                transform.position = rightBoundPosition;
                slidingVector = 0;
            }

            if (0 < slidingVector)
            {
                slidingVector -= Time.deltaTime * slidingDamping;
            }
            else
            {
                slidingVector = 0;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Mirror of SlidingRight for a negative vector, stopping at the lower bound.
    /// </summary>
    IEnumerator SlidingLeft()
    {
        while (slidingVector < 0)
        {
            Vector3 newMapPosition = transform.position;
            newMapPosition.x += slidingVector * slidingAcceleration * Time.deltaTime;
            transform.position = newMapPosition;

            if (leftBoundPosition.x > startTransform.position.x)
            {
                transform.position = leftBoundPosition;
                slidingVector = 0;
            }

            if (slidingVector < 0)
            {
                slidingVector += Time.deltaTime * slidingDamping;
            }
            else
            {
                slidingVector = 0;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Moves the map right at recoverAcceleration units per second until startTransform is back
    /// past the lower bound, then sets the map to that bound.
    /// </summary>
    IEnumerator RecoverToLeftBound()
    {
        while (startTransform.position.x < leftBoundPosition.x)
        {
            Vector3 newMapPosition = transform.position;
            newMapPosition.x += recoverAcceleration * Time.deltaTime;
            transform.position = newMapPosition;

            if (leftBoundPosition.x < startTransform.position.x)
            {
                transform.position = leftBoundPosition;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Mirror of RecoverToLeftBound, moving left toward the upper bound.
    /// </summary>
    IEnumerator RecoverToRightBound()
    {
        while (rightBoundPosition.x < startTransform.position.x)
        {
            Vector3 newMapPosition = transform.position;
            newMapPosition.x -= recoverAcceleration * Time.deltaTime;
            transform.position = newMapPosition;

            if (startTransform.position.x < rightBoundPosition.x)
            {
                transform.position = rightBoundPosition;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Stores only the map's x.
    /// </summary>
    private void SaveScolledDistance()
    {
        PlayerPrefs.SetFloat(KEY_SCROLLED_DISTANCE, transform.position.x);
    }

    /// <summary>
    /// Does nothing if no value was saved. Otherwise it sets the map to the saved x, with y and z
    /// at 0.
    /// </summary>
    private void RecoverScrolledDistance()
    {
        if (PlayerPrefs.HasKey(KEY_SCROLLED_DISTANCE) == false)
        {
            return;
        }
        transform.position = new Vector3(PlayerPrefs.GetFloat(KEY_SCROLLED_DISTANCE), 0, 0);

    }

    /// <summary>
    /// Maps a world point to canvas units centred on the canvas. Viewport x 0.25 on a 1080-wide
    /// canvas gives 0.25 * 1080 - 540 = -270, and the returned z is always 0.
    /// </summary>
    public Vector3 WorldToCanvas(Vector3 world_position, Camera camera = null)
    {
        if (camera == null)
            camera = Camera.main;
        
        // 0.0-1.0
        Vector3 viewportPosition = camera.WorldToViewportPoint(world_position);

        var retPosition = new Vector3(viewportPosition.x * canvas_rect.sizeDelta.x - canvas_rect.sizeDelta.x * 0.5f,
                                   viewportPosition.y * canvas_rect.sizeDelta.y - canvas_rect.sizeDelta.y * 0.5f,
                                   0);

        return retPosition;
    }

    /// <summary>
    /// Inverse of WorldToCanvas for x and y: -270 on a 1080-wide canvas gives viewport (-270 + 540)
    /// / 1080 = 0.25. Viewport z 0 places the result at the camera's own depth.
    /// </summary>
    public Vector3 CanvasToWorld(Vector3 canvasPosition, Camera camera = null)
    {
        if (camera == null)
            camera = Camera.main;

        // 캔버스 포지션 -> 화면 포지션
        Vector3 screenPosition = new Vector3((canvasPosition.x + canvas_rect.sizeDelta.x * 0.5f) / canvas_rect.sizeDelta.x,
                                      (canvasPosition.y + canvas_rect.sizeDelta.y * 0.5f) / canvas_rect.sizeDelta.y,
                                      0);

        // 화면 포지션 -> 월드 포지션
        Vector3 worldPosition = camera.ViewportToWorldPoint(screenPosition);

        return worldPosition;
    }
}
