/*
 * Fades every renderer under this GameObject in or out by writing an alpha into its materials:
 * children named "Shadow" get their "_TintColor" set, and all others get their "_Color" set.
 * alphaColor and shadowColor are the shared state. Initilaize, the two fade coroutines and
 * SetAlpha each gather the materials afresh and push these colors, and the shadow alpha is always
 * 0.216 times the main alpha. StartFadeIn and StartFadeOut set fadeMode before starting a
 * coroutine. Each coroutine keeps going only while fadeMode still names its direction, so starting
 * the opposite fade ends the running one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Model Object들을 fade-in 시키거나 fade-out 시키는 스크립트.
/// 어떤 Model Object들의 Renderers를 구해 material을 가져오고 fade 작업을 수행한다.
/// </summary>
public class CharacterMaterial : MonoBehaviour {
    private enum FadeMode { None, FadeIn, FadeOut };

    private List<Material>      materialList;
	private FadeMode            fadeMode;

    /// <summary>
    /// Full opacity by default. The RGB stays white, so writing this color also forces the
    /// material's tint to white.
    /// </summary>
    private Color alphaColor    = new Color(1f, 1f, 1f, 1f);
    /// <summary>
    /// 0.216 is the shadow's alpha at full opacity, and every update rescales it as 0.216 times
    /// alphaColor.a; at half opacity it is 0.108.
    /// </summary>
    private Color shadowColor   = new Color(1f, 1f, 1f, 0.216f);

	/// <summary>
	/// Alpha change per second: a fade-in from 0 reaches 1 in about 0.67 s, counted after the
	/// fadeDelay wait.
	/// </summary>
	private float fadeSpeed		= 1.5f;
	/// <summary>
	/// Seconds each fade coroutine waits after collecting materials and before its first alpha
	/// step.
	/// </summary>
	private float fadeDelay		= 0.3f;

    /// <summary>
    /// When true, Start makes the object fully transparent and fades it in. When false, Start does
    /// nothing, and materials keep their own colors until a fade or SetAlpha runs.
    /// </summary>
    public bool auroStartFadeIn = true;

    #region ===== Unity Callback Function =====

    private void Start() {
        if (auroStartFadeIn) {
            // Both alphas start at zero, so Initilaize hides the object before the fade-in raises
            // them.
            alphaColor = new Color(1f, 1f, 1f, 0f);
            shadowColor = new Color(1f, 1f, 1f, 0f);
            Initilaize();
            StartFadeIn();
        }
    }

    #endregion

    #region ===== Public Function =====

    /// <summary>
    /// Writes the current alphaColor and shadowColor to every matching material at once, with no
    /// animation. Materials lacking the property are left unchanged.
    /// </summary>
    public void Initilaize() {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        List<Material> tempNormalList = new List<Material>();
        List<Material> tempShadowList = new List<Material>();

        // 자식 오브젝트들에서 material들을 오브젝트 이름별로 복사해 저장한다.
        for (int i = 0; i < renderers.Length; ++i) {
            Renderer renderer = renderers[i];
            // Only an exact GameObject name of "Shadow" sends a renderer's materials to the shadow
            // list.
            if (renderer.gameObject.name == "Shadow") {
                tempShadowList.AddRange(new List<Material>(renderer.materials));
            } else {
                tempNormalList.AddRange(new List<Material>(renderer.materials));
            }
        }
        
        // 그림자 뺀 메테리얼들에 알파값 세팅
        for (int i = 0; i < tempNormalList.Count; ++i) {
            if (tempNormalList[i].HasProperty("_Color")) {
                tempNormalList[i].SetColor("_Color", alphaColor);
            }
        }
        
        // 그림자 메테리얼들에 알파값 세팅
        for (int i = 0; i < tempShadowList.Count; ++i) {
            if (tempShadowList[i].HasProperty("_TintColor")) {
                tempShadowList[i].SetColor("_TintColor", shadowColor);
            }
        }
    }

    #endregion

    #region ===== Private Function =====
    
    /// <summary>
    /// 오브젝트를 FadeIn 시키는 코루틴
    /// </summary>
    private IEnumerator FadeInMaterial() {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        List<Material> tempNormalList = new List<Material>();
        List<Material> tempShadowList = new List<Material>();

        // 자식 오브젝트들에서 material들을 오브젝트 이름별로 복사해 저장한다.
        for (int i = 0; i < renderers.Length; ++i) {
            Renderer renderer = renderers[i];
            if(renderer.gameObject.name == "Shadow") {
                tempShadowList.AddRange(new List<Material>(renderer.materials));
            } else {
                tempNormalList.AddRange(new List<Material>(renderer.materials));
            }
        }

        // 지연시간
        yield return new WaitForSeconds(fadeDelay);

        // Alpha가 최대치보다 작은 경우 FadeIn 시킨다.
        while (alphaColor.a < 1 && fadeMode == FadeMode.FadeIn) {
			// The frame wait comes before the step, so the first change lands one frame after the
			// delay. Each pass advances by that frame's deltaTime; for example, 0.02 s × 1.5 adds
			// 0.03 alpha.
			yield return null;
			alphaColor.a += Time.deltaTime * fadeSpeed;
			// Clamping to exactly 1 is what lets the loop condition end the fade.
			if (1.0f < alphaColor.a) {
				alphaColor.a = 1.0f;
			}
            shadowColor.a = 0.216f * alphaColor.a;

            // 그림자 뺀 메테리얼들의 Alpha를 높임.
            for (int i = 0; i < tempNormalList.Count; ++i) {
                if (tempNormalList[i].HasProperty("_Color")) {
                    tempNormalList[i].SetColor("_Color", alphaColor);
                }
            }

            // 그림자 메테리얼들의 Alpha를 높임.
            for (int i = 0; i < tempShadowList.Count; ++i) {
                if (tempShadowList[i].HasProperty("_TintColor")) {
                    tempShadowList[i].SetColor("_TintColor", shadowColor);
                }
            }
        }
    }

    /// <summary>
    /// 오브젝트를 FadeOut 시키는 코루틴
    /// </summary>
    private IEnumerator FadeOutMaterial() {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        List<Material> tempNormalList = new List<Material>();
        List<Material> tempShadowList = new List<Material>();

        // 자식 오브젝트들에서 material들을 오브젝트 이름별로 복사해 저장한다.
        for (int i = 0; i < renderers.Length; ++i) {
            Renderer renderer = renderers[i];
            if(renderer.gameObject.name == "Shadow") {
                tempShadowList.AddRange(new List<Material>(renderer.materials));
            } else {
                tempNormalList.AddRange(new List<Material>(renderer.materials));
            }
        }

        // 지연시간
        yield return new WaitForSeconds(fadeDelay);

        // Alpha가 최소치보다 큰 경우 FadeOut 시킨다.
        while (alphaColor.a > 0 && fadeMode == FadeMode.FadeOut) {
			yield return null;
			// The shared alphaColor is read on every pass, so a SetAlpha call during the fade
			// changes the value it continues from.
			alphaColor.a -= Time.deltaTime * fadeSpeed;
			// Clamped at 0 so the loop ends with the object fully transparent.
			if (alphaColor.a < 0) {
				alphaColor.a = 0;
			}
            shadowColor.a = 0.216f * alphaColor.a;

            // 그림자 뺀 메테리얼들의 Alpha를 낮춘다.
            for (int i = 0; i < tempNormalList.Count; ++i) {
                if (tempNormalList[i].HasProperty("_Color")) {
                    tempNormalList[i].SetColor("_Color", alphaColor);
                }
            }

            // 그림자 메테리얼들의 Alpha를 낮춘다.
            for (int i = 0; i < tempShadowList.Count; ++i) {
                if (tempShadowList[i].HasProperty("_TintColor")) {
                    tempShadowList[i].SetColor("_TintColor", shadowColor);
                }
            }
        }
    }

    #endregion

    #region ===== External Call Function =====

    public void StartFadeIn() {
        // fadeMode must be set before the coroutine starts. A running fade-out sees the change at
        // its next loop check and stops.
        fadeMode = FadeMode.FadeIn;
        StartCoroutine(FadeInMaterial());
    }

    public void StartFadeOut() {
        fadeMode = FadeMode.FadeOut;
        StartCoroutine(FadeOutMaterial());
    }

    /// <summary>
    /// Stores the alpha as given, with no clamping, and applies it to all materials. fadeMode is
    /// untouched, so a running fade carries on from this value.
    /// </summary>
    public void SetAlpha(float alpha) {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        List<Material> tempNormalList = new List<Material>();
        List<Material> tempShadowList = new List<Material>();

        // 자식 오브젝트들에서 material들을 오브젝트 이름별로 복사해 저장한다.
        for (int i = 0; i < renderers.Length; ++i) {
            Renderer renderer = renderers[i];
            if (renderer.gameObject.name == "Shadow") {
                tempShadowList.AddRange(new List<Material>(renderer.materials));
            } else {
                tempNormalList.AddRange(new List<Material>(renderer.materials));
            }
        }

        alphaColor.a = alpha;
        shadowColor.a = 0.216f * alphaColor.a;

        // 그림자 뺀 메테리얼들의 Alpha를 세팅한다.
        for (int i = 0; i < tempNormalList.Count; ++i) {
            if (tempNormalList[i].HasProperty("_Color")) {
                tempNormalList[i].SetColor("_Color", alphaColor);
            }
        }

        // 그림자 메테리얼들의 Alpha를 세팅한다.
        for (int i = 0; i < tempShadowList.Count; ++i) {
            if (tempShadowList[i].HasProperty("_TintColor")) {
                tempShadowList[i].SetColor("_TintColor", shadowColor);
            }
        }
    }

    /// <summary>
    /// Returns the main alpha last set by Start, a fade step or SetAlpha; the shadow alpha is 0.216
    /// times this.
    /// </summary>
    public float GetAlpha() {
        return alphaColor.a;
    }

    #endregion
}
