/*
 * Runs a one-time tutorial. If the saved flag is absent, it waits Delay seconds, shows the first
 * indication and sets Time.timeScale to 0. Each SetDone moves to the next indication, and after
 * the last it hides them all, restores time and saves the flag. The static isTutorial flag lets
 * the game manager refuse to pause meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class bl_Tutorial : MonoBehaviour
{
    public float Delay = 2;
    public List<GameObject> AllIndications = new List<GameObject>();
    public static bool isTutorial = false;
    int CurrentIndication = 0;
    const string TutorialKey = "jumpbox.nornerio.tutorial";

    private void Awake()
    {
        // Reset here because a static flag keeps its value across a scene reload.
        isTutorial = false;
        bool tutorial = bl_Utils.PlayerPrefsX.GetBool(TutorialKey, false);
        if (!tutorial)
        {
            StartCoroutine(StartTutorial());
        }
    }

    IEnumerator StartTutorial()
    {
        // WaitForSeconds counts scaled time, which still advances here because time is frozen only
        // afterwards.
        yield return new WaitForSeconds(Delay);
        isTutorial = true;
        foreach (GameObject go in AllIndications)
        {
            go.SetActive(false);
        }
        AllIndications[CurrentIndication].SetActive(true);
        Time.timeScale = 0;
    }

    public void SetDone()
    {
        CurrentIndication++;
        // With three indications, the first two calls show indexes 1 and 2, and the third call
        // finishes.
        if (CurrentIndication > AllIndications.Count - 1)
        {
            FinishTutorial();
        }
        else
        {
            NextIndication();
        }
    }

    void NextIndication()
    {
        foreach (GameObject go in AllIndications)
        {
            go.SetActive(false);
        }
        AllIndications[CurrentIndication].SetActive(true);
    }

    void FinishTutorial()
    {
        isTutorial = false;
        foreach (GameObject go in AllIndications)
        {
            go.SetActive(false);
        }
        Time.timeScale = 1;
        bl_Utils.PlayerPrefsX.SetBool(TutorialKey, true);
    }

    [ContextMenu("Reset Tutorial")]
    void ResetTutorial()
    {
        // Removing the key makes GetBool fall back to false, so the tutorial shows again on the
        // next load.
        PlayerPrefs.DeleteKey(TutorialKey);
    }
}
