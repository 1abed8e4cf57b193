/*
 * Loads the current language's word list from an XML resource and gives each word a random coded
 * form built from three-letter slices of the syllables string. A word becomes readable once
 * SetTrad records one of its choices as the translation: getWordToDisplay returns that
 * translation, the coded form until then, and any unknown word unchanged. returnWordsTraduction
 * reports the recorded picks as word-to-choice-index pairs. Coded forms are drawn again on every
 * load, so they differ from one load to the next.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class CodedWordsManager : MonoBehaviour
{
	private static CodedWordsManager _instance;
	/// <summary>
	/// A component created here runs Awake during AddComponent, so its words are loaded before the
	/// getter returns.
	/// </summary>
	public static CodedWordsManager instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = GameObject.FindObjectOfType<CodedWordsManager>();
				
				if(_instance == null)
				{
					_instance = new GameObject("[CODED_WORDS]").AddComponent<CodedWordsManager>();
				}
			}
			
			return _instance;
		}
	}
	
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
		loadWords();
	}

	private string syllables = "ActtisrifkomAlmnalkilgulAneldurmanAsalmtelsemAvoensumAzalcerzocBarraxamgalBarsulendelaBartardagrisBilkesgulrylBrourtalnalCamadkessavCormimnogtarCronbanlephinDanarbkilbonDanrishbanmasDuradbartroDurkurkilkarEladargamondElajacamkessEramrintarFedineholmasFedtalalaronFirmerbriltaGalsenxedanGamthfiramGanyinnogtelGloglikomwatGlohokomxGohtopguldurHolmurylvarHonkarjosenIlinemelsemIneyatarrutIsakcrontopIsfedalmjaJoraxborbKalbelnikbilKesasgessrylKessbanonenLanbrilkilantLeonunphiLexantrylLidtessdormanLorkombakkarLoruntrosnogMimalmyinholMimzalumkarMusjolbakNabmelvarmimNicerrishtopNikmerineiNogendthalNubsengallidNuzocantakOmonelvoOndmasoorifOnwatsavimOoasjumumOobinankamOrdArblidasphiOrdArbvalnogbinOrdKamtessmanadOrdNalzalwatgalOrdRinjumkammusOrdUngallorlanOrisjumphiOumglikarPhilanzeluPinookadarRessenmelssRinnalelagulRishhotatalaRishlidrinlanRishomgessrifRoncajumooRylsemnaldanRyltromyrbelSavzelakvoSelpinakniSemleslusbonSulyinnablanTahonkarraxTalanborgloTartalcalerTatphinrishonTattantardarTopkedorcomTopverholerUkurtanvoUladonddarUlkamkagliVarbanelnikVarkaglionVarnatvolidXbakgalrutXebaknabrylXelecortalXmuskarbonZelantrosphin";

	public void loadWords()
	{
		// Each call builds a new list, discarding any recorded translations; the resource path
		// depends on LanguageManager.lang.
		TextAsset asset = (TextAsset) Resources.Load(@"Data/CodedWords/coded_words_" + LanguageManager.instance.lang);
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(asset.text);
		
		XmlNode nodes = 
			doc.DocumentElement.SelectSingleNode("/Words/words");
	
		_words = new Words();

		_words.words = new CodedWord[nodes.ChildNodes.Count];
		int i = 0;
		foreach(XmlNode node in nodes)
		{
			 _words.words[i] = new CodedWord();

			_words.words[i].word = node.FirstChild.InnerText;
			
			_words.words[i].choices = new string[node["choices"].ChildNodes.Count];
			int j = 0;
			foreach(XmlNode choice in node["choices"])
			{
				_words.words[i].choices[j] = choice.InnerText;
				++j;
			}

			_words.words[i].codedWord = generateCodedWord();
	
			++i;
		}
	}

	private Words _words;

	public string getWordToDisplay(string word)
	{
		int index = getWordIndex(word);

		if(index == -1)
		{
			return word;
		}

		// A null or empty trad means no choice has been recorded yet.
		if(string.IsNullOrEmpty(_words.words[index].trad))
		{
			return _words.words[index].codedWord;
		}

		return _words.words[index].trad;
	}

	public void SetTrad(string word, int choiceIndex)
	{
		int index = getWordIndex(word);

		if(index == -1)
		{
			return ;
		}

		// choiceIndex must be a valid index into this word's choices, or this throws.
		_words.words[index].trad = _words.words[index].choices[choiceIndex];
	}

	private string generateCodedWord()
	{
		// Random.Range with ints excludes the top value: 2 to 4 syllables, and a hyphen comes
		// before the last one only when hyphenRoll is 1.
		int syllablesLeft = Random.Range(2, 5), hyphenRoll = Random.Range(0, 6);
		string res = string.Empty;

		for(;syllablesLeft>0;syllablesLeft--)
		{
			if(hyphenRoll == 1 && syllablesLeft == 1)
			{
				res += "-";
			}

			int start = Random.Range(0, 100);
			// start runs from 0 to 297, so each pick is one of the first 100 three-letter slices of
			// syllables.
			start = start*3;

			res += syllables.Substring(start, 3);
		}

		return res.ToUpper();
	}

	/// <summary>
	/// Linear search that returns the first exact, case-sensitive match, or -1. With duplicate
	/// words, only the first entry can be found or translated.
	/// </summary>
	private int getWordIndex(string word)
	{
		for(int i = 0 ; i < _words.words.Length ; ++i)
		{
			if(_words.words[i].word != word)
				continue ;

			return i;
		}

		return -1;
	}

	/// <summary>
	/// Untranslated words are left out. The index is the last choice equal to trad and stays 0 if
	/// none matches; duplicate words would make Add throw.
	/// </summary>
	public Dictionary<string, int> returnWordsTraduction()
	{
		Dictionary<string, int> res = new Dictionary<string, int>();

		for(int i = 0 ; i < _words.words.Length ; ++i)
		{
			if(string.IsNullOrEmpty(_words.words[i].trad))
				continue ;

			int index = 0;

			for(int j = 0 ; j < _words.words[i].choices.Length ; ++j)
			{
				if(_words.words[i].choices[j] == _words.words[i].trad)
				{
					index = j;
				}
			}

			res.Add(_words.words[i].word, index);
		}

		return res;
	}
}

public class Words
{
	public CodedWord[] words;
}

public class CodedWord
{
	public string word;
	public string[] choices;
	public string codedWord;
	public string trad;

	public override string ToString()
	{
		return "Word : " + word + " ; CodedWord : " + codedWord + " ; Trad : " + trad;
	}
}
