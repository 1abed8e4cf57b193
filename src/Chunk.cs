/*
 * Lays out a vertical run of text bubbles and pictures in one block of a scroll view, stacking
 * each below the last by a running height. Live messages are built through MessageCreator, placed
 * by setMessage and linked by setupEvents into a chain that carries size changes down to the
 * chunk; after each one, the chunk's records are saved to its own file. While ValuesManager
 * reports retrieving, only heights are measured and records gathered, and the chunk, marked
 * hidden, saves once full or at the last received punchline. Update hides chunks scrolled out of
 * view, and display rebuilds them from the file.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A concrete, serializable subclass of the generic UnityEvent, so onMessageCreation can be stored
/// and wired up in the inspector.
/// </summary>
[System.Serializable]
public class UnityEventRectTransform : UnityEngine.Events.UnityEvent<RectTransform>{}

public class Chunk : MonoBehaviour {
	/// <summary>
	/// Counts messages added or rebuilt so far; it names each object message_N, and while
	/// retrieving, reaching messagesPerChunk triggers the save.
	/// </summary>
	private int _messageCount;
	/// <summary>
	/// Running height: the next message's top is placed at minus this value, and the chunk's
	/// vertical size is set from it.
	/// </summary>
	private float _ySize;

	private RectTransform _rT;
	private RectTransform _parent;
	private RectTransform _container;
	private RectTransform _scrollRect;

	private bool _visible = true;
	private string _dataPath = string.Empty;

	private MessageCreator _creator;
	private FlowMessage _lastMessage;

	private List<SpecialMessageFeature> _featuresToAdd;

	/// <summary>
	/// Records gathered only while retrieving, created on first use; in that mode saveData writes
	/// this list instead of reading children.
	/// </summary>
	private List<XMLMessage> _retrievingMessages;

	public Material shaderToUse;
	[Header("Animations")]
	public UnityEventRectTransform onMessageCreation;
	public event System.Action<float> eventResizeOrMove;

	#region getters
	public RectTransform rectTransform{
		get{ return _rT; }
	}
	#endregion

	#region main
	void Awake(){
		_rT = GetComponent<RectTransform> ();
		_featuresToAdd = new List<SpecialMessageFeature> (5);
	}

	/// <summary>
	/// Resolves the creator, the parent, the content and the ancestor ScrollRect that addMessage
	/// and Update read, so it must run before either; the height starts at _ySize.
	/// </summary>
	public void setup(float width, RectTransform scrollRectContent){
		rectTransform.anchoredPosition3D = Vector3.zero;
		rectTransform.localScale = Vector3.one;
		_rT.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, _ySize);
		_rT.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, width);
		_creator = FindObjectOfType<MessageCreator> ();
		_parent = _rT.parent.GetComponent<RectTransform>();
		_container = scrollRectContent;
		_scrollRect = GetComponentInParent<ScrollRect> ().GetComponent<RectTransform> ();
		//setup chunks data
		_dataPath = Application.persistentDataPath + "/tmp";
		if (!Directory.Exists (_dataPath)) 
			Directory.CreateDirectory (_dataPath);
		_dataPath = _dataPath + "/" + System.Guid.NewGuid () + ".dat";
	}

	void OnDestroy(){
		// Only on destroy: a disabled chunk comes back hidden and rebuilds from this file. The
		// empty check skips chunks whose setup never ran.
		if (!string.IsNullOrEmpty (_dataPath))
			File.Delete (_dataPath);
	}
	#endregion

	#region setup messages
	/// <summary>
	/// Reports in deltaSize how many whole units the chunk's height grew, so the caller can shift
	/// what follows; a null result from the creator leaves deltaSize at 0 and adds nothing.
	/// </summary>
	public void addMessage(string text, string tilesType, bool isPunchline, bool isNeutral, string punchlineID, out int deltaSize){

		if (!ValuesManager.instance.retrieving) {
			// A chunk hidden with its messages saved (as a replay leaves it) is rebuilt first, so a
			// live message is added after them.
			display ();
			text = RegexManager.instance.regularExpressionTreatment (text, ref _featuresToAdd);
			Vector2 messageInfo;
			TextUpdater.AnchorType anchor;
			// messageInfo.x is the gap before the message and messageInfo.y the gap after it: with
			// _ySize 100, x 10, height 40 and y 5, the message sits at 110 and _ySize ends at 155.
			var rT = _creator.createMessageOfType (null, null, "message_" + _messageCount, tilesType, text, out messageInfo, out anchor);

			deltaSize = 0;
			if (rT == null)
				return;

			//message component
			var message = rT.GetComponent<FlowMessage> ();
			message.setupData (punchlineID, tilesType, isPunchline, isNeutral, false, _creator);
			FlowMessage.lastMessage = message;

			_ySize += (int)messageInfo.x;
			var lastSize = (int)_rT.rect.height;
			setMessage (rT, _ySize, anchor);
			updateAfterNewMessage (rT, messageInfo.y);
			deltaSize = (int)_rT.rect.height - lastSize;
		} else {
			// No object is built here; marking the chunk hidden makes a later display rebuild it
			// from the saved file.
			_visible = false;

			var info = _creator.getInfo (tilesType, text);
			_ySize += (int)info.delta.x;
			int lastSize = (int)_rT.rect.height;
			_ySize += info.ySize + info.delta.y;
			_rT.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, _ySize);
			deltaSize = (int)_rT.rect.height - lastSize;

			var message = new XMLMessage ();
			message.punchlineID = punchlineID;
			message.tiles = tilesType;
			message.isNeutral = isNeutral;
			message.isPunchline = isPunchline;
			message.isPicture = false;
			message.player = PlayerToAffect.Both;
			if (_retrievingMessages == null)
				_retrievingMessages = new List<XMLMessage> (ValuesManager.instance.settings.messagesPerChunk);
			_retrievingMessages.Add (message);
			_messageCount++;
			// Saving also at the last received punchline gives a partly filled final chunk records
			// to rebuild from.
			if (_messageCount == ValuesManager.instance.settings.messagesPerChunk || GameManager.instance.isLastReceivedPunchline ())
				saveData ();
		}
	}

	/// <summary>
	/// The picture's width is ratio, clamped to 0 to 1, times the chunk width; it gets no gap
	/// above, and distanceBetweenPictures is added below it.
	/// </summary>
	public void addPicture(Sprite picture, float ratio, string punchlineID, out int deltaSize){
		ratio = Mathf.Clamp01 (ratio);

		if (!ValuesManager.instance.retrieving) {
			display ();
			GameObject newGO = ObjectsPooler.instance.instantiate ("message_template");
			newGO.name = "message_" + _messageCount;
			var rT = newGO.GetComponent<RectTransform> ();
			//set the picture sprite
			setupPicture (rT, picture);

			//message component
			var message = rT.GetComponent<FlowMessage> ();
			message.setupData (punchlineID, string.Empty, false, false, true, null);
			FlowMessage.lastMessage = message;

			int lastSize = (int)(_rT.rect.height);
			setMessage (rT, _ySize, TextUpdater.AnchorType.Center, ratio, true);
			updateAfterNewMessage (rT, ValuesManager.instance.settings.distanceBetweenPictures);
			deltaSize = (int)_rT.rect.height - lastSize;
		} else {
			_visible = false;

			int lastSize = (int)(_rT.rect.height);
			// Same height formula as resize for images: a 600-wide chunk, ratio 0.5 and a sprite
			// 200 wide by 100 high add 150.
			_ySize += _rT.rect.width * ratio * (picture.rect.height / picture.rect.width);
			_rT.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, _ySize);
			deltaSize = (int)_rT.rect.height - lastSize;

			var message = new XMLMessage ();
			message.punchlineID = punchlineID;
			message.tiles = string.Empty;
			message.isNeutral = false;
			message.isPunchline = false;
			message.isPicture = true;
			message.player = PlayerToAffect.Both;
			if (_retrievingMessages == null)
				_retrievingMessages = new List<XMLMessage> (ValuesManager.instance.settings.messagesPerChunk);
			_retrievingMessages.Add (message);
			_messageCount++;
			if (_messageCount == ValuesManager.instance.settings.messagesPerChunk || GameManager.instance.isLastReceivedPunchline ())
				saveData ();
		}
	}
	#endregion

	#region regenerate the chunk
	/// <summary>
	/// Rebuilds each saved record from the pool, text from its punchline id and pictures from the
	/// add-picture effect, stacking them from 0 with the live gaps and relinking the resize chain
	/// from a fresh start.
	/// </summary>
	private void regenerate(){
		MessageXMLSerializer serializer;
		DataManager.LoadBinaryData<MessageXMLSerializer> (_dataPath, out serializer);
		if (serializer == null)
			return;

		float lastPos = 0f;

		_messageCount = 0;
		_lastMessage = null;
		for (int i = 0; i < serializer.messages.Length; i++) {
			var rT = ObjectsPooler.instance.instantiate ("message_template").GetComponent<RectTransform> ();
			var message = rT.GetComponent<FlowMessage> ();
			message.setupData (serializer.messages [i], _creator);

			string punchlineText;
			if (serializer.messages [i].isPunchline || serializer.messages [i].isNeutral) {
				punchlineText = returnPunchlineText (serializer.messages [i].punchlineID);
				punchlineText = RegexManager.instance.regularExpressionTreatment (punchlineText, ref _featuresToAdd);
				Vector2 messageInfo;
				TextUpdater.AnchorType anchor;
				rT = _creator.createMessageOfType (rT.gameObject, null, "message_" + _messageCount, serializer.messages [i].tiles, punchlineText, out messageInfo, out anchor);
				lastPos += (int)messageInfo.x;
				setMessage (rT, (int)(lastPos), anchor);
				lastPos += rT.rect.height + messageInfo.y;
			} else {
				//is picture
				string pictureName;
				float ratio;
				// A picture id holds, dash-separated, a punchline's feed id then the index of its
				// add-picture effect.
				var splited = message.punchlineID.Split('-');
				SearchEngine.instance.getPunchline (splited [0]).getSpriteFromAddPictureEffect (int.Parse (splited [1]), out pictureName, out ratio);
				Sprite picture = Resources.Load<Sprite> ("Pictures/" + pictureName);
				rT.gameObject.name = "message_" + _messageCount;
				setupPicture (rT, picture);
				setMessage (rT, (int)lastPos, TextUpdater.AnchorType.Center, ratio, true);
				lastPos += rT.rect.height + ValuesManager.instance.settings.distanceBetweenPictures;
			}
			//event to check for position and size update
			setupEvents (message);

			_messageCount++;
		}
		// When the rebuilt height differs from the stored one, for example a height measured while
		// retrieving, resizeChunk sets it and tells listeners the real change.
		if (lastPos != _ySize)
			resizeChunk (lastPos);
		_ySize = lastPos;
	}

	/// <summary>
	/// Turns a pooled template into a plain picture; the template must have a Text child and an
	/// Image under an extra_parent child, which are cleared and hidden.
	/// </summary>
	private void setupPicture(RectTransform rT, Sprite picture){
		var image = rT.GetComponent<Image> ();
		if (image == null)
			image = rT.gameObject.GetComponent<Image> ();
		image.sprite = picture;
		image.color = Color.white;
		image.preserveAspect = true;
		image.type = Image.Type.Simple;
		image.raycastTarget = false;
		var uiT = image.GetComponentInChildren<Text> ();
		uiT.text = string.Empty;
		Image extra = rT.FindChild ("extra_parent").GetComponentInChildren<Image>();
		extra.enabled = false;
	}
	#endregion

	#region save data
	/// <summary>
	/// Replaces the chunk's file with one record per message, read from the active FlowMessage
	/// children in hierarchy order when live. Since a live save reads only what exists, the add
	/// methods call display first so that rebuilt messages are saved too.
	/// </summary>
	private void saveData(){
		MessageXMLSerializer serializer = new MessageXMLSerializer ();

		if (!ValuesManager.instance.retrieving) {
			var messages = GetComponentsInChildren<FlowMessage> ();

			serializer.messages = new XMLMessage[messages.Length];
			for (int i = 0; i < messages.Length; i++) {
				serializer.messages [i] = new XMLMessage ();
				messages [i].returnData (ref serializer.messages [i]);
			}
		} else
			serializer.messages = _retrievingMessages.ToArray ();
		DataManager.SaveBinaryData (_dataPath, serializer);
	}
	#endregion

	#region set and update
	/// <summary>
	/// Anchors and pivot sit at the same point (top-left for Left, top-right for Right, top-centre
	/// otherwise), so the message's top edge lies yPos below the chunk's top; 110 gives
	/// anchoredPosition (0, -110).
	/// </summary>
	private void setMessage(RectTransform rT, float yPos, TextUpdater.AnchorType anchor, float ratio = 0f, bool isPicture = false){
		rT.SetParent (_rT);
		rT.localPosition = Vector3.zero;
		rT.localScale = Vector3.one;
		Vector2 anchorsPos;
		switch (anchor) {
		case TextUpdater.AnchorType.Left:
			anchorsPos = Vector2.up;
			break;
		case TextUpdater.AnchorType.Right:
			anchorsPos = Vector2.one;
			break;
		default:
			anchorsPos = new Vector2 (0.5f, 1.0f);
			break;
		}
		if (isPicture) {
			resize (rT, rT.GetComponent<Image> (), ratio, 0f);
		}

		rT.anchorMin = anchorsPos;
		rT.anchorMax = anchorsPos;
		//pivot point
		rT.pivot = anchorsPos;
		rT.anchoredPosition = Vector2.down * yPos;
		//shaders
		var images = GetComponentsInChildren<Image> ();
		for (int i = 0; i < images.Length; i++)
			images [i].material = shaderToUse;
		var texts = GetComponentsInChildren<Text> ();
		for (int i = 0; i < texts.Length; i++)
			texts [i].material = shaderToUse;
		if (!isPicture) {
			//effect of bubble written
			StartCoroutine (specialFeaturesTreatment (rT));
		}
	}

	/// <summary>
	/// Copies the pending features, waits one frame, then applies each to the message; the copy
	/// fixes which features apply even if the shared list is refilled meanwhile.
	/// </summary>
	System.Collections.IEnumerator specialFeaturesTreatment(RectTransform rT){
		if (_featuresToAdd.Count > 0) {
			var list = new SpecialMessageFeature[_featuresToAdd.Count];
			_featuresToAdd.CopyTo (list);
			yield return null;
			for (int i = 0; i < list.Length; i++) {
				list [i].apply (rT);
			}
		}
	}

	private void updateAfterNewMessage(RectTransform rT, float deltaValue){
		//verify y size of chunk
		_ySize += rT.rect.height + deltaValue;
		_rT.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, _ySize);
		//callback of strings animtion
		if(onMessageCreation != null)
			onMessageCreation.Invoke (rT);
		//events for message, to update size and position
		setupEvents (rT.GetComponent<FlowMessage> ());
		//save data
		_messageCount++;
		saveData ();
	}

	/// <summary>
	/// The old tail stops resizing the chunk and instead moves the new message, so only the last
	/// message reports to the chunk: if the first of three grows by 30, the second moves down 30
	/// and forwards it, the third does the same, and the chunk grows by 30.
	/// </summary>
	private void setupEvents(FlowMessage message){
		if (_lastMessage != null) {
			_lastMessage.eventResizeOrMove -= resizeChunkWithDelta;
			_lastMessage.eventResizeOrMove += message.replace;
		}
		message.eventResizeOrMove += resizeChunkWithDelta;
		_lastMessage = message;
	}

	private void resize(RectTransform rT, Text text, float ratio, float offset){
		rT.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, _rT.rect.width * ratio);
		rT.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, text.preferredHeight + offset);
	}

	private void resize(RectTransform rT, Image image, float ratio, float offset){
		float aspectRatio = image.sprite.rect.height / image.sprite.rect.width;
		rT.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, _rT.rect.width * ratio);
		rT.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, rT.rect.width * aspectRatio + offset);
	}
	#endregion

	#region some questions
	public int messagesNumber(){
		return _messageCount;
	}

	public void display(){
		if (isVisible ())
			return;
		regenerate ();
		_visible = true;
	}

	public void hide(){
		if (!isVisible ())
			return;
		var messages = GetComponentsInChildren<FlowMessage> ();
		for (int i = 0; i < messages.Length; i++) {
			ObjectsPooler.instance.destroy (messages [i].gameObject);
		}
		_visible = false;
	}

	public bool isVisible(){
		return _visible;
	}
	#endregion

	public void Update(){
		if (ValuesManager.instance.retrieving)
			return;
		var y = _container.anchoredPosition.y + _parent.anchoredPosition.y + (_rT.anchoredPosition.y - _rT.rect.size.y);
		var end = _container.anchoredPosition.y + _parent.anchoredPosition.y + _rT.anchoredPosition.y;
		// A chunk is hidden once it lies more than 30 units past either end of the view;
		// otherwise, inside 15-unit margins, display is called, which returns at once for a
		// visible chunk.
		if (y > _scrollRect.anchoredPosition.y + 30f || end < _scrollRect.anchoredPosition.y - _scrollRect.rect.size.y -30f)
			hide ();
		else if (y < _scrollRect.anchoredPosition.y + 15 || end > _scrollRect.anchoredPosition.y - _scrollRect.rect.y - 15f)
			display ();
	}
		
	#region external dependencies
	/// <summary>
	/// Sets an absolute height and raises the real change: going from 200 to 250 raises 50.
	/// </summary>
	public void resizeChunk(float newSize){
		_ySize = newSize;
		float oldSize = rectTransform.rect.size.y;
		_rT.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, newSize);
		float deltaRealSize = Mathf.Abs(rectTransform.rect.size.y) - Mathf.Abs(oldSize);
		if (eventResizeOrMove != null)
			eventResizeOrMove (deltaRealSize);
	}

	/// <summary>
	/// Grows the chunk by delta from its current height and passes the same delta on; this is where
	/// a message chain ends.
	/// </summary>
	public void resizeChunkWithDelta(float delta){
		var currentSize = _rT.rect.size.y + delta;
		_ySize = currentSize;
		_rT.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, currentSize);

		if (eventResizeOrMove != null)
			eventResizeOrMove (delta);
	}

	/// <summary>
	/// Moves the chunk down by deltaPos and forwards it, in the same form as FlowMessage.replace.
	/// </summary>
	public void replaceChunk(float deltaPos){
		_rT.anchoredPosition = new Vector2 (_rT.anchoredPosition.x, _rT.anchoredPosition.y - deltaPos);
		if (eventResizeOrMove != null)
			eventResizeOrMove (deltaPos);
	}
	#endregion

	#region helper functions
	/// <summary>
	/// An id without a dash names a punchline and returns its text; with a dash, the number after
	/// it picks a neutral message, so X-2 reads neutral message 2 of X, and int.Parse throws if
	/// that part is not a number.
	/// </summary>
	private string returnPunchlineText(string id){
		var splitedID = id.Split ('-');
		if (splitedID.Length == 1)
			return SearchEngine.instance.getPunchline (splitedID [0]).text;
		var neutralMessageIndex = int.Parse (splitedID [1]);
		return SearchEngine.instance.getPunchline (splitedID [0]).getTextFromNeutralMessage (neutralMessageIndex);
	}
	#endregion
}
