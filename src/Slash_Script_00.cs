using UnityEngine;
using System.Collections;

/// <summary>
/// After a quarter-second start-up, fades out at 4 alpha per second, about a quarter second from
/// full, while spinning and growing.
/// </summary>
public class Slash_Script_00 : MonoBehaviour {
    bool  m_startItUp         = false;
    float m_alpha             = 1.0f;
    float m_alpha_Decrementer = 4.0f;

    // Use this for initialization
    void Start()
    {

    }

    void Awake()
    {
        StartCoroutine(StartUpEffects());
    }

    IEnumerator StartUpEffects()
    {
        yield return new WaitForSeconds(0.25f);
        // sharedMaterial changes every object using this material, not only this one.
        gameObject.GetComponent<Renderer>().sharedMaterial.SetColor("_TintColor", new Color(1.0f, 0.95f, 0.95f, 1.0f));
        gameObject.transform.RotateAroundLocal(new Vector3(0.0f, 0.0f, 1.0f), Random.Range(0, 360));
        m_startItUp = true;
    }

    // Update is called once per frame
    void Update()
    {
        // The fade waits for the start-up tint and rotation.
        if (!m_startItUp) return;
        m_alpha -= m_alpha_Decrementer * Time.deltaTime;
        gameObject.GetComponent<Renderer>().sharedMaterial.SetColor("_TintColor", new Color(1.0f, 0.75f, 0.75f, m_alpha));
        gameObject.transform.RotateAroundLocal(new Vector3(0.0f, 0.0f, 1.0f), 42.0f* Time.deltaTime);
        // Growth is 7.5% per frame until scale x goes past 3.
        if(gameObject.transform.localScale.x <= 3.0f)
        {
            gameObject.transform.localScale *= 1.075f;
        }

        
        if(m_alpha <= 0)
        {
            Destroy(gameObject);
            // A parent is required; with none this line throws.
            Destroy(gameObject.transform.parent.gameObject);
        }
    }

}
