/*
 * Shows a score panel with best and recent scores from PlayerPrefs, a copy of the player's hero,
 * and a column of score rows. Awake caches the labels, makes the close button call
 * ShowScores(false) and gets the hero from GuiGlobals. ShowScores(true) activates the panel and
 * calls PopulateHighScores, which clears old rows, starts the delayed row creation and copies the
 * hero's look. Disabling the panel hides the copy and clears the rows again.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Container high scores.
/// Display top 5 scores
/// </summary>
public class ContainerHighScores : MonoBehaviour {

	#region PUBLIC
	//_ PREFABS _________________________
	public GameObject HighScoreItem;
	#endregion

	#region PRIVATE
	//_ NGUI ____________________________
	private UILabel _bestScore;
	private UILabel _recentScore;
	private UILabel _nameText;
	private UIButton _closeButton;
	
	//_ PREFABS _________________________
	private ContainerHero _heroObject;
	private ContainerHero _hero;
	private GameObject _topScores;
	/// <summary>
	/// Its length, 5, sets how many rows _PopulateAfterDelay adds.
	/// </summary>
	private PaneHighScore[] _highScores = new PaneHighScore[5];
	#endregion

	#region CLASS_METHODS

	void Awake()
	{
		_bestScore = transform.FindChild("BestScore/Text").GetComponent<UILabel>();
		_recentScore = transform.FindChild("RecentScore/Text").GetComponent<UILabel>();
		_nameText = transform.FindChild("PlayerHero/Text").GetComponent<UILabel>();
		_heroObject = transform.FindChild("PlayerHero/Hero").GetComponent<ContainerHero>();
		_topScores = transform.FindChild("TopScores").gameObject;

		_closeButton = transform.FindChild("CloseButton").GetComponent<UIButton>();
		EventDelegate.Add(_closeButton.onClick, delegate{ 
			ShowScores(false);
		});

		_hero = GuiGlobals.Instance.GetHero().GetComponent<ContainerHero>();
		_heroObject.gameObject.SetActive(false);
	}

	void Start ()
	{
	}

	void Update () 
	{
	}

	void _UpdateHero()
	{
		_heroObject.CopyHero(_hero);
		_heroObject.gameObject.SetActive(true);
	}

	public void PopulateHighScores()
	{
		_ClearArray();
		// ShowScores activates the panel before this call; a coroutine cannot start on an inactive
		// object.
		StartCoroutine(_PopulateAfterDelay());
		_UpdateHero();

		ulong recentScore = 0;
		ulong bestScore = 0;

		if(PlayerPrefs.HasKey("Recent_Score"))
		{
			string recent = PlayerPrefs.GetString("Recent_Score");
			// Scores are stored as strings; a missing key leaves 0, and text that is not an
			// unsigned number makes Convert.ToUInt64 throw.
			recentScore = Convert.ToUInt64(recent);
		}
		if(PlayerPrefs.HasKey("Best_Score"))
		{
			string best = PlayerPrefs.GetString("Best_Score");
			bestScore = Convert.ToUInt64(best);
		}

		_bestScore.text = bestScore.ToString();
		_recentScore.text = recentScore.ToString();
	}

	IEnumerator _PopulateAfterDelay()
	{
		yield return new WaitForSeconds(0.2f);
		GameObject obj = null;
		for(int i = 0; i < _highScores.Length; i++)
		{
			obj = NGUITools.AddChild(_topScores, HighScoreItem);
			// Rows stack downward 28 units apart: i = 0 sits at 0, i = 4 at -112.
			obj.transform.localPosition = new Vector3(0f, i * -28f, 0f);
		}
	}

	void _ClearArray()
	{
		_DestroyAllChildren(_topScores.transform);
		Array.Clear(_highScores, 0, _highScores.Length);
	}

	public void ShowScores(bool b = true)
	{
		gameObject.SetActive(b);
		if(b) PopulateHighScores();
	}

	void OnDisable()
	{
		_heroObject.gameObject.SetActive(false);
		_ClearArray();
	}

	void OnEnable()
	{
	}

	void _DestroyAllChildren(Transform parent)
	{
		if(parent == null) return;
		// Always destroys child 0, because DestroyImmediate removes it at once and the next child
		// moves into index 0.
		for(int i = parent.childCount; i > 0; --i)
			DestroyImmediate(parent.GetChild(0).gameObject);
	}

	public void UpdateRecent(int n)
	{
		// Changes only the label; the stored score in PlayerPrefs is left as it is.
		_recentScore.text = n.ToString();
	}
	#endregion
}
