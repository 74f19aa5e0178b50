/*
 * Wraps CYROTO login and logout around one static pending callback. Login stores the caller's
 * callback. On success, onLoginCallback refreshes user and friend progress and raises
 * OnLoginSucessEvent; in every case it then calls and clears the callback.
 */
using UnityEngine;
using System;

public class LoginHelper : MonoBehaviour
{
    private static System.Action<bool> loginCallback;
    public static event System.Action OnLoginSucessEvent;
    private static LoginHelper instance;

    /// <summary>
    /// Lazily creates a GameObject named LoginHelper that holds the single instance.
    /// </summary>
    public static LoginHelper GetInstance()
    {
        if(instance == null)
        {
            instance = new GameObject("LoginHelper").AddComponent<LoginHelper>();
        }
        return instance;
    }
    public bool IsLoggingIn()
    {
        return loginCallback != null;
    }
    public void Login(System.Action<bool> loginCallback)
    {
        // A second Login before the first completes replaces the earlier callback, which is then
        // never called.
        LoginHelper.loginCallback = loginCallback;
        CYROTO.Login(onLoginCallback);
    }

    public void Logout()
    {
        CYROTO.Logout();
        // Progress is rebuilt after logout so the local model follows CYROTO's store.
        updateUserProgressData();

        AnalyticsHelper.getInstance().FBLogout();
        StandardEventWrapper.GetInstance().LogoutEvent();
    }
    private void onLoginCallback(bool success)
    {
        if(success)
        {
            AnalyticsHelper.getInstance().FBLogin();

            updateUserProgressData();
            updateFriendProgressData();
            if(OnLoginSucessEvent != null)
            {
                OnLoginSucessEvent();
            }
        }
        if(loginCallback != null)
        {
            loginCallback(success);
        }
        // Cleared after the call, so IsLoggingIn turns false even on failure.
        loginCallback = null;
    }

    private void updateUserProgressData()
    {
        var playerProgress = new UserProgress();
        playerProgress.GenerateFromPlayerProgress(CYROTO.PlayerProgressStore.GetPlayerProgress());
        UserProgressHandler.GetInstance().Controller.SetUserDataModel(playerProgress);
    }
    private void updateFriendProgressData()
    {
        FriendProgressHandler.GetInstance().Initialize();
    }
}
