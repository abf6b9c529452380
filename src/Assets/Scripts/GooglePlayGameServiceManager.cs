/*
 * Wraps Google Play Games sign-in through Unity's Social API. Awake clears IsLogin and activates
 * PlayGamesPlatform as the active social platform, and Start then calls Login. IsLogin mirrors the
 * last authentication result. Logout, GetImage and GetName act only while the local user is
 * authenticated, and the getters return null otherwise.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class GooglePlayGameServiceManager : Singleton<GooglePlayGameServiceManager> {

    public bool IsLogin { get; set; }

    void Awake()
    {
        IsLogin = false;
        PlayGamesPlatform.Activate();
    }

    void Start()
    {
        Login();
    }

    public void Login()
    {
        if(!Social.localUser.authenticated)
        {
            // Authentication finishes asynchronously, so IsLogin stays false until LoginCallBack
            // receives the result.
            Social.localUser.Authenticate((bool result) => {
                LoginCallBack(result);
            });
        }
        else
        {
            IsLogin = true;
        }
    }

    public void LoginCallBack(bool result)
    {
        IsLogin = result;
    }

    public void Logout()
    {
        if(Social.localUser.authenticated)
        {
            ((PlayGamesPlatform)Social.Active).SignOut();
            IsLogin = false;
        }
    }

    public Texture2D GetImage()
    {
        if(Social.localUser.authenticated)
        {
            return Social.localUser.image;
        }
        return null;
    }

    public string GetName()
    {
        if(Social.localUser.authenticated)
        {
            return Social.localUser.userName;
        }
        return null;
    }
}
