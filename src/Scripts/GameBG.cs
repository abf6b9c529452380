/*
 * Scrolls three background tiles endlessly as the main camera moves right, and fades a black
 * overlay in while the game timer is stopped and out while it runs. Each frame Update first
 * recycles tiles through UpdatePosition, then steps the overlay alpha, unless a tutorial is
 * showing or no timer exists. Awake publishes the instance in the static SP so other code can
 * reach SetBGSprite.
 */
using UnityEngine;

public class GameBG : MonoBehaviour 
{
   
    /// <summary>
    /// BG1 to BG3 are kept ordered from left to right; UpdatePosition rotates these references so
    /// BG1 always names the leftmost tile.
    /// </summary>
    public 	Transform			BG1Transform;
    public 	Transform			BG2Transform;
    public 	Transform			BG3Transform;
    
    public	SpriteRenderer		BlackRenderer;
    /// <summary>
    /// Cached overlay colour, read from BlackRenderer in Awake so its RGB is kept; only its alpha
    /// changes between frames.
    /// </summary>
    Color	alphaColor;
    
    /// <summary>
    /// Alpha units per second; at 100 a full fade takes about 0.01 seconds, roughly a single frame.
    /// </summary>
    public	float				fadeSpeed = 100f;
	// Use this for initialization
    public static GameBG SP = null;
	void Awake () 
    {
        SP = this;

        alphaColor = BlackRenderer.color;
	}
    
	// Update is called once per frame
	void Update () 
    {
        // Recycling runs before the early returns, so the background keeps wrapping even while a
        // tutorial is shown.
        UpdatePosition();
        
        if (GameTutorial.SP != null && GameTutorial.SP.IsTutorialShown())
            return;

        if (GameTimer.SP == null)
            return;
        
        if (GameTimer.SP.cStopped)
        {
            if (alphaColor.a < 1f)
            {
                // Alpha is clamped to 1 and written back only while still rising, so a finished
                // fade costs no renderer write.
                alphaColor.a += Time.deltaTime * fadeSpeed;
                if (1f < alphaColor.a)
                    alphaColor.a = 1f;
                    
                BlackRenderer.color = alphaColor;
            }
        }
        else 
        {
            if (0f < alphaColor.a)
            {
                alphaColor.a -= Time.deltaTime * fadeSpeed;
                if (alphaColor.a < 0f)
                    alphaColor.a = 0f;
                    
                BlackRenderer.color = alphaColor;
            }
        }
	}

    void UpdatePosition()
    {
        Vector3 CameraPosition = Camera.main.transform.position;

        // Once the camera is 100 units past the middle tile, the leftmost tile jumps to the right
        // of BG3 with the same spacing as BG1 to BG2, e.g. tiles at 0, 50, 100 become 50, 100,
        // 150.
        if (BG2Transform.position.x + 100f < CameraPosition.x)
        {
            Vector3 BG1Position = BG1Transform.position;
            Vector3 BG2Position = BG2Transform.position;
            Vector3 BG3Position = BG3Transform.position;

            float newX = BG3Position.x + (BG2Position.x - BG1Position.x);
            BG1Transform.position = new Vector3(newX,
                                                BG1Position.y,
                                                BG1Position.z);

            // Rotating the references keeps the next frame's check on the new middle tile.
            Transform temp = BG1Transform;
            BG1Transform = BG2Transform;
            BG2Transform = BG3Transform;
            BG3Transform = temp;
        }
    }

    float GetBGWith(Transform bgTransform)
    {
        Sprite temp = bgTransform.gameObject.GetComponent<SpriteRenderer>().sprite;
        // Width is the sprite's texture rect width times BG1's x scale.
        float width = temp.textureRect.size.x * BG1Transform.localScale.x;
        return width;
    }

    public void SetBGSprite(Sprite sprite)
    {
        BG1Transform.GetComponent<SpriteRenderer>().sprite = sprite;
        BG2Transform.GetComponent<SpriteRenderer>().sprite = sprite;
        BG3Transform.GetComponent<SpriteRenderer>().sprite = sprite;
    }
}
