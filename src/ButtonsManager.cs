/*
 * Builds a vertical stack of choice buttons inside this panel and fills it each turn with
 * punchlines from SearchEngine. createButtons must run first: it instantiates maxSentencesNumber
 * prefabs and wires their clicks. Each mode has a first-turn entry point that uses firstTurn and a
 * later one that uses nextTurn and launches the end when nothing is returned. A lone neutral
 * punchline is picked automatically; otherwise buttons are filled or hidden depending on whose
 * turn it is. setButtons and deactivateButtons both end in reorganizeButtons, which restacks the
 * buttons and resizes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class ButtonsManager : MonoBehaviour
{
	private static ButtonsManager _instance;
	public static ButtonsManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<ButtonsManager>();
				
				if(_instance == null)
				{
					_instance = new GameObject("BUTTONS_MANAGER").AddComponent<ButtonsManager>();
				}
			}
			
			return _instance;
		}
	}
	
	private GameButton[] _buttons;
	public GameButton[] buttons
	{
		get
		{
			return _buttons;
		}
	}

	/// <summary>
	/// Number of buttons the last setButtons call gave text to; selectRandomPunchline draws its
	/// index below this count.
	/// </summary>
	private int _activeButtons;
	
	private RectTransform _rectTransform;
	
	public UnityEvent onButtonsDisplay = new UnityEvent();
	
	void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
		}
		else if(_instance != this)
		{
			DestroyImmediate(gameObject);
			return ;
		}
		
		_rectTransform = GetComponent<RectTransform>();
	}
	
	public void createButtons()
	{
		// The button count is fixed here at maxSentencesNumber, so setButtons never shows more
		// punchlines than this, whatever SearchEngine returns.
		_buttons = new GameButton[ValuesManager.instance.settings.maxSentencesNumber];

		float height = 0;
		
		for(int i = 0 ; i < ValuesManager.instance.settings.maxSentencesNumber ; ++i)
		{
			GameObject go = Instantiate(ValuesManager.instance.settings.buttonPrefab);
			
			RectTransform rect = go.GetComponent<RectTransform>();
			
			rect.SetParent(transform);
			rect.anchorMax = new Vector2(0.5f, 1f);
			rect.anchorMin = new Vector2(0.5f, 1f);
			
			rect.pivot = new Vector2(0.5f, 1f);
			
			rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _rectTransform.rect.width * ValuesManager.instance.settings.buttonsWithRatio);
			
			rect.localScale = Vector3.one;
			
			// This is only a starting slot, since reorganizeButtons later overwrites it: button i
			// sits (i + 0.5) times (height + 10) below the top, so 60-high buttons start at 35,
			// 105 and 175.
			rect.anchoredPosition3D = Vector3.down * (i + 0.5f) * (rect.rect.size.y + 10);
			
			_buttons[i] = rect.GetComponent<GameButton>();
			
			Button button = _buttons[i].GetComponent<Button>();

			// Added before the optional deactivateButtons listener, so the button's own handler
			// runs first; the parameterless deactivateButtons overload is the one that fits
			// onClick.
			button.onClick.AddListener(_buttons[i].onClick);

			if(ValuesManager.instance.settings.deactivateButtonsAfterSelection)
				button.onClick.AddListener(deactivateButtons);
			
			if(height == 0)
				height = rect.rect.size.y;
			
			_buttons[i].deactivate(false);
		}
		
		_rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (height + 10) * ValuesManager.instance.settings.maxSentencesNumber);
	}

	public void firstOfflineUpdate()
	{
		Punchline[] punchlines = 
			SearchEngine.instance.firstTurn();

		setupOffline(ref punchlines);
	}

	public void offlineUpdate()
	{
		Punchline[] punchlines = 
			SearchEngine.instance.nextTurn();

		// An empty array means no punchline remains, so the end is launched and the buttons are
		// left untouched.
		if(punchlines.Length == 0)
		{
			GameManager.instance.launchEnd();
			return ;
		}

		setupOffline(ref punchlines);
	}

	private void setupOffline(ref Punchline[] newPunchlines)
	{
		if(isNextPunchlineNeutral(ref newPunchlines))
		{
			deactivateButtons(false);
			return ;
		}

		setButtons(newPunchlines);

		// On the other player's turn the choices are still filled, then deactivated with
		// stayActive true, before selectRandomPunchline clicks one for that player.
		if(!GameManager.instance.isThisPlayerTurn())
			deactivateButtons(true);

		selectRandomPunchline();
	}

	private void selectRandomPunchline()
	{
		// Acts only on the other player's turn, with no popup open and the game not ended. It
		// calls GameButton.onClick directly, so the Button's deactivateButtons listener from
		// createButtons does not run.
		if(GameManager.instance.isThisPlayerTurn() || InGamePopup.instance.isActive || GameManager.instance.end)
			return ;

		int index = Random.Range(0, _activeButtons);

		_buttons[index].onClick();
	}
	
	public void firstDebugModeUpdate()
	{
		Punchline[] punchlines = 
			SearchEngine.instance.firstTurn();
		
		setupDebug(ref punchlines);
	}
	
	public void debugModeUpdate()
	{
		Punchline[] punchlines = 
			SearchEngine.instance.nextTurn();
		
		if(punchlines.Length == 0)
		{
			GameManager.instance.launchEnd();
			return ;
		}
		
		setupDebug(ref punchlines);
	}
	
	private void setupDebug(ref Punchline[] newPunchlines)
	{
		if(isNextPunchlineNeutral(ref newPunchlines))
		{
			deactivateButtons(false);
			return ;
		}
			
		setButtons(newPunchlines);
	}

	public void firstOnlineUpdate()
	{
		Punchline[] punchlines = 
			SearchEngine.instance.firstTurn();
		
		setupOnline(ref punchlines);
	}
	
	public void onlineUpdate()
	{
		TextUpdater.instance.activateOtherPlayerTurnFeedback(false);

		Punchline[] punchlines = 
			SearchEngine.instance.nextTurn();

		if(punchlines.Length == 0)
		{
			GameManager.instance.launchEnd();
			return ;
		}

		setupOnline(ref punchlines);
	}

	private void setupOnline(ref Punchline[] newPunchlines)
	{
		if(isNextPunchlineNeutral(ref newPunchlines))
		{
			deactivateButtons(false);
			return ;
		}

		// On the other player's turn with non-neutral choices left, or while retrieving, the
		// buttons stay hidden. The first received index is then looked up in
		// SearchEngine.punchlines, selected, and the turn switches; with nothing received,
		// otherPlayerTurn is called instead.
		if((!GameManager.instance.isThisPlayerTurn() && !GameManager.instance.onlyNeutralsLeft) || ValuesManager.instance.retrieving)
		{
			deactivateButtons(false);
			
			// S'il y a des choix en attentes, on en choisit un
			if(GameManager.instance.receivedPunchlines.Count > 0)
			{
				GameManager.instance.selectedPunchline = SearchEngine.instance.punchlines[GameManager.instance.receivedPunchlines[0]];
				
				GameManager.instance.switchTurn();
			}
			else
			{
				GameManager.instance.otherPlayerTurn();
			}
			
			return ;
		}

		// Only reached on the other player's turn when onlyNeutralsLeft is set; the buttons are
		// hidden and the turn is left unchanged.
		if(GameManager.instance.isThisPlayerTurn())
		{
			setButtons(newPunchlines);
		}
		else
		{
			deactivateButtons();
		}
	}
	
	public void firstSoloUpdate()
	{
		Punchline[] punchlines = 
			SearchEngine.instance.firstTurn();
		
		setupSolo(ref punchlines);
	}
	
	public void soloUpdate()
	{
		Punchline[] punchlines = 
			SearchEngine.instance.nextTurn();
		
		if(punchlines.Length == 0)
		{
			GameManager.instance.launchEnd();
			return ;
		}
		
		setupSolo(ref punchlines);
	}
	
	private void setupSolo(ref Punchline[] newPunchlines)
	{
		if(isNextPunchlineNeutral(ref newPunchlines))
		{
			deactivateButtons(false);
			return ;
		}
		
		// Solo mode hides choices only while retrieving; with no received choice it just returns
		// with the buttons hidden.
		if(ValuesManager.instance.retrieving)
		{
			deactivateButtons(false);
			
			// S'il y a des choix en attentes, on en choisit un
			if(GameManager.instance.receivedPunchlines.Count > 0)
			{
				GameManager.instance.selectedPunchline = SearchEngine.instance.punchlines[GameManager.instance.receivedPunchlines[0]];
				
				GameManager.instance.switchTurn();
			}
			return ;
		}
		
		setButtons(newPunchlines);
	}

	private bool isNextPunchlineNeutral(ref Punchline[] punchlines, bool automaticSwitchTurn = true)
	{
		// Neutral means exactly one punchline, and that punchline is neutral. With
		// automaticSwitchTurn true it is selected and the turn switched here, which is why the
		// setup methods only hide buttons; nextTurnIsEmpty passes false to check without acting.
		if(punchlines.Length == 1 && punchlines[0].isNeutral)
		{
			if(automaticSwitchTurn)
			{
				GameManager.instance.selectedPunchline = punchlines[0];
				GameManager.instance.switchTurn();
			}

			return true;
		}

		return false;
	}

	public bool nextTurnIsEmpty()
	{
		Punchline[] punchlines = 
			SearchEngine.instance.nextTurn();

		return !GameManager.instance.isThisPlayerTurn() || isNextPunchlineNeutral(ref punchlines, false);
	}
	
	private void setButtons(Punchline[] newPunchlines)
	{
		// Button i shows punchline i only if the array has it, it is non-null and i is below
		// sentencesNumber. For example, 5 buttons, 3 punchlines and sentencesNumber 2 fill buttons
		// 0 and 1 and deactivate the other three.
		_activeButtons = 0;

		for(int i = 0 ; i < _buttons.Length ; ++i)
		{
			if(i >= newPunchlines.Length || newPunchlines[i] == null || i >= ValuesManager.instance.settings.sentencesNumber)
			{
				_buttons[i].deactivate(false);
			}
			else
			{
				_buttons[i].setText(newPunchlines[i]);

				_activeButtons ++;
			}
		}
		
		reorganizeButtons();

		onButtonsDisplay.Invoke();
	}
	
	public void deactivateButtons()
	{
		deactivateButtons(false);
	}

	public void deactivateButtons(bool stayActive)
	{
		for(int i = 0 ; i < _buttons.Length ; ++i)
		{
			_buttons[i].deactivate(stayActive);
		}

		reorganizeButtons();
	}
	
	/// <summary>
	/// Every button is placed at the running total, but only active, interactable ones add their
	/// resize() height plus distanceBetweenButtons, so hidden ones share the next visible slot. Two
	/// visible 50-high buttons with spacing 10 sit at 0 and 60, the total is 120, and the panel
	/// gets 120 plus distanceBetweenPictures.
	/// </summary>
	private void reorganizeButtons()
	{
		// Varibale de calcul de la position des boutons
		float totalHeight = 0;
		
		for(int i = 0 ; i < _buttons.Length ; ++i)
		{
			_buttons[i].rectTransform.anchoredPosition = Vector2.down * totalHeight;
			
			if(!_buttons[i].gameObject.activeSelf || !_buttons[i].isInteractable())
				continue ;
			
			totalHeight += _buttons[i].resize() + ValuesManager.instance.settings.distanceBetweenButtons;
		}
		
		_rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalHeight + ValuesManager.instance.settings.distanceBetweenPictures);
	}
	
	public bool areButtonsDeactivate()
	{
		for(int i = 0 ; i < _buttons.Length ; ++i)
		{
			if(_buttons[i].isInteractable())
				return false;
		}
		
		return true;
	}
}
