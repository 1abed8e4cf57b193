/*
 * Defines the serializable records a chunk saves and the component on each message object that
 * holds one message's data, filled from a saved record or from live arguments and copied back by
 * returnData. Through eventResizeOrMove, messages form a chain: testResize rebuilds the text and
 * reports its height change, and replace shifts the next message and forwards the same delta. The
 * static lastMessage is shared by every instance.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MessageXMLSerializer{
	public XMLMessage[] messages;
}

[System.Serializable]
public class XMLMessage{
	public string punchlineID;
	public string tiles;
	public bool isPunchline;
	public bool isNeutral;
	public bool isPicture;
	public PlayerToAffect player;
}

public class FlowMessage : MonoBehaviour {
	/// <summary>
	/// Set by Chunk each time a live message or picture is created.
	/// </summary>
	public static FlowMessage lastMessage;

	private string _punchlineID;
	private string _tiles;
	private bool _isPunchline;
	private bool _isNeutral;
	private bool _isPicture;
	private RectTransform _rectTransform;
	private PlayerToAffect _player = PlayerToAffect.Both;
	private MessageCreator _creator;

	public event System.Action<float> eventResizeOrMove;

	#region getters
	public string punchlineID{ get{ return _punchlineID; } }
	public string tiles{ get{ return _tiles; } }
	public PlayerToAffect player { get{ return _player; } }
	#endregion

	#region main
	void Awake(){
		_rectTransform = GetComponent<RectTransform> ();
	}

	/// <summary>
	/// Clearing the event drops every subscriber, so a reused object starts outside any old resize
	/// chain.
	/// </summary>
	void onPoolEnable(){
		eventResizeOrMove = null;
	}

	/// <summary>
	/// Child objects carrying an Image are destroyed outright, while an Image on this object only
	/// loses the component; destroying immediately keeps a rebuild in the same frame from finding
	/// them.
	/// </summary>
	public void destroyAllImages(){
		var allImages = GetComponentsInChildren<Image> ();
		for (int i = 0; i < allImages.Length; i++) {
			if (allImages [i].gameObject != gameObject)
				DestroyImmediate (allImages [i].gameObject);
			else
				DestroyImmediate (allImages [i]);
		}
	}
	#endregion

	#region data related
	public void setupData(XMLMessage message, MessageCreator creator){
		_punchlineID = message.punchlineID;
		_tiles = message.tiles;
		_isNeutral = message.isNeutral;
		_isPicture = message.isPicture;
		_isPunchline = message.isPunchline;
		_player = message.player;
		_creator = creator;
	}

	public void setupData(string id, string tilesType, bool isPunchline, bool isNeutral, bool isPicture, MessageCreator creator){
		_punchlineID = id;
		_tiles = tilesType;
		_isPunchline = isPunchline;
		_isNeutral = isNeutral;
		_isPicture = isPicture;
		_creator = creator;
		// The player comes from whose turn it is; neutral messages and pictures keep their
		// previous value.
		if (!_isNeutral && !_isPicture)
			_player = GameManager.instance.isFirstPlayerTurn () ? PlayerToAffect.Player01 : PlayerToAffect.Player02;
	}

	public void returnData(ref XMLMessage message){
		message.punchlineID = _punchlineID;
		message.tiles = _tiles;
		message.isNeutral = _isNeutral;
		message.isPicture = _isPicture;
		message.isPunchline = _isPunchline;
		message.player = _player;
	}
	#endregion

	#region questions
	public bool isPunchline(){
		return _isPunchline;
	}

	public bool isNeutralMessage(){
		return _isNeutral;
	}

	public bool isPlayer01Message(){
		return _player == PlayerToAffect.Player01;
	}

	public bool isPlayer02Message(){
		return _player == PlayerToAffect.Player02;
	}

	public bool isPicture(){
		return _isPicture;
	}
	#endregion

	#region update methods
	/// <summary>
	/// Does nothing when the shown text already matches the punchline; otherwise it rebuilds the
	/// message with its position and parent restored and raises the height change, so growing from
	/// 80 to 110 moves the next message down 30.
	/// </summary>
	public void testResize(){
		var textComponent = GetComponentInChildren<Text> ();
		string punchlineText = returnPunchlineText (punchlineID);
		if (textComponent.text == punchlineText)
			return;
		//get size
		float oldY = _rectTransform.rect.size.y;
		//destroy all images, we need to do it to avoid double image on udpate
		destroyAllImages();
		//build
		Vector2 messageInfo;
		TextUpdater.AnchorType anchor;
		var pos = _rectTransform.anchoredPosition3D;
		var par = (RectTransform)_rectTransform.parent;
		_rectTransform.SetParent (null);
		_rectTransform = _creator.createMessageOfType (gameObject, null, name, tiles, punchlineText, out messageInfo, out anchor);
		_rectTransform.SetParent (par);
		_rectTransform.anchoredPosition3D = pos;
		_rectTransform.localScale = Vector3.one;
		//verify size
		float deltaRealSize = Mathf.Abs(_rectTransform.rect.size.y) - Mathf.Abs(oldY);
		if (eventResizeOrMove != null)
			eventResizeOrMove (deltaRealSize);
	}

	/// <summary>
	/// The new y is truncated to int: y -110 and delta 30 give -140.
	/// </summary>
	public void replace(float deltaPos){
		float yPos = (int)(_rectTransform.anchoredPosition.y - deltaPos);
		_rectTransform.anchoredPosition = new Vector2 (_rectTransform.anchoredPosition.x, yPos);
		if (eventResizeOrMove != null)
			eventResizeOrMove (deltaPos);
	}

	private string returnPunchlineText(string id){
		var splitedID = id.Split ('-');
		if (splitedID.Length == 1)
			return SearchEngine.instance.getPunchline (splitedID [0]).text;
		var neutralMessageIndex = int.Parse (splitedID [1]);
		return SearchEngine.instance.getPunchline (splitedID [0]).getTextFromNeutralMessage (neutralMessageIndex);
	}
	#endregion

	#region debug related
	/// <summary>
	/// Works like testResize but with the given text and no check for equal text.
	/// </summary>
	public void debugResize(string testText){
		//get size
		float oldY = _rectTransform.rect.size.y;
		//destroy all images, we need to do it to avoid double image on udpate
		destroyAllImages();
		//build
		Vector2 messageInfo;
		TextUpdater.AnchorType anchor;
		var pos = _rectTransform.anchoredPosition3D;
		var par = (RectTransform)_rectTransform.parent;
		_rectTransform.SetParent (null);
		_rectTransform = _creator.createMessageOfType (gameObject, null, name, tiles, testText, out messageInfo, out anchor);
		_rectTransform.SetParent (par);
		_rectTransform.anchoredPosition3D = pos;
		_rectTransform.localScale = Vector3.one;
		//verify size
		float deltaRealSize = Mathf.Abs(_rectTransform.rect.size.y) - Mathf.Abs(oldY);
		if (eventResizeOrMove != null)
			eventResizeOrMove (deltaRealSize);
	}
	#endregion

	#region events
	public void onCodedWordsUpdate(string word){
	}
	#endregion
}
