/*
 * Drives the main orthographic camera: fits its size to the screen aspect, follows the leftmost
 * living hero sideways, zooms in on a chosen character and eases back to its starting framing.
 * Update picks between FollowUpHeros and ZoomOut from PlayManager's live hero count. zoomTarget is
 * the shared state: StartZoom sets it, StopZoom clears it only for that same character, and while
 * it is set FollowUpHeros hands every frame to ZoomIn. Quack plays a short shake animation.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour 
{
    public static GameCamera SP = null;
    
    public Animator animator;
    public Camera mainCamera;
	/// <summary>
	/// Character to zoom on; null means normal following.
	/// </summary>
	private GameCharacter zoomTarget;
	/// <summary>
	/// Local position captured in Awake; ZoomOut eases back here.
	/// </summary>
	private Vector3 originPosition;
	public Vector3 zoomPosition;
    
    [Range(0, 10)]
    public float    dampingTime = 0.15f;
    [Range(0,1f)]
    public float	dampingOffset = 0.15f;
    private Vector3 velocity = Vector3.zero;
    
    /// <summary>
    /// Overwritten in Awake with the aspect-fitted size, which ZoomOut and IsStable treat as the
    /// rest size.
    /// </summary>
    private float	originSize = 30f;
    public float	zoomSize = 15f;
    
    public float	zoomSpeed = 10f;
    public float	followSpeed = 10f;
    /// <summary>
    /// ZoomIn sets camera y to origin y plus (ztoyOffset + target z) times ztoyRate; with defaults,
    /// z = 0 lifts it by 1.
    /// </summary>
    public float    ztoyRate = 0.1f;
    public float    ztoyOffset = 10f;
    
    public float    zoomDelay = 0.3f;
    
	// Use this for initialization
	void Awake () 
    {
        SP = this;
        
        // Keeps size 30 at 16:9 and grows it for taller screens: 1920x1080 gives 1080 / 120 / 9 *
        // 30 = 30, while 1080x1920 gives about 94.8.
        mainCamera.orthographicSize = 30f * (Screen.height / ((float)Screen.width / 16f)) / 9f;
        originSize = mainCamera.orthographicSize;
        originPosition = mainCamera.transform.localPosition;
	}
	
    void Start()
    {
        // camera size for scene
        Singleton<UIManager>.instance.UIRootComponent.UICamera.orthographicSize = mainCamera.orthographicSize;
    }
    
	// Update is called once per frame
	void Update () 
    {
        if (0 < PlayManager.SP.GetLiveHeroCount())
        {
            FollowUpHeros();
        }
        else 
        {
            // With no heroes alive the camera just eases back until its size is restored; IsStable
            // checks size only.
            if (IsStable() == false)
                ZoomOut();
        }        
	}
    
    void FollowUpHeros()
    {
        if (zoomTarget != null)
        {
            ZoomIn();
            return;
        }
        
        // Easing out runs while the following below also runs, so the camera returns to rest size
        // and keeps tracking.
        if (mainCamera.orthographicSize < originSize || mainCamera.transform.localPosition != originPosition)
        {
            ZoomOut();
        }
        
        if (GameTimer.SP.cStopped)
            return;
        
        GameCharacter leftEndHero = PlayManager.SP.GetLeftEndHero();
        
        if (leftEndHero == null)
            return;
        
        Vector3 hPosition = leftEndHero.transform.position;
        Vector3 thisPosition = transform.position;
        hPosition = new Vector3(hPosition.x, thisPosition.y, thisPosition.z);
        
        Vector3 vPortPos = mainCamera.WorldToViewportPoint(hPosition);
        
        // Offset from the world point at dampingOffset to the hero; adding it to the camera places
        // the hero at that viewport x, moving the camera either way.
        Vector3 distance = hPosition - mainCamera.ViewportToWorldPoint(new Vector3(dampingOffset, vPortPos.y, vPortPos.z));
        
        Vector3 desi = transform.position + distance;
            
        transform.position = Vector3.SmoothDamp(transform.position,
                                                desi,
                                                ref velocity,
                                                dampingTime);
    }
    
    void ZoomIn()
    {
        Vector3 targetPosition = zoomTarget.transform.position;
        Vector3 thisPosition = mainCamera.transform.position;
        
        // Target keeps the character's x, derives y from its z, and holds the original z so depth
        // never changes.
        targetPosition = new Vector3(targetPosition.x,
                                    originPosition.y + (ztoyOffset + targetPosition.z) * ztoyRate,
                                    originPosition.z);
        
        float distance = Vector3.Magnitude(targetPosition - thisPosition);
        
        // Step scales with remaining distance for an ease-out, with a 0.01 floor so the last
        // stretch still closes; e.g. distance 5, followSpeed 10, dt 0.02 gives a step of 1.
        if (0 < distance)
        {
            if (distance < 0.01f)
                distance = 0.01f;
            mainCamera.transform.position = Vector3.MoveTowards(thisPosition,
                                                                targetPosition,
                                                                Time.deltaTime * followSpeed * distance);
        }
        
        float size = mainCamera.orthographicSize;
        
        if (zoomSize < size)
        {
            float distanceSize = size - zoomSize;
            if (distanceSize < 0.01f)
                distanceSize = 0.01f;
                
            // Size eases toward zoomSize the same way and is clamped to it: 30 toward 15 with
            // zoomSpeed 10 and dt 0.02 gives 27.
            float desiSize = size - Time.deltaTime * zoomSpeed * distanceSize;
            if (desiSize < zoomSize)
                desiSize = zoomSize;
                
            mainCamera.orthographicSize = desiSize;
        }
    }
    
    void ZoomOut()
    {
        
        // Zooming out works in local space while ZoomIn moves in world space.
        Vector3 cameraPosition = mainCamera.transform.localPosition;
        
        float distance = Vector3.Magnitude(originPosition - cameraPosition);
        
        if (0 < distance)
        {
            if (distance < 0.01f)
                distance = 0.01f;
            
            mainCamera.transform.localPosition = Vector3.MoveTowards(cameraPosition,
                                                                     originPosition,
                                                                     Time.deltaTime * followSpeed * distance);
        }
        
        float size = mainCamera.orthographicSize;
        if (size < originSize)
        {
            float distanceSize = originSize - size;
            if (distanceSize < 0.01f)
                distanceSize = 0.01f;
                
            float desiSize = size + Time.deltaTime * zoomSpeed * distanceSize;
            
            // Clamping lands exactly on originSize, which lets IsStable's exact comparison become
            // true.
            if (originSize < desiSize)
                desiSize = originSize;
                
            mainCamera.orthographicSize = desiSize;
        }
    }
    
    // ui button quack
    public void Quack()
    {
        // The animator is enabled only for 1.2 seconds; TurnOffAnimator, named in the Invoke
        // string, disables it again.
        animator.enabled = true;
        mainCamera.GetComponent<Animator>().Play("Quake");
        Invoke("TurnOffAnimator", 1.2f);
        
    }
    
    void TurnOffAnimator()
    {
        animator.enabled = false;
    }
    
    public void StartZoom(GameCharacter target)
    {
        if (target == null)
            return;
        
        zoomTarget = target;
    }
    
    public void StopZoom(GameCharacter target)
    {
        if (target == null)
            return;
        
        // A stop for a different character is ignored, so it cannot cancel a newer zoom.
        if (zoomTarget == target)
        {
            zoomTarget = null;
        }
    }
    
    public bool IsZooming()
    {
        if (zoomTarget != null)
            return true;
        
        return false;
    }
    
    public GameCharacter GetZoomingCharacter()
    {
        return zoomTarget;
    }
    
    public bool IsStable()
    {
        if (mainCamera.orthographicSize == originSize)
            return true;
        
        return false;
    }
}
