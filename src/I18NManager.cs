/*
 * Keeps one persistent instance that moves labels whose text is not plain ASCII onto m_systemFont,
 * rescaling them so they keep their size. Start does this for every label in the scene when
 * PlayerData.m_language is in LANGUAGES. Other code calls LocalizeLabel after setting a label's
 * text, and m_localized keeps any label from being converted twice.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class I18NManager : MonoBehaviour
{
	
	// If the current language used is one of the listed ones, the labels that are non-English
	// will be automatically localized with m_systemFont, thus using the OS' default font.  
	private static readonly List<string> LANGUAGES = new List<string>{ "Korean", "Simplified Chinese", "Japanese", "Russian"};
	
	public static I18NManager instance;
	public UIFont m_systemFont;
	private List<UILabel> m_localized = new List<UILabel>();

	/// <summary>
	/// Stripped before the ASCII test, so a label whose only non-ASCII character is this symbol
	/// keeps its own font.
	/// </summary>
	private static string[] CHARS_TO_REMOVE =
	{
		"©"
	};
	
	public void Awake()
	{
		// A later duplicate destroys itself, so instance keeps pointing at the first, persistent
		// one.
		if(instance)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			instance = this;
		}
	}
	
	public void Start()
	{
		AddSystemFont();
	}

	public void AddSystemFont()
	{
		if (LANGUAGES.Contains(PlayerData.m_language))
		{
			UILabel[] arr = FindObjectsOfType(typeof(UILabel)) as UILabel[];
			LocalizeLabels(arr);
		}
	}
	
	public bool ContainsOnlyASCII(string input)
	{
		foreach(string s in CHARS_TO_REMOVE)
		{
			input = input.Replace(s, string.Empty);
		}
		// ASCII encoding turns each non-ASCII character into '?', so the round trip differs:
		// "Héllo" comes back as "H?llo" and the method returns false.
		string s2 = Encoding.ASCII.GetString(Encoding.ASCII.GetBytes(input));
		if(s2 == input)
		{
			return true;
		}

		return false;
	}

	public void LocalizeLabels(UILabel[] labels)
	{
		if(labels != null)
		{
			for(int i = 0; i < labels.Length; i++)
			{
				LocalizeLabel(labels[i]);
			}
		}
	}

	public void LocalizeLabel(UILabel label)
	{
		// Scale is multiplied, not set, so m_localized stops a second call from resizing the label
		// again.
		if(!ContainsOnlyASCII(label.text) && !m_localized.Contains(label))
		{			
			float scaleModifier = GetScaleModifierForLabel(label.gameObject.name);
			UIFont original 	= label.font;
			label.font 			= m_systemFont;
			// This keeps the on-screen size. For example, original size 32, dynamic size 16 and
			// the TitlePause modifier of 0.7 give 2 × 0.7 = 1.4.
			float factor		= ((float)original.size / (float)label.font.dynamicFontSize) * scaleModifier;
			
			label.transform.localScale = new Vector3(label.transform.localScale.x * factor, label.transform.localScale.y * factor, 1);
			label.transform.localPosition = new Vector3(label.transform.localPosition.x, label.transform.localPosition.y, label.transform.localPosition.z - 10f);
			
			m_localized.Add(label);			
		}
	}
	
	private float GetScaleModifierForLabel(string labelName)
	{
		float scaleModifier = 1;
		switch(labelName)
		{
			case "TitleAbout"		:	{ scaleModifier = 0.5f;											break; }
			case "TitleCredits"		:
			case "TitleOptions"		:
			case "TitlePause"		:	{ scaleModifier = 0.7f;											break; }
			case "ScreenTitle"		:	{ scaleModifier = 0.5f;											break; }
			case "LabelCopyrights"	:	{ scaleModifier = 1.5f;											break; }
			case "ItemDescriptionLabel" :	{ scaleModifier = 1.8f;										break; }
			case "BattleWonLabel" : {scaleModifier = .5f;												break;}
			case "FacebookBonusAreaLabel":
			case "TwitterBonusAreaLabel": {scaleModifier = 1.6f;											break;}
		}		
		
		return scaleModifier;
	}
}
