/*
 * Lays the lanes out in depth and alternates their direction. Awake takes the lanes in
 * FindObjectsOfType order, puts the first at z 0.75 and each next one 3.5 further back, flipping
 * the side each time. ResetLine continues from the same running z and side, so a recycled lane
 * lands behind the last one. The component also supplies the shared ranges, the spacing and a
 * random palette colour.
 */
using System.Collections.Generic;
using UnityEngine;

public class bl_PlatformManager : MonoBehaviour
{

    #region Public members
    public Vector2 PlatformLineRange = new Vector2(-7, 7);
    public Vector2 PlatformSizeRange = new Vector2(0.7f, 1.5f);
    public float PlatformSpace = 1.7f;
    [SerializeField] Color[] ColorPalette = null;
    #endregion
    Vector3 DefaultPositionLine;
    float LastLinePosition;
    bool isSideLeft = false;

    #region Unity Methods
    void Awake()
    {
        m_PlatformsLines.AddRange(FindObjectsOfType<bl_PlatformLine>());
        OrderLines();
    }
    #endregion

    #region Public Methods
    void OrderLines()
    {
        // With three lanes the z values are 0.75, -2.75 and -6.25; the next ResetLine puts that
        // lane at -9.75.
        LastLinePosition = 0.75f;
        for (int i = 0; i < m_PlatformsLines.Count; i++)
        {
            DefaultPositionLine = m_PlatformsLines[i].transform.localPosition;
            m_PlatformsLines[i].transform.localPosition = new Vector3(DefaultPositionLine.x, DefaultPositionLine.y, LastLinePosition);
            m_PlatformsLines[i].m_Side = (isSideLeft) ? PlatformLineSide.Left : PlatformLineSide.Right;
            isSideLeft = !isSideLeft;
            LastLinePosition -= 3.5f;
        }
    }

    public void ResetLine(bl_PlatformLine t)
    {
        DefaultPositionLine = t.transform.localPosition;
        t.transform.localPosition = new Vector3(DefaultPositionLine.x, DefaultPositionLine.y, LastLinePosition);
        t.m_Side = (isSideLeft) ? PlatformLineSide.Left : PlatformLineSide.Right;
        isSideLeft = !isSideLeft;
        LastLinePosition -= 3.5f;
        // Re-laying the platforms after the side changes sends them the new direction from the new
        // starting edge.
        t.OrderPlatforms();
    }

    #endregion

    #region Properties
    public Color GetColor
    {
        get
        {
            // The integer Random.Range excludes its upper bound, so any palette index can come up;
            // the palette must not be empty.
            return ColorPalette[Random.Range(0, ColorPalette.Length)];
        }
    }
    #endregion

    List<bl_PlatformLine> m_PlatformsLines = new List<bl_PlatformLine>();
}
