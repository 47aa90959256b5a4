/*
 * Fades a blue tint on the shared material from 0.75 alpha at 0.7 per second, about 1.07 seconds,
 * then destroys itself and its parent; every renderer sharing the material sees the change.
 */
using UnityEngine;

public class Slash_Script_01 : MonoBehaviour {
    float m_alpha             = 0.75f;
    float m_alpha_Decrementer = 0.7f;

    // Use this for initialization
    void Start()
    {

    }

    void Awake()
    {
        gameObject.GetComponent<Renderer>().sharedMaterial.SetColor("_TintColor", new Color(0.35f, 0.65f, 1.0f, 0.75f));
    }

    // Update is called once per frame
    void Update()
    {
        m_alpha -= m_alpha_Decrementer * Time.deltaTime;
        gameObject.GetComponent<Renderer>().sharedMaterial.SetColor("_TintColor", new Color(0.35f, 0.65f, 1.0f, m_alpha));
        // Scale grows 2% per frame only while x is at most 0.05.
        if(gameObject.transform.localScale.x <= 0.05)
        {
            gameObject.transform.localScale *= 1.02f;
        }
        if(m_alpha <= 0.0f)
        {
            Destroy(gameObject);
            Destroy(gameObject.transform.parent.gameObject);
        }
    }

}
