/*
 * Draws the attached collider's world-space bounds as a solid cube in the editor Scene view,
 * fetching the collider on the first draw.
 */
using UnityEngine;

public class bl_ColliderGizmos : MonoBehaviour
{

    Collider m_Collider;
    public Color m_Color = Color.green;

    void OnDrawGizmos()
    {
        if (m_Collider == null)
        {
            m_Collider = GetComponent<Collider>();
        }

        Gizmos.color = m_Color;
        Gizmos.DrawCube(m_Collider.bounds.center, m_Collider.bounds.size);
    }
}
