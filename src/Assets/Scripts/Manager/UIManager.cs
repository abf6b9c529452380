/*
 * Owns the shared UI. It finds the scene's UIRoot by tag, builds and clears scene menus under it,
 * and runs the loading screen, the full-screen fade overlay and the connect image. It also passes
 * display and new-icon refresh calls to whatever callbacks have registered. Fades run as
 * coroutines and can chain a callback, which FadeOutIn uses to fade out, run work and fade back
 * in.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIManager : Singleton<UIManager> {
    private UIRoot uiRoot_;
    private Action updateDisplay_;
    private Action updateNewIcon_;

    public enum EnumFadeType {
        none = 0,
        fadeIn = 1,
        fadeOut = 2,
    }

    [SerializeField] private float fadeTime_ = 0.5f;
    private EnumFadeType fadeType_;

    public UIRoot UIRootComponent {
        get {
            if (uiRoot_ == null) {
                // Looked up by tag on first use and cached until the reference becomes null, as
                // when that root is destroyed.
                uiRoot_ = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
            }
            return uiRoot_;
        }
    }

    public EnumFadeType FadeType {
        get {
            return fadeType_;
        }
    }

    private void Start() { }

    public void LoadScene(string sceneName) {
        // Converts 0.5 cm to pixels: dpi / 2.54 is pixels per cm, so at 320 dpi the threshold is
        // (int)(0.5 * 320 / 2.54) = 62.
        EventSystem.current.pixelDragThreshold = (int)(0.5f * Screen.dpi / 2.54f); // 0.5cm

        if (sceneName == Singleton<GameManager>.instance.SCENE_NAME_TITLE_SCENE) {

        } else if (sceneName == Singleton<GameManager>.instance.SCENE_NAME_STAGE_SCENE) {
            // Only the stage scene builds UI here; the lobby menu prefab goes under MenuRoot.
            AddChild(UIRootComponent.MenuRoot, Instantiate(Resources.Load<GameObject>("Prefab/UI/Menu/LobbyMenu")));
        } else if (sceneName == Singleton<GameManager>.instance.SCENE_NAME_GAME_SCENE) {

        } else if (sceneName == Singleton<GameManager>.instance.SCENE_NAME_LEVEL_DISIGN_SCENE) {

        }
    }

    private void AddChild(Transform parent, GameObject child) {
        RectTransform t = child.transform as RectTransform;

        // Passing false keeps local values instead of the prefab's world position, and the zeroed
        // offsets below make the rect match its anchor area.
        t.SetParent(parent, false);
        t.localPosition = Vector3.zero;
        t.localScale = Vector3.one;
        t.sizeDelta = Vector2.zero;
        t.anchoredPosition = Vector2.zero;
        child.layer = UIRootComponent.gameObject.layer;
        // Drops the "(Clone)" suffix Instantiate adds, so the child keeps the prefab's name.
        t.name = t.name.Replace("(Clone)", string.Empty);
    }

    public void ExitScene(string sceneName) {
        if (sceneName == Singleton<GameManager>.instance.SCENE_NAME_STAGE_SCENE) {
            // Removes every menu child; Destroy takes effect after the frame, so the objects are
            // gone only then.
            for (int i = UIRootComponent.MenuRoot.childCount - 1; 0 <= i; i--) {
                Destroy(UIRootComponent.MenuRoot.GetChild(i).gameObject);
            }
        } else if (sceneName == Singleton<GameManager>.instance.SCENE_NAME_GAME_SCENE) {
            for (int i = UIRootComponent.InGameRoot.childCount - 1; 0 <= i; i--) {
                Destroy(UIRootComponent.InGameRoot.GetChild(i).gameObject);
            }
        } else if (sceneName == Singleton<GameManager>.instance.SCENE_NAME_LEVEL_DISIGN_SCENE) { }
    }

    #region update display
    public void AddUpdateDisplay(Action updateDisplay) {
        updateDisplay_ += updateDisplay;
    }

    public void RemoveUpdateDisplay(Action updateDisplay) {
        updateDisplay_ -= updateDisplay;
    }

    /// <summary>
    /// Popups refresh first, then each registered callback in order of registration.
    /// </summary>
    public void UpdateDisplay() {
        Singleton<PopupManager>.instance.UpdateDisplay();

        if (updateDisplay_ != null) {
            updateDisplay_();
        }
    }

    public void AddUpdateNewIcon(Action updateNewIcon) {
        updateNewIcon_ += updateNewIcon;
    }

    public void RemoveUpdateNewIcon(Action updateNewIcon) {
        updateNewIcon_ -= updateNewIcon;
    }

    public void UpdateNewIcon() {
        if (updateNewIcon_ != null) {
            updateNewIcon_();
        }
    }
    #endregion

    #region Loading
    public void SetActiveLoading(bool isActive) {
        UIRootComponent.loadingRoot.gameObject.SetActive(isActive);

        // All language images are hidden first so only the one chosen below shows.
        UIRootComponent.LoadingInfo.loadKo_.SetActive(false);
        UIRootComponent.LoadingInfo.loadEn_.SetActive(false);
        UIRootComponent.LoadingInfo.loadChi_.SetActive(false);
        UIRootComponent.LoadingInfo.title_.enabled = false;

        // Random.Range with ints excludes the maximum, so the tip key runs from loading_tip1 to
        // loading_tip13.
        UIRootComponent.LoadingInfo.tip_.text = Singleton<DataManager>.instance.GetVaule("loading_tip" + UnityEngine.Random.Range(1, 14).ToString());

        switch(Singleton<GameManager>.instance.Language) {
            case EnumClass.EnumLanguage.korean:
                UIRootComponent.LoadingInfo.loadKo_.SetActive(true);
                break;
            case EnumClass.EnumLanguage.english:
                UIRootComponent.LoadingInfo.loadEn_.SetActive(true);
                break;
            case EnumClass.EnumLanguage.chinese:
                UIRootComponent.LoadingInfo.loadChi_.SetActive(true);
                break;
            // Any other language falls back to the English image and also shows the title text.
            default:
                UIRootComponent.LoadingInfo.loadEn_.SetActive(true);
                UIRootComponent.LoadingInfo.title_.enabled = true;
                break;
        }
    }
    #endregion

    #region Fading
    public void FadeStart(EnumFadeType type, Action fadeFinishAction = null) {
        // Set before the coroutine starts so FadeType reports the fade in progress at once.
        fadeType_ = type;
        StartCoroutine(FadeStartCoroutine(type, fadeFinishAction));
    }

    public void FadeOutIn(Action fadeOutFinishAction, Action fadeInFinishAction) {
        FadeStart(EnumFadeType.fadeOut, () => { 
            fadeOutFinishAction();
            // The fade in starts only after the fade out and its work have finished.
            FadeStart(EnumFadeType.fadeIn, fadeInFinishAction);
            return;
        });
    }

    IEnumerator FadeStartCoroutine(EnumFadeType type, Action fadeFinishAction) {
        UIRootComponent.FadeInOut.enabled = true;

        float time = 0;
        float alpha = type == EnumFadeType.fadeIn ? 1 : 0;
        float targetAlpha = type == EnumFadeType.fadeIn ? 0 : 1;

        UIRootComponent.FadeInOut.color = new Color(UIRootComponent.FadeInOut.color.r,
                UIRootComponent.FadeInOut.color.g, UIRootComponent.FadeInOut.color.b, alpha);
        // Exact comparison ends the loop because Lerp clamps t at 1 and so returns targetAlpha
        // exactly.
        while(UIRootComponent.FadeInOut.color.a != targetAlpha) {
            yield return null;

            // Uses scaled time: with fadeTime_ 0.5 the fade takes about half a second, and it
            // stops advancing while Time.timeScale is 0.
            time += Time.deltaTime / fadeTime_;
            UIRootComponent.FadeInOut.color = new Color(UIRootComponent.FadeInOut.color.r, 
                UIRootComponent.FadeInOut.color.g, UIRootComponent.FadeInOut.color.b,
                Mathf.Lerp(alpha, targetAlpha, time));
        }

        // After a fade out the overlay stays on and opaque, and FadeType stays fadeOut until a
        // fade in clears it.
        if (type == EnumFadeType.fadeIn) {
            UIRootComponent.FadeInOut.enabled = false;
            fadeType_ = EnumFadeType.none;
        }
        
        if (fadeFinishAction != null) {
            fadeFinishAction();
        }
    }

    public void SetLoadingProgress(float progress) {
        UIRootComponent.LoadingProgress = progress;
    }

    public float GetLoadingProgress() {
        return UIRootComponent.LoadingProgress;
    }
    #endregion

    #region ConnectImage
    public void ShowConnentImage () {
        UIRootComponent.ConnectImage.Show();
    }

    public void HideConnectImage() {
        UIRootComponent.ConnectImage.Hide();
    }
    #endregion
}
