using UnityEngine;
using System.Collections;

public class EffectCleanup : MonoBehaviour
{
    public float duration = 2f;

	// Use this for initialization
	void Start () {
        StartCoroutine("_CleanupAfterDelay");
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
