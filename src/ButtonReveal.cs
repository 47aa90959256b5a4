/*
 * Shows a panel with an image and a label. It slides up from _startPos to _endPos in half a
 * second, waits 2.5 seconds, and slides back over one second. It then turns itself off, runs the
 * callback and destroys its object. Each show tween's finish handler adds the return tween, whose
 * own finish handler does the cleanup.
 */
using UnityEngine;

public class ButtonReveal : MonoBehaviour
{
    private UISprite _item;
    private UILabel _label;
    private VoidCallback _cb;
    private Vector3 _startPos = new Vector3(0, -15, 0);
    private Vector3 _endPos = new Vector3(0, 15, 0);

    void Awake()
    {
        _item = this.transform.FindChild("Item").GetComponent<UISprite>();
        _label = this.transform.FindChild("Label").GetComponent<UILabel>();
    }

    void Start()
    {
        transform.localPosition = _startPos;
    }

    void Update() { }

    public void SetCallback(VoidCallback cb)
    { _cb = cb; }

    public void SetLabel(string msg)
    {
        _label.text = msg;
    }

    public void SetImage(string spriteName)
    {
        _item.spriteName = spriteName;
        _item.MakePixelPerfect();
    }

    public void ShowTutorial(string msg, string sprite)
    {
        // Resetting the position first makes every show start from the bottom point.
        transform.localPosition = _startPos;
        SetLabel(msg);
        SetImage(sprite);
        gameObject.SetActive(true);


        TweenPosition tween = TweenPosition.Begin(gameObject, 0.5f, _endPos);
        EventDelegate.Add(tween.onFinished, _SlowHideTutorial);
    }

    public void ShowTutorial()
    {
        transform.localPosition = _startPos;
        gameObject.SetActive(true);

        TweenPosition tween = TweenPosition.Begin(gameObject, 0.5f, _endPos);
        EventDelegate.Add(tween.onFinished, _SlowHideTutorial);
    }

    protected void _SlowHideTutorial()
    {
        // A new TweenPosition is added with a delay, so the panel stays at the top for 2.5 seconds
        // before sliding back.
        TweenPosition tp = gameObject.AddComponent< TweenPosition>();
        tp.delay = 2.5f;
        tp.from = _endPos;
        tp.to = _startPos;
        tp.duration = 1f;

        EventDelegate.Add(tp.onFinished, _ResetTween);
        tp.Play();
    }

    protected void _ResetTween()
    {
        gameObject.SetActive(false);
        if (_cb != null)
            _cb();

        // The callback runs before the object is destroyed, and each instance shows only once.
        DestroyImmediate(gameObject);
    }
}
