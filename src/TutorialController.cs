/*
 * Runs a step-by-step tutorial whose steps come from GameDataCenter's tutorial data, indexed by
 * tutorialProgress. Trigger checks the current step's timing and its conditions against a
 * parameter dictionary. ShowTargetTutorial then gathers the step's localized text pages and runs
 * the step's completeFunction names one at a time through Invoke. The functions shown here either
 * call CallNextCompleteFunction themselves or leave it to HidePopup or OnProbedButtonClicked. When
 * the queue is empty, Progress hands out any gift and advances, chaining straight into AUTO-timed
 * steps. A separate option-hint flow reuses the same popup panel and onPopupPressedDel to page
 * through optionHintList.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialController : MonoBehaviour
{
	//Singleton pattern
	private static TutorialController _instance;
	/// <summary>
	/// Returns the first controller whose Awake ran; later instances never replace it.
	/// </summary>
	public static TutorialController Instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
		}
	}
	
	// Use this for initialization
	void Start () 
	{
	}
	
	private const string POPUP_PREFAB_PATH = "TutorialUI/";
	/// <summary>
	/// Seconds that _isClickLocked stays true after a popup or hint page opens, cleared by a
	/// delayed UnlockInput.
	/// </summary>
	private const float LOCK_INPUT_DURATION = 1f;
	public static int LOCK_MENU_UNTIL = 5;
	#region Event Listener Settings
	//Prototype for follow-up function call back
	public delegate void OnPopupPressedDelegate();
	/// <summary>
	/// Runs when the popup's closing tween finishes. ShowPopup sets it to HidePopup and
	/// ShowOptionHints sets it to SetOptionHintPopup, so whichever ran last decides what a close
	/// does.
	/// </summary>
	public OnPopupPressedDelegate onPopupPressedDel;
	
	// Probed event that interact with events from other scripts
	public List<TutorialRecord> tutorialList;
	/// <summary>
	/// Steps are addressed by tutorialProgress; a progress at or past Count means the tutorial is
	/// finished.
	/// </summary>
	public List<TutorialRecord> dataCenterTutorialList
	{
		get
		{
			return GameDataCenter.Instance.TutorialData.tutorialList;
		}
	}
	
	// Tutorial related variables
	public int tutorialProgress;
	public GameObject popupPanel;
	public Sprite popupBG;
	public Sprite popupBGTextOnly;
	/// <summary>
	/// Queue of method names on this component, consumed from the front by
	/// CallNextCompleteFunction.
	/// </summary>
	public List<string> currentCompleteFunctionList = new List<string>();
	/// <summary>
	/// Text pages for the popup, consumed from the front by SetPopupText.
	/// </summary>
	public List<string> currentTextContent = new List<string>();
	public List<TutorialRecord> optionHintList;
	public GameObject optionHint;
	public GameObject clickMaskPanel;
	public bool _isClickLocked;
	private TutorialPopupContent _popupContent;
	private int _currentOptionHintPage;
	
	
	/// <summary>
	/// Call at game start. Hack the progress to avoid reset
	/// </summary>
	public void OnGameStart()
	{
		// Maps the saved index through that raw record's Fallback, so a session resumes at the
		// step the data names; for example, progress 7 with Fallback 5 restarts at 5. An index
		// outside rawDataList is left unchanged.
		if(tutorialProgress < GameDataCenter.Instance.TutorialData.rawDataList.Count)
		{
			tutorialProgress = GameDataCenter.Instance.TutorialData.rawDataList[tutorialProgress].Fallback;
		}
		Trigger(ETutorialTriggerTiming.GAME_START, null);
	}
	
	// Tutorial trigger
	public enum ETutorialTriggerTiming
	{
		AUTO = -1,
		GAME_START,
		LENGTH_TWEEN_FINISH,
		NEW_BODY_PAGE_CLOSE,
		MESSAGE_BOX_CLOSE,
		GROWING_EFFECT_FINISHED,
		CAMERA_BACK_TO_EAT,
		MAX,
	}
	
	// Tutorial click
	public enum ETutorialClickTiming
	{
		NONE = -1,
		LAB_BUTTON_PRESSED,
		PROGFOOD_BUTTON_PRESSED,
		SHOPITEM_BUTTON_PRESSED,
		BUY_BUTTON_PRESSED,
		BUY_CONFIRM_BUTTON_PRESSED,
		PLAYFIELD_BUTTON_PRESSED,
		BRIBELIX_CLICKED,
		CRYSTAL_BUTTON_PRESSED,
		MAX,
	}
	
	/// <summary>
	/// Check if a tutorial is triggerred
	/// </summary>
	/// <param name="triggerTiming">The event you want to experience. To suppress trigger you should pass ETutorialTriggerTiming.AUTO</param>
	/// <param name="param">Extra param set</param>
	public void Trigger(ETutorialTriggerTiming triggerTiming, Dictionary<string, string> param)
	{
		// Once every step is done, all triggers are ignored.
		if(tutorialProgress >= dataCenterTutorialList.Count)
		{
			Debug.LogWarning("Tutorial completed");
			return;
		}
		// When the camera returns while the pending step waits for LENGTH_TWEEN_FINISH, input is
		// locked if any "Length" condition's value equals bodyCount as text (bodyCount 5 against
		// "5"). The method then returns so the step can fire on the length tween instead.
		if(triggerTiming == ETutorialTriggerTiming.CAMERA_BACK_TO_EAT &&
			dataCenterTutorialList[tutorialProgress].triggerTiming == ETutorialTriggerTiming.LENGTH_TWEEN_FINISH)
		{
			//Lock input when the tutorial is about to trggered at neww length
			for(int i = 0; i < dataCenterTutorialList[tutorialProgress].completeCondition.Count; i++)
			{
				if(dataCenterTutorialList[tutorialProgress].completeCondition[i].Key.Contains("Length"))
				{
					if(string.Compare(BodyController.Instance.bodyCount.ToString(), dataCenterTutorialList[tutorialProgress].completeCondition[i].Value) == 0)
					{
						Debug.Log("Lock input for tutorial");
						HeadController.Instance.tutorialLockInput = true;
						return;
					}	
				}
			}
		}
		// Every other path clears the lock, even when the step later fails to match.
		HeadController.Instance.tutorialLockInput = false;
		// AUTO skips the timing check, so the current step is judged on its conditions alone.
		if(triggerTiming != ETutorialTriggerTiming.AUTO && dataCenterTutorialList[tutorialProgress].triggerTiming != triggerTiming)
		{
			return;
		}
		
		//Check if it is ready to play
		TutorialRecord t = dataCenterTutorialList[tutorialProgress];
		bool match = true;
		// A step with no conditions matches at once, even with a null param.
		if(t.completeCondition.Count > 0)
		{
			if(param == null)
			{
				match = false;
			}
			else
			{
				for(int i = 0; i < t.completeCondition.Count; i++)
				{
					// A key may end in a comparison character, so it counts as present if param
					// holds it whole or without its last character.
					if(!param.ContainsKey(t.completeCondition[i].Key)
					   && !param.ContainsKey(t.completeCondition[i].Key.Substring(0, t.completeCondition[i].Key.Length - 1)))
					{
						match = false;
						break;
					}
					string nextKey = t.completeCondition[i].Key;
					// A key ending in '>' needs a param value at least the condition value, and
					// '<' needs at most; equality passes both. Example: key "Length>" with value
					// "5": a param of 4 fails, while 5 or 6 match.
					if(nextKey.Contains(">") || nextKey.Contains("<"))
					{
						//Support for comparison
						string chopedKey = nextKey.Substring(0, nextKey.Length -1);
						int currentValue = int.Parse(param[chopedKey]);
						int conditionalValue = int.Parse(t.completeCondition[i].Value);
						Debug.Log("Real key: " + chopedKey + "; current: " + currentValue + " : " + conditionalValue);
						if( (nextKey.Contains(">") && currentValue < conditionalValue) ||
							(nextKey.Contains("<") && currentValue > conditionalValue))
						{
							//Not match
							match = false;
						}
					}else if(string.Compare(param[t.completeCondition[i].Key].ToLower().Trim(), t.completeCondition[i].Value.ToLower().Trim()) != 0)
					{
						// Plain keys compare case-insensitively after trimming, so " Yes" matches
						// "yes".
						match = false;
						break;
					}
				}
			}
		}

		if(!match)
		{
			return;
		}
		
		// Only a matched step is logged and shown.
		AnalyticManager.Instance.LogEvent("Tutorial_Trigger","Step", tutorialProgress.ToString());
		ShowTargetTutorial(t);
	}
	
	public void ShowTargetTutorial(TutorialRecord _targetTutorial)
	{
		// Copied so that consuming the queue leaves the record's own completeFunction list intact.
		currentCompleteFunctionList = new List<string>(_targetTutorial.completeFunction.ToArray());
		currentTextContent = new List<string>();
		//For candidates
		string key = "Tutorial_" + tutorialProgress + "_";
		int count = 0;
		while(!string.IsNullOrEmpty(LocalizationManager.Instance.GetText(key + count)))
		{
			currentTextContent.Add(LocalizationManager.Instance.GetText(key + count));
			count++;
		}
		
		CallNextCompleteFunction();
	}
	
	public void DumpTriggerParam(Dictionary<string, string> dict)
	{
		foreach(KeyValuePair<string, string> p in dict)
		{
			Debug.Log("param: (" + p.Key + ", " + p.Value);
		}
	}
	
	/// <summary>
	/// Calls the next delegate functions
	/// </summary>
	public void CallNextCompleteFunction()
	{
		// An empty queue finishes the step immediately.
		if(currentCompleteFunctionList.Count == 0)
		{
			//Pass without delay
			Progress();
			return;
		}
		
		string call = currentCompleteFunctionList[0];
		currentCompleteFunctionList.RemoveAt(0);
		// Invoke resolves the name against methods of this component, so each completeFunction
		// entry must name one, such as ShowPopup or LockShop.
		Invoke(call, 0f);
	}
	
	/// <summary>
	/// Change tutorial progress to next state
	/// </summary>
	public void Progress()
	{
		//Send gift to player here
		if(dataCenterTutorialList[tutorialProgress].gift.type != TutorialGift.EGiftType.None)
		{
			// The gift belongs to the step being left, so it is paid before the increment. Only
			// Gem is handled: its param is parsed as an int and added to totalCoin.
			switch(dataCenterTutorialList[tutorialProgress].gift.type)
			{
			   //Assume we only have goods guy
			   case TutorialGift.EGiftType.Gem:
					Debug.Log("Get gem from gift: " + dataCenterTutorialList[tutorialProgress].gift.param);
					AudioManager.Instance.Play(AudioManager.ESFXType.GemCollect);
					GameDataCenter.Instance.BribelixData.bribelixDynamic.totalCoin += int.Parse(dataCenterTutorialList[tutorialProgress].gift.param);
					break;
			}
		}
		
		tutorialProgress++;
		// An AUTO-timed next step starts at once without Trigger's condition check; any other step
		// waits for a matching Trigger.
		if(tutorialProgress < dataCenterTutorialList.Count && dataCenterTutorialList[tutorialProgress].triggerTiming == ETutorialTriggerTiming.AUTO)
		{
			//Trigger another tutorial
			ShowTargetTutorial(dataCenterTutorialList[tutorialProgress]);
		}
	}
	#endregion
	
	#region Popup Panel
	public void ShowPopup()
	{
		// Clicks on the popup are ignored for LOCK_INPUT_DURATION seconds after it opens.
		_isClickLocked = true;
		Invoke("UnlockInput", LOCK_INPUT_DURATION);
		// FastScrollPanel may be absent. When present, it is hidden, paused and locked until
		// HidePopup unlocks it.
		if(FastScrollPanel.Instance != null)
		{
			FastScrollPanel.Instance.isShown = false;
			FastScrollPanel.Instance.Pause();
			FastScrollPanel.Instance.isLocked = true;
		}
		TouchDetect.Instance.IdleHint.SetActive(false);
		popupPanel.SetActive(true);
		//Clear its dock first
		BribelixUtil.DeleteAllChildren(popupPanel.transform.FindChild("ContentDock"));
		
		
		// Content is the prefab at "TutorialUI/" plus the step's UIPrefab, placed under the
		// emptied ContentDock.
		GameObject item = GameObject.Instantiate(Resources.Load(POPUP_PREFAB_PATH + dataCenterTutorialList[tutorialProgress].UIPrefab)) as GameObject;
		item.transform.parent = popupPanel.transform.FindChild("ContentDock");
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		_popupContent = item.GetComponent<TutorialPopupContent>();
		
		// Closing this popup runs HidePopup, which resumes the step's function queue.
		onPopupPressedDel = HidePopup;
		SetPopupContent(dataCenterTutorialList[tutorialProgress]);
	}
	
	public void UnlockInput()
	{
		_isClickLocked = false;
	}
	
	public void SetPopupContent(TutorialRecord record)
	{
		// Clears handlers left by a previous close, so they don't fire when the opening tween
		// ends.
		popupPanel.gameObject.GetComponent<UIPlayTween>().onFinished.Clear();
		
		// The full layout needs both a sprite slot in the content and a sprite in the record. It
		// puts the dock at its TweenPosition "from" and plays tween group 1; otherwise the
		// text-only layout uses "to" and group 0.
		if(_popupContent.sprite != null && record.spriteContent != null)
		{
			//Still contain image
			//Setup the background
			popupPanel.transform.FindChild("BG").gameObject.GetComponent<UI2DSprite>().sprite2D = popupBG;
			popupPanel.transform.FindChild("BG").gameObject.GetComponent<UI2DSprite>().MakePixelPerfect();
			//Setup the dock's position
			popupPanel.transform.FindChild("ContentDock").localPosition = popupPanel.transform.FindChild("ContentDock").gameObject.GetComponent<TweenPosition>().from;
			//Add content
			_popupContent.sprite.sprite2D = record.spriteContent;
			_popupContent.sprite.MakePixelPerfect();
			//Play in group 1
			popupPanel.gameObject.GetComponent<UIPlayTween>().tweenGroup = 1;
			popupPanel.gameObject.GetComponent<UIPlayTween>().resetOnPlay = true;
			popupPanel.gameObject.GetComponent<UIPlayTween>().Play(true);
		}
		else
		{
			//Replace to small background
			popupPanel.transform.FindChild("BG").gameObject.GetComponent<UI2DSprite>().sprite2D = popupBGTextOnly;
			popupPanel.transform.FindChild("BG").gameObject.GetComponent<UI2DSprite>().MakePixelPerfect();
			popupPanel.transform.FindChild("ContentDock").localPosition = popupPanel.transform.FindChild("ContentDock").gameObject.GetComponent<TweenPosition>().to;
			//Play in group 0
			popupPanel.gameObject.GetComponent<UIPlayTween>().tweenGroup = 0;
			popupPanel.gameObject.GetComponent<UIPlayTween>().resetOnPlay = true;
			popupPanel.gameObject.GetComponent<UIPlayTween>().Play(true);
		}
		
		SetPopupText();
	}
	
	public void ShowSmallCanvas()
	{
		// A queue step that switches to the small background and dock position without replaying
		// tweens, then continues.
		popupPanel.transform.FindChild("BG").gameObject.GetComponent<UI2DSprite>().sprite2D = popupBGTextOnly;
		popupPanel.transform.FindChild("ContentDock").localPosition = popupPanel.transform.FindChild("ContentDock").gameObject.GetComponent<TweenPosition>().to;
		CallNextCompleteFunction();
	}
	
	public void ShowFullCanvas()
	{
		// A queue step that switches to the full background and dock position without replaying
		// tweens, then continues.
		popupPanel.transform.FindChild("BG").gameObject.GetComponent<UI2DSprite>().sprite2D = popupBG;
		popupPanel.transform.FindChild("ContentDock").localPosition = popupPanel.transform.FindChild("ContentDock").gameObject.GetComponent<TweenPosition>().from;
		CallNextCompleteFunction();
	}
	
	public void SetPopupText()
	{
		if(_popupContent.text == null || currentTextContent == null || currentTextContent.Count == 0)
		{
			return;
		}
		// Character 10 is a line feed. Real newlines, a literal backslash-n and "/n" in localized
		// text all become line breaks.
		string newLine = string.Empty + (char)10;
   		_popupContent.text.text = currentTextContent[0].Replace("\n", newLine).Replace("\\n", newLine).Replace("/n", newLine);
		// Each call consumes one page.
		currentTextContent.RemoveAt(0);
		
	}
	
	#endregion
	

	
	#region Listener Section
	public void OnPopupPressed()
	{
		if(_isClickLocked)
		{
			return;
		}
	
		//Check text
		if(currentTextContent.Count > 0 && _popupContent.text != null)
		{
			//Just change the content
			SetPopupText();
			
		}else{
			_isClickLocked = true;
			popupPanel.gameObject.GetComponent<UIPlayTween>().onFinished.Clear();
			popupPanel.gameObject.GetComponent<UIPlayTween>().onFinished.Add(new EventDelegate(OnPopupPressedTweenFinished));
			popupPanel.gameObject.GetComponent<UIPlayTween>().Play(false);
			
			// Also slides the option hint out; this is harmless when it is inactive.
			optionHint.GetComponent<TweenPosition>().PlayReverse();
		}
	}
	
	public void OnPopupPressedTweenFinished()
	{
		if(onPopupPressedDel != null)
		{
			onPopupPressedDel();
		}
	}
	
	public void HidePopup()
	{
		// Undoes ShowPopup's UI changes and also re-enables the scroll panel.
		TouchDetect.Instance.IdleHint.SetActive(true);
		if(FastScrollPanel.Instance != null)
		{
			FastScrollPanel.Instance.isLocked = false;
			FastScrollPanel.Instance.isEnabled = true;
		}
		popupPanel.SetActive(false);
		CallNextCompleteFunction();
		
	}
	
	/// <summary>
	/// Builds a mask from the same prefab path but doesn't advance. The step waits until
	/// OnProbedButtonClicked receives the step's doneOnClick. Only the first text page is shown,
	/// and it is not consumed.
	/// </summary>
	public void ShowClickMask()
	{
		Debug.Log("ShowClickMask");
		clickMaskPanel.SetActive(true);
		
		//Clear its dock first
		BribelixUtil.DeleteAllChildren(clickMaskPanel.transform.FindChild("MaskDock"));
		GameObject item = GameObject.Instantiate(Resources.Load(POPUP_PREFAB_PATH + dataCenterTutorialList[tutorialProgress].UIPrefab)) as GameObject;
		item.transform.parent = clickMaskPanel.transform.FindChild("MaskDock");
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		if(currentTextContent.Count > 0 )
			item.GetComponent<TutorialPopupContent>().text.text = currentTextContent[0];
		if(dataCenterTutorialList[tutorialProgress].spriteContent != null )
		{
			item.GetComponent<TutorialPopupContent>().sprite.sprite2D = dataCenterTutorialList[tutorialProgress].spriteContent;
			item.GetComponent<TutorialPopupContent>().sprite.MakePixelPerfect();
		}
	}
	#endregion
	

	
	#region Testimage
	/// <summary>
	/// Inspector test switches. Setting _testTween replays the opening tween once;
	/// createNewItemBetween is only reset.
	/// </summary>
	[ExecuteInEditMode]
	void Update()
	{
		if(_testTween)
		{
			_testTween = false;
			popupPanel.gameObject.GetComponent<UIPlayTween>().resetOnPlay = true;
			popupPanel.gameObject.GetComponent<UIPlayTween>().Play(true);
		}
		if(createNewItemBetween)
		{
			createNewItemBetween = false;
		}
	}
	
	public bool _testTween;
	public bool createNewItemBetween;
	public int startIndex;
	public int newLength;
	#endregion
	
	#region Functions
	
	/// <summary>
	/// These lock and unlock functions are queue steps: each sets its flag and moves to the next
	/// function.
	/// </summary>
	public void LockShop()
	{
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isResearchLocked = true;
		CallNextCompleteFunction();
	}
	
	public void UnlockShop()
	{
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isResearchLocked = false;
		CallNextCompleteFunction();
	}
	
	public void LockCollection()
	{
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isCollectionLocked = true;
		CallNextCompleteFunction();
	}
	
	public void UnlockCollection()
	{
		GameDataCenter.Instance.BribelixData.bribelixDynamic.data.isCollectionLocked = false;
		CallNextCompleteFunction();
	}
	#endregion
	
	
	public void OnProbedButtonClicked(ETutorialClickTiming timing)
	{
		// Clicks that don't match the current step's doneOnClick are ignored, as are all clicks
		// after completion.
		if(tutorialProgress >= dataCenterTutorialList.Count || timing != dataCenterTutorialList[tutorialProgress].doneOnClick)
		{
			return;
		}
		clickMaskPanel.SetActive(false);
		CallNextCompleteFunction();
	}
	
	/// <summary>
	/// Show the instructions for option system
	/// </summary>
	public void ShowOptionHints()
	{
		// Logs the body count plus one.
		AnalyticManager.Instance.LogEvent("Option_Hint","Length", (BodyController.Instance.bodyCount + 1).ToString());
		OptionController.Instance.Hide();
		_currentOptionHintPage = 0;
		// Each popup close advances one hint page through SetOptionHintPopup instead of resuming
		// the tutorial queue.
		onPopupPressedDel = SetOptionHintPopup;
		popupPanel.SetActive(true);
		//Clear its dock first
		BribelixUtil.DeleteAllChildren(popupPanel.transform.FindChild("ContentDock"));
	
		_isClickLocked = true;
		Invoke("UnlockInput", LOCK_INPUT_DURATION);
		
		currentTextContent = new List<string>();
		// Each hint has exactly one text page, read from key OptionHint_{page}.
		currentTextContent.Add(LocalizationManager.Instance.GetText("OptionHint_" + _currentOptionHintPage));
		
		optionHint.SetActive(true);
		optionHint.GetComponent<TweenPosition>().PlayForward();
		// The optionHint object itself serves as content, so no prefab is instantiated.
		// SetPopupContent then reads optionHintList[0], which must exist.
		_popupContent = optionHint.GetComponent<TutorialPopupContent>();
		SetPopupContent(optionHintList[_currentOptionHintPage]);
		
	}
	
	/// <summary>
	/// Set the popup content to next option
	/// </summary>
	public void SetOptionHintPopup()
	{
		_currentOptionHintPage++;
		// Past the last hint, the hint UI is closed and the option UI returns. With three hints,
		// pages 0 to 2 are shown and the third close reaches 3 and exits.
		if(_currentOptionHintPage >= optionHintList.Count)
		{
			optionHint.SetActive(false);
			popupPanel.SetActive(false);
			OptionController.Instance.Show();
			return;
		}
		else
		{
			optionHint.GetComponent<TweenPosition>().PlayForward();
		}
		
		currentTextContent = new List<string>();
		currentTextContent.Add(LocalizationManager.Instance.GetText("OptionHint_" + _currentOptionHintPage));
		//Bug caused by tween
		_isClickLocked = true;
		// Clicks are relocked for each new page, just as when the hints first open.
		Invoke("UnlockInput", LOCK_INPUT_DURATION);
		SetPopupContent(optionHintList[_currentOptionHintPage]);
		
	}
}
