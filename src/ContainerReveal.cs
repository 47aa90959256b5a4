/*
 * Shows reveal popups one at a time. ShowTutorial builds a ButtonReveal from the RevealItem prefab
 * and either shows it at once or queues it. Update shows the next queued popup after
 * OnFinishedReveal, given to each button as its callback, clears _isShowing.
 */
using UnityEngine;
using System.Collections.Generic;

public class ContainerReveal : MonoBehaviour 
{
    public GameObject RevealItem;

    private List<ButtonReveal> _revealsQueue;
    private bool _isShowing = false;

    void Awake()
    {
        _revealsQueue = new List<ButtonReveal>();
    }

    void Update()
    {
        if (_isShowing) 
        {
            return;
        }
        if (_revealsQueue.Count <= 0) { return; }
        // Destroyed entries compare equal to null and are dropped, one per frame.
        if (_revealsQueue[0] == null)
        {
            _revealsQueue.RemoveAt(0);
            return;
        }
        _revealsQueue[0].ShowTutorial();
        _revealsQueue.RemoveAt(0);
        _isShowing = true;
    }

    public void ShowTutorial(string msg, string sprite)
    {
        GameObject obj = NGUITools.AddChild(this.gameObject, RevealItem);
        ButtonReveal btn = obj.GetComponent<ButtonReveal>();
        btn.SetCallback(OnFinishedReveal);

        btn.SetImage(sprite);
        btn.SetLabel(msg);

        if (!_isShowing && _revealsQueue.Count == 0)
        {
            btn.ShowTutorial();
            _isShowing = true;
        }
        else //queue
        {
            _revealsQueue.Add(btn);
        }
        
    }

    public void OnFinishedReveal()
    {
        _revealsQueue.TrimExcess();
        _isShowing = false;
    }
}
