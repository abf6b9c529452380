/*
 * Rotates monTransform_ about its local Y axis while the pointer drags, by 0.7 degrees per pixel
 * of horizontal drag; dragging right gives a negative angle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RotateYAxis : MonoBehaviour, IDragHandler
{
    [SerializeField]
    public Transform monTransform_;

	// Update is called once per frame
	void Update ()
    {
	
	}

    public void OnDrag(PointerEventData data)
    {
        // Multiplying on the right applies the turn in the transform's own space.
        monTransform_.rotation *= Quaternion.Euler(new Vector3(0, -data.delta.x * 0.7f, 0));
    }
}
