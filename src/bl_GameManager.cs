/*
 * Runs the game session. It fades the screen in on load, resets the static GameStarted flag that
 * the camera reads, and toggles pause and a saved audio mute. It fills the game-over panel from
 * the score manager's totals, then fades to opaque and reloads the active scene. GameStarted is
 * reset in Awake because static fields keep their values across a scene reload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;



/// <summary>
/// Order 300 makes this component's Awake and Update run after scripts with a lower order, such as
/// the default 0.
/// </summary>
[DefaultExecutionOrder(300)]
public class bl_GameManager : MonoBehaviour {

    #region Public members
    [Header("References")]
    [SerializeField] AudioClip GameOverSound = null;
    [SerializeField] AudioSource BackgroundSource = null;
    [SerializeField] CanvasGroup FadeAlpha = null;
    [SerializeField] Text InitText = null;
    [SerializeField] Text FinalScoreText = null;
    [SerializeField] Text LastBestScoreText = null;
    [SerializeField] GameObject GameOverUI = null;
    [SerializeField] GameObject NewBestScoreUI = null;
    [SerializeField] Image PauseImage = null;

    [Range(10, 100)]
    [SerializeField] float m_Gravity = 25f;
    #endregion

    #region Properties
    public static bl_GameManager Instance
    {
        get
        {
            // Looks the instance up lazily with a scene scan; the result is null if the scene has
            // no bl_GameManager.
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<bl_GameManager>();
            }
            return m_Instance;
        }
    }

    #endregion

    #region Private members
    static bl_GameManager m_Instance = null;
    bl_ScoreManager ScoreManager;
    public static bool GameStarted = false;
    bool audioPause;
    const string AudioPauseKey = "jumpbox.nornerio.audiopause";
    bool isPause = false;
    bool GameDestroyed;
    #endregion

    #region Unity Methods
    void Awake()
    {
        // At the start of the game let`s stop the game start
        GameStarted = false;
        // Start fully covered so Fade(true) reveals the scene, lowering alpha 2 per second (about
        // half a second).
        FadeAlpha.alpha = 1;
        StartCoroutine(Fade(true)); //Make a fade in
        InitText.text = bl_Utils.IsMobile ? "Perfect Timing" : "Perfect Timing";
        GameOverUI.SetActive(false);
        ScoreManager = bl_ScoreManager.Instance;

        // Restores the saved mute choice, defaulting to unmuted when nothing is stored.
        audioPause = bl_Utils.PlayerPrefsX.GetBool(AudioPauseKey, false);
        AudioListener.pause = audioPause;
        PauseImage.color = audioPause ? bl_Utils.ColorUtils.HexToColor("FF335F") : Color.white;
    }

    void Start()
    {
        Physics.gravity = new Vector3(0, -m_Gravity, 0);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// called at the first OnMouse, hides the start text
    /// </summary>
    public void OnStartGame()
    {
        InitText.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        GameDestroyed = true;
    }

    /// <summary>
    /// Called when player dead
    /// </summary>
    public void GameOver()
    {
        // GameDestroyed is set in OnDestroy, so calls that arrive after this object is torn down
        // do nothing.
        if (ScoreManager == null || NewBestScoreUI == null || GameDestroyed) { return; }

        // HasNewBestScore compares the current best with the best read at load, so "last best" is
        // the record from before this session.
        NewBestScoreUI.SetActive(ScoreManager.HasNewBestScore);
        FinalScoreText.text = string.Format("SCORE\n<size=50>{0}</size>", ScoreManager.GetScore);
        if (ScoreManager.HasNewBestScore)
        {
            LastBestScoreText.text = string.Format("LAST BEST SCORE: <b>{0}</b>", ScoreManager.GetLastBestScore);
        }
        else
        {
            LastBestScoreText.text = string.Format("BEST SCORE: <b>{0}</b>", ScoreManager.GetLastBestScore);
        }
        GameOverUI.SetActive(true);

        // Played at the main camera; skipped rather than throwing if the scene has none.
        if (GameOverSound != null && Camera.main != null)
        {
            AudioSource.PlayClipAtPoint(GameOverSound, Camera.main.transform.position);
        }
        // FinalShake raises the camera's shake amplitude to 1.5 before shaking.
        FindObjectOfType<bl_CameraMovement>().FinalShake();

    }

    public void PlayServiceLogin()
    {

    }

    /// <summary>
    /// Pause
    /// </summary>
    public void Pause()
    {
        // Pausing is ignored while the tutorial runs, because the tutorial sets Time.timeScale
        // itself.
        if (bl_Tutorial.isTutorial)
            return;

        isPause = !isPause;
        Time.timeScale = (isPause) ? 0 : 1;
        // Unpausing restores the player's mute choice rather than always turning audio back on.
        AudioListener.pause = (isPause) ? isPause : audioPause;
    }

    public void ChangeAudio()
    {
        audioPause = !audioPause;
        AudioListener.pause = audioPause;
        PauseImage.color = (audioPause) ? bl_Utils.ColorUtils.HexToColor("FF335F") : Color.white;
        // Saved at once so the mute choice survives the scene reload in TryAgain.
        bl_Utils.PlayerPrefsX.SetBool(AudioPauseKey, audioPause);
    }

    public void TryAgain()
    {
        StartCoroutine(LoadAgain());
    }

    IEnumerator LoadAgain()
    {
        // Raises alpha by 2 per second before reloading. Time.deltaTime is scaled, so with
        // Time.timeScale at 0 the alpha does not advance.
        while (FadeAlpha.alpha < 1)
        {
            FadeAlpha.alpha += Time.deltaTime * 2;
            yield return null;
        }
        // Reloading the scene rebuilds every object; only static fields such as GameStarted and
        // the tutorial flag carry over.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    IEnumerator Fade(bool FadeOut)
    {
        // FadeOut true lowers alpha, which uncovers the scene; false raises it.
        if (FadeOut)
        {
            while (FadeAlpha.alpha > 0)
            {
                FadeAlpha.alpha -= Time.deltaTime * 2;
                yield return null;
            }
        }
        else
        {
            while (FadeAlpha.alpha < 1)
            {
                FadeAlpha.alpha += Time.deltaTime * 2;
                yield return null;
            }
        }
    }

    #endregion
}
