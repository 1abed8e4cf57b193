/*
 * Steps a caption box through a chain of punchlines while an Animator plays, starting from the
 * first punchline tagged with the root object's name minus "(Clone)". A click moves to the first
 * child; pause raises the part number and either shows the next caption or stops the Animator
 * until a click reaches a punchline tagged with that part. When the chain ends, the box hides, and
 * once the animation passes 90 percent onEnd fires, which includes a DestroyKinematic added to the
 * root.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Animator))]
public class Kinematic : MonoBehaviour{
	public GameObject textBoxContainer;

	private int _currentPart = 1;
	private Text _text;
	private RectTransform _caption;
	private Animator _animator;
	UnityEngine.UI.Button _button;
	private ReceiverCanvasAlpha _receiver;
	private Punchline _current;
	private bool _isPaused;
	private bool _end;
	public UnityEvent onEnd = new UnityEvent();

	void Awake(){
		_text = textBoxContainer.GetComponentInChildren<Text> ();
		_caption = textBoxContainer.GetComponentInChildren<Image>().rectTransform;
		_animator = GetComponent<Animator> ();
		_receiver = textBoxContainer.GetComponent<ReceiverCanvasAlpha> ();
		_button = textBoxContainer.GetComponentInChildren<UnityEngine.UI.Button> ();
		_button.onClick.AddListener (onClick);
	}

	void Start(){
		var root = getRoot ();
		var destroyer = root.gameObject.AddComponent<DestroyKinematic> ();
		onEnd.AddListener (destroyer.execute);
		// The root's name must contain "(Clone)", because IndexOf gives -1 otherwise and Remove
		// throws on it.
		_current = SearchEngine.instance.getFirstPunchlineWithTag (root.name.Remove(root.name.IndexOf ("(Clone)")));
		updateCaption ();
	}

	#region navigation
	private Transform getRoot(){
		var t = transform;
		while (t.parent != null) {
			t = t.parent;
		}
		return t;
	}

	/// <summary>
	/// While playing, a child tagged with the next part hides the box until the animation reaches
	/// it; while paused, a child tagged with the current part restarts the Animator and shows the
	/// caption; any other child just updates the caption.
	/// </summary>
	public void onClick(){
		if (_current == null)
			return;
		if (_current.children.Length > 0)
			_current = SearchEngine.instance.punchlines [_current.children [0]];
		else
			_current = null;
		if (_current == null) {
			setActiveContainer (false);
			_end = true;
			return;
		}
		bool doUpdate = _isPaused ? _current.isTagged (_currentPart.ToString ()) : _current.isTagged ((_currentPart + 1).ToString ());
		if (doUpdate) {
			if (_isPaused) {
				_animator.enabled = true;
				_isPaused = false;
				updateCaption ();
			} else
				setActiveContainer (false);
		} else
			updateCaption ();
	}

	public void pause(){
		_currentPart++;
		if (_current != null && _current.isTagged (_currentPart.ToString ()))
			updateCaption ();
		else {
			_animator.enabled = false;
			_isPaused = true;
		}
	}
	#endregion

	#region visuals
	private void updateCaption(){
		if (_current == null) {
			setActiveContainer (false);
			return;
		}
		// A fully shown box is rewound first, and rewind is handed this object, the method name
		// switchContainer and the punchline.
		if (_receiver.getProgress () == 1f) {
			_button.interactable = false;
			_receiver.rewind (gameObject, "switchContainer", _current);
		} else
			switchContainer (_current);
	}

	private void setActiveContainer(bool value){
		_button.interactable = value;
		if (value)
			_receiver.play ();
		else
			_receiver.rewind ();
	}

	private void switchContainer(Punchline punchline){
		_text.text = punchline.text;
		_caption.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, _text.preferredHeight + ValuesManager.instance.settings.kinematicMessageOffset);
		setActiveContainer (true);
	}
	#endregion

	#region integration with game
	void Update(){
		if (!_end)
			return;
		if (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.9f)
			return;
		onEnd.Invoke ();
		enabled = false;
	}
	#endregion
}
