/*
 * Copies the Image's material at start, then sets its grayscale amount, so other images sharing
 * the original material stay unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGrayScale : MonoBehaviour {
    [SerializeField]
    float grayscaleAmount_ = 0;

	void Start () {
        Image img = GetComponent<Image>();
        img.material = new Material(img.material);
        img.material.SetFloat("_GrayscaleAmount", grayscaleAmount_);
	}
}
