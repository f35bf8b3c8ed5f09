/*
 * Keeps a ring of ten pooled floating score texts, created in Start under a UI panel. SetText
 * activates the next text in the ring and sends it drifting from the target's world position along
 * negative z at speed 40. It then advances the index modulo the pool size, so the eleventh call
 * reuses the first text. It also shows a player name label in upper case.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class bl_UIManager : MonoBehaviour
{
    #region Public members
    [SerializeField] GameObject FloatingTextPrefab = null;
    [SerializeField] Transform FloatingTextPanel = null;
    [SerializeField] private Text PlayerNameText = null;
    #endregion

    #region Private members
    List<bl_FloatingText> FloatingTextPool = new List<bl_FloatingText>();
    int CurrentFloatingText = 0;
    static bl_UIManager m_Instance = null;
    #endregion

    #region Properties
    public static bl_UIManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<bl_UIManager>();
            }
            return m_Instance;
        }
    }
    #endregion

    #region Unity Methods
    void Start()
    {
        InstanceTextPooling();
    }
    #endregion

    #region Public Functions
    void InstanceTextPooling()
    {
        for (int i = 0; i < 10; i++)
        {
            GameObject go = Instantiate(FloatingTextPrefab) as GameObject;
            // Passing false keeps the prefab's local layout under the panel instead of its world
            // position.
            go.transform.SetParent(FloatingTextPanel, false);
            FloatingTextPool.Add(go.GetComponent<bl_FloatingText>());
            go.SetActive(false);
        }
    }

    public void SetName(string n)
    {
        PlayerNameText.text = n.ToUpper();
    }
    #endregion

    #region Public Methods
    public void SetText(Transform t, int points)
    {
        FloatingTextPool[CurrentFloatingText].gameObject.SetActive(true);
        bl_FloatingText.Info info = new bl_FloatingText.Info();
        info.FloatDirection = -Vector3.forward;
        info.Delay = 0;
        info.InitPosition = t.position;
        info.Speed = 40;
        info.Text = string.Format("+{0}", points);
        FloatingTextPool[CurrentFloatingText].Instance(info);
        // Wraps around, so a text still floating when its turn comes again is reused.
        CurrentFloatingText = (CurrentFloatingText + 1) % FloatingTextPool.Count;
    }
    #endregion
}
