/*
 * Keeps the current score, the best score stored in PlayerPrefs, and the level. SetPoint is where
 * scoring enters: it adds the points, saves a new record immediately, plays a sound, updates the
 * texts, shakes the camera and checks for a level change. A new level sets the camera speed from
 * the Levels table and plays a notifier animation. LastBestScore is fixed at load so game over can
 * tell whether a record was set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class bl_ScoreManager : MonoBehaviour
{
    #region Public Methods
    [Header("References")]
    [SerializeField] private Text ScoreText = null;
    [SerializeField] private Text BestScoreText = null;
    [SerializeField] AudioClip PointSound = null;
    [SerializeField] AudioClip MaxPointSounds = null;
    [SerializeField] AudioClip NewLevelSound = null;
    [SerializeField] Animator LevelNotifier = null;
    [Header("Settings")]
    public int MaxPoint = 10;
    public List<LevelInfo> Levels = new List<LevelInfo>();
    #endregion

    #region Properties
    public static bl_ScoreManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<bl_ScoreManager>();
            }
            return m_Instance;
        }
    }

    public int GetScore
    {
        get { return CurrentScore; }
    }

    public bool HasNewBestScore
    {
        get { return (BestScore > LastBestScore); }
    }

    public int GetLastBestScore
    {
        get { return LastBestScore; }
    }
    #endregion

    #region Private Members
    private int CurrentScore;
    private int BestScore;
    public const string BestScoreKey = "jumpbox.nornerio.bestscore";
    private int LastBestScore = 0;
    private bl_CameraMovement CameraMovement;
    private int CurrentLevel = 0;
    private int LastLevel = 0;
    private static bl_ScoreManager m_Instance = null;
    #endregion

    #region Unity Methods
    void Awake()
    {
        BestScore = PlayerPrefs.GetInt(BestScoreKey, 0);
        // Fixed for the session; only BestScore moves as the score climbs.
        LastBestScore = BestScore;
        BestScoreText.text = string.Format("BEST SCORE: {0}", BestScore);
        CameraMovement = FindObjectOfType<bl_CameraMovement>();
    }
    #endregion

    #region Public Functions
    public void SetPoint(int point)
    {
        CurrentScore += point;
        if (CurrentScore > BestScore)
        {
            // Written on every point that beats the record, not only at game over.
            PlayerPrefs.SetInt(BestScoreKey, CurrentScore);
            BestScore = CurrentScore;
            BestScoreText.text = string.Format("BEST SCORE: {0}", BestScore);
        }

        // A landing scores MaxPoint only at the platform centre, so this picks the special sound
        // for a perfect hit.
        bool isMax = (point == MaxPoint);
        if (PointSound && Camera.main != null)
        {
            AudioSource.PlayClipAtPoint(isMax ? MaxPointSounds : PointSound, Camera.main.transform.position);
        }

        if (ScoreText)
        {
            ScoreText.text = string.Format("SCORE: {0}", CurrentScore);
        }

        CameraMovement.Shake();
        CalculateLevel();
    }

    void CalculateLevel()
    {
        // Once the last level index is reached, no further level changes happen.
        if (CurrentLevel >= Levels.Count - 1)
        {
            Debug.Log("Game End");
            return;
        }

        // Crossing uses a strict greater-than. Example with ScoreNeeded 0, 10 and 25 at level 0
        // and a score of 12: i=0 matches with no change, i=1 becomes the new level and fires
        // OnNewLevel, and i=2 fails. Crossing several thresholds in one call fires OnNewLevel for
        // each.
        for (int i = 0; i < Levels.Count; i++)
        {
            if (CurrentLevel > i)
                continue;

            if (CurrentScore > Levels[i].ScoreNeeded)
            {
                CurrentLevel = i;
                if(LastLevel != i)
                {
                    OnNewLevel();
                }
            }
        }
    }

    void OnNewLevel()
    {
        CameraMovement.MoveSpeed = Levels[CurrentLevel].Speed;
        LastLevel = CurrentLevel;
        // Playing "Show" from normalized time 0 restarts it even if it is already playing.
        LevelNotifier.Play("Show", 0, 0);

        if (NewLevelSound && Camera.main != null)
        {
            AudioSource.PlayClipAtPoint(NewLevelSound, Camera.main.transform.position);
        }
    }
    #endregion

    /// <summary>
    /// Editor menu action that spaces level speeds evenly from 2.5 in steps of 4.5/count. With 5
    /// levels the speeds are 2.5, 3.4, 4.3, 5.2 and 6.1.
    /// </summary>
    [ContextMenu("Setup Speed")]
    void SetupLevelSpeed()
    {
        float defaultSpeed = 4.5f;
        float speedSpace = defaultSpeed / Levels.Count;
        float currentSpeed = 2.5f;
        for (int i = 0; i < Levels.Count; i++)
        {
            Levels[i].Speed = currentSpeed;
            currentSpeed += speedSpace;
        }
    }

    [System.Serializable]
    public class LevelInfo
    {
        public int ScoreNeeded;
        public float Speed = 1;
    }
}
