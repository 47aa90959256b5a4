using UnityEngine;
using System.Collections;

public class EffectCleanup : MonoBehaviour
{
    public float duration = 2f;

	// Use this for initialization
	void OnEnable () {
        StartCoroutine("_CleanupAfterDelay");
	}

    // Each play enables the pooled effect again and starts its timer; hiding stops the timer, so
    // an effect hidden before its time is given back here.
    void OnDisable () {
        HelperGlobals.Instance.ReturnGameObject(gameObject);
    }

    // Update is called once per frame
    void Update() { }

    IEnumerator _CleanupAfterDelay()
    {
        yield return new WaitForSeconds(duration);
        // Returns the object to the shared pool instead of destroying it, so duration must outlast
        // the effect.
        HelperGlobals.Instance.ReturnGameObject(gameObject);
    }
}
