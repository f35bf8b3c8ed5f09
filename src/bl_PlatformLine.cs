/*
 * Manages one lane of platforms sliding in a single direction. Awake gathers the child platforms,
 * including inactive ones. Start lays them out PlatformSpace apart from the lane's starting edge
 * and re-inserts each with a new colour and width. A platform hitting a Respawn trigger goes back
 * to the starting edge alone; the lane hitting one asks the manager to move it behind the other
 * lanes.
 */
using System.Collections.Generic;
using UnityEngine;

public class bl_PlatformLine : MonoBehaviour
{
    #region Public members
    [Range(1, 25)]
    public float MoveSpeed = 0;
    #endregion

    #region Unity Methods
    void Awake()
    {
        PlatformManager = FindObjectOfType<bl_PlatformManager>();
        m_Platforms.AddRange(transform.GetComponentsInChildren<bl_Platform>(true));
    }

    void Start()
    {
        // Start runs after every Awake at load, so the manager's OrderLines has already set m_Side
        // by this point.
        OrderPlatforms();
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.transform.tag == "Respawn")
        {
            PlatformManager.ResetLine(this);
        }
    }
    #endregion

    #region Public Methods
    public void OrderPlatforms()
    {
        // A Right lane starts at the range's x, a Left lane at its y. With (-7, 7) and spacing
        // 1.7, Right gives -7, -5.3, -3.6 and Left gives 7, 5.3, 3.6.
        float LinePosition = (m_Side == PlatformLineSide.Right) ? PlatformManager.PlatformLineRange.x : PlatformManager.PlatformLineRange.y;
        for (int i = 0; i < m_Platforms.Count; i++)
        {
            m_Platforms[i].Transform.localPosition = new Vector3(LinePosition, 0, 0);
            if (m_Side == PlatformLineSide.Right)
            {
                LinePosition += PlatformManager.PlatformSpace;
            }
            else
            {
                LinePosition -= PlatformManager.PlatformSpace;
            }
            m_Platforms[i].ReInsert();
        }
    }

    public void ResetPlatform(bl_Platform p)
    {
        float LinePosition = 0;
        if (m_Side == PlatformLineSide.Right)
        {
            LinePosition = PlatformManager.PlatformLineRange.x;
            // A recycled platform goes back to the starting edge regardless of where the others
            // are.
            p.Transform.localPosition = new Vector3(LinePosition, 0, 0);

        }
        else
        {
            LinePosition = PlatformManager.PlatformLineRange.y;
            p.Transform.localPosition = new Vector3(LinePosition, 0, 0);
        }
        p.ReInsert();
    }
    #endregion

    #region Public Members
    public bool PlayerInside
    {
        get { return m_PlayerInside; }
        set { m_PlayerInside = value; }
    }
    #endregion

    #region Private Members
    bl_PlatformManager PlatformManager;
    bool m_PlayerInside;

    [HideInInspector]
    public PlatformLineSide m_Side = PlatformLineSide.Right;
    List<bl_Platform> m_Platforms = new List<bl_Platform>();
    #endregion
}
