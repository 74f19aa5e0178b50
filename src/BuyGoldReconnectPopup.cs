/*
 * Holds the player on a connection screen until the internet checker reports a connection, then
 * closes and answers "connected" through the inherited callback. A coroutine started in Start
 * keeps triggering a check and waits for it to finish. It then shows either a failure message with
 * a 7-second pause or a success state. The close button answers "cancelled" instead, and app pause
 * and resume can start the checking coroutine again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JungleCubes;
using UnityEngine;

public class BuyGoldReconnectPopup : SnapSidePopup
{
    public TextCtrl PopupMessage;
    public InternetChecker ConnectionChecker;

    /// <summary>
    /// Cleared on the first close press, so "cancelled" is sent at most once.
    /// </summary>
    bool isOpen = true;

    public override void Start()
    {
        base.Start();

        toShow = true;

        StartCoroutine(internetConnectionChecker());
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (isOpen && buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            isOpen = false;
            PopupInSceneManager.inst.DespawnPopup(this);
            callback("cancelled");
            return true;
        }

        return false;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            StartCoroutine(internetConnectionChecker());
        }
        else
        {
            //resumed back from opening facebook/app store link
            if (ConnectionChecker.ConnectivityStatus != InternetStatus.Connected)
            {
                // On resume, checking restarts only when the checker does not already report a
                // connection.
                StartCoroutine(internetConnectionChecker());
            }
        }
    }

    IEnumerator internetConnectionChecker()
    {
        // If the status is already Connected, the body never runs and this coroutine sends no
        // callback.
        while (ConnectionChecker.ConnectivityStatus != InternetStatus.Connected)
        {
            ConnectionChecker.CheckInternet();

            Animator animator = transform.FindChild("Anim/Content/ConnectingStatus/Anim").GetComponent<Animator>();
            animator.SetBool("CheckSignal", false);

            PopupMessage.Text = "Please wait while we\nconnect you to the store..";

            //checking
            yield return new WaitForSeconds(1.5f);

            // After the fixed 1.5-second pause, this waits frame by frame while the check is still
            // in progress.
            while (ConnectionChecker.ConnectivityStatus == InternetStatus.IsChecking)
            {
                yield return null;
            }

            Debug.LogWarning("BuyGoldReconnectPopup.internetConnectionChecker Pass Checking ");

            if (ConnectionChecker.ConnectivityStatus == InternetStatus.NoConnectivity ||
                ConnectionChecker.ConnectivityStatus == InternetStatus.BadInternet)
            {
                animator.SetBool("CheckSignal", true);

                Debug.LogWarning("BuyGoldReconnectPopup.internetConnectionChecker NO Connection ");
                PopupMessage.Text = "We are sorry but no internet\nconnectivity detected.\n\nPlease check your device\nsettings and try again."; ;

                // After a failure it waits 7 seconds before the loop triggers another check.
                yield return new WaitForSeconds(7f);
            }
            else if (ConnectionChecker.ConnectivityStatus == InternetStatus.Connected)
            {
                animator.SetTrigger("TriggerConnected");
                PopupMessage.Text = "Connection successful.";

                // The loop ends after this pass because the status is Connected.
                PopupInSceneManager.inst.DespawnPopup(this);
                callback("connected");
            }
        }
    }
}
