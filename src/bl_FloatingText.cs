using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class bl_FloatingText : MonoBehaviour
{
    Text m_Text;
    Info m_Info;

    /// <summary>
    /// Shows the text at InitPosition; after Delay it floats and fades out, then hides its object.
    /// </summary>
    public void Instance(Info info)
    {
        m_Info = info;
        if (m_Text == null) { m_Text = GetComponent<Text>(); }
        m_Text.text = info.Text;
        transform.position = info.InitPosition;
        StopCoroutine("FloatEffect");
        StartCoroutine("FloatEffect");
    }

    /// <summary>
    /// Moves Speed units a second along FloatDirection while alpha falls from 1 at 1 per second.
    /// </summary>
    IEnumerator FloatEffect()
    {
        Color c = m_Text.color;
        c.a = 1;
        m_Text.color = c;
        yield return new WaitForSeconds(m_Info.Delay);
        while (c.a > 0)
        {
            c.a -= Time.deltaTime;
            m_Text.color = c;
            transform.position += m_Info.FloatDirection * m_Info.Speed * Time.deltaTime;
            yield return null;
        }
        gameObject.SetActive(false);
    }

    [System.Serializable]
    public class Info
    {
        public Vector3 FloatDirection;
        public float Delay;
        public Vector3 InitPosition;
        public float Speed;
        public string Text;
    }
}
