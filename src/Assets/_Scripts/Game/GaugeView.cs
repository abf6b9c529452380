/*
 * Creates HP gauges and their attached item gauges, and keeps them over the world transforms of
 * their characters. followList and characterList are parallel: index i pairs a follow transform
 * with its character, so adds and removals must touch both lists at the same index. Update
 * projects each follow position into canvas space through WorldToCanvas. LateUpdate moves gauges
 * with nothing to show off-screen and keeps gauges of characters whose cLineIndex is 0 below the
 * top of the canvas.
 */
using UnityEngine;
using System.Collections.Generic;


public class GaugeView : MonoBehaviour
{
    public static GaugeView SP = null;

    public Object hpGaugePrefab;
    public Object ItemGaugePrefab;

    /// <summary>
    /// Parallel lists; MakeHpGauge adds to both and RemoveGauge removes the same index from both.
    /// </summary>
    List<Transform>              followList;
    List<GameCharacter>          characterList;

    RectTransform canvas_rect;
    /// <summary>
    /// Used by WorldToCanvas to turn an anchored position into a world position.
    /// </summary>
    public RectTransform converter;

    void Awake()
    {
        SP = this;

        followList = new List<Transform>();
        characterList = new List<GameCharacter>();
        canvas_rect = GetComponentInParent<Canvas>().transform as RectTransform;
    }

    /// <summary>
    /// Returns null without instantiating if either argument is null. Update and LateUpdate reach
    /// the gauge through character.cHpGauge, not through this return value.
    /// </summary>
    public HPGauge MakeHpGauge(GameCharacter character, Transform followTransform)
    {
        if (character == null) return null;
        if (followTransform == null) return null;

        GameObject gaugeInstance = Instantiate(hpGaugePrefab) as GameObject;
        RectTransform gauge_rect = gaugeInstance.transform as RectTransform;
        gauge_rect.SetParent(transform);
        gauge_rect.localScale = Vector3.one;
        gauge_rect.position = Vector3.zero;

        followList.Add(followTransform);
        characterList.Add(character);
        
        return gaugeInstance.GetComponent<HPGauge>();
    }

    public enum  ItemGaugeType
    {
        Left = 0,
        Right
    }
    public ItemGauge MakeItemGauge(Transform followTransform, ItemGaugeType type)
    {
        if(followTransform == null) return null;
        // The follow transform must already be registered by MakeHpGauge, and its character's HP
        // gauge becomes the parent.
        if(!followList.Contains(followTransform)) return null;

        GameObject itemGaugeInstance = Instantiate(ItemGaugePrefab) as GameObject;
        RectTransform itemGauge_rect = itemGaugeInstance.transform as RectTransform;
        int charIndex = followList.IndexOf(followTransform);
        itemGauge_rect.SetParent(characterList[charIndex].cHpGauge.transform);
        itemGauge_rect.localScale = Vector3.one;
		// Offset from the HP gauge: x is 32 for Right and -32 for Left, and y is -15.
		if (type == ItemGaugeType.Right) {
			itemGauge_rect.localPosition = new Vector3 (32, -15, 0);
		} else {
			itemGauge_rect.localPosition = new Vector3 (-32, -15, 0);
		}

        // ItemGauge 컴포넌트에서 itemImage는 null이 될 수 있다.
        return itemGaugeInstance.GetComponent<ItemGauge>();
    }

    public void RemoveGauge(GameCharacter character)
    {
        if (character == null) return;

        // Uses the character's index to remove the matching entries from both lists.
        int index = characterList.IndexOf(character);
        followList.RemoveAt(index);
        characterList.RemoveAt(index);
    }
    
    /// <summary>
    /// Maps viewport 0..1 to centred canvas coordinates. Example: a 1080×1920 canvas and viewport
    /// (0.75, 0.5) give (270, 0). With NoneAnchored, the converter's world position is returned
    /// instead.
    /// </summary>
    public Vector3 WorldToCanvas(Vector3 world_position, Camera camera = null, bool NoneAnchored = false)
    {
        if (camera == null) camera = Camera.main;

        Vector3 viewport_position = camera.WorldToViewportPoint(world_position);
        Vector3 canvas_position = new Vector3(
                                      viewport_position.x * canvas_rect.sizeDelta.x - canvas_rect.sizeDelta.x * 0.5f,
                                      viewport_position.y * canvas_rect.sizeDelta.y - canvas_rect.sizeDelta.y * 0.5f,
                                      0);

        if(NoneAnchored)
        {
            converter.anchoredPosition3D = canvas_position;
            canvas_position = converter.position;
        }

        return canvas_position;
    }

    void Update()
    {
        for(int i=0; i<followList.Count; ++i)
        {
            // Gauges whose HP bar is invisible and that have no item sprite are not repositioned.
            if(characterList[i].cHpGauge.IsInvisible() && (characterList[i].cItemGauge == null || characterList[i].cItemGauge.itemImage == null || characterList[i].cItemGauge.itemImage.sprite == null))
                continue;
            
            RectTransform gauge_rect = characterList[i].cHpGauge.transform as RectTransform;
            gauge_rect.anchoredPosition3D = WorldToCanvas(followList[i].position);
        }
    }

    void LateUpdate()
    {
        // canvas밖을 침범하지 않도록 체크
        for(int i=0; i<followList.Count; ++i)
        {
            GameCharacter ch = characterList[i];
            RectTransform gauge_rect = characterList[i].cHpGauge.transform as RectTransform;
            Vector3 gp = gauge_rect.anchoredPosition3D;

            // 둘다 보이지 않을 경우 화면 밖으로 이동후 패스한다.
            if (characterList[i].cHpGauge.IsInvisible () && (characterList[i].cItemGauge == null || characterList[i].cItemGauge.itemImage == null || characterList[i].cItemGauge.itemImage.sprite == null))
            {
                // Such gauges are parked far outside the canvas instead of being hidden.
                gauge_rect.anchoredPosition3D = new Vector3(-3000f, -3000f, 0.0f);
                continue;
            }

            if (0 == ch.cLineIndex)
            {
                float ypos = gauge_rect.localPosition.y;

                // Example: a canvas 1920 high gives a limit of 960 - 90 = 870, so a gauge higher
                // than that is set to y 870 with z 0.
                float topMaxLimit = canvas_rect.sizeDelta.y * 0.5f;
                float topLimit = 90.0f;

                if (topMaxLimit - topLimit < ypos)
                {
                    gauge_rect.anchoredPosition3D = new Vector3(gp.x, (topMaxLimit - topLimit), 0 );
                }
            }
        }
    }
}
