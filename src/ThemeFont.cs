/*
 * Theme child that styles a UI Text from a theme's font config. ApplyConfig reads a JSON text
 * asset, takes the section named after fontType, and parses colour, font name, size, an optional
 * gradient and an optional shadow into fields. It then loads the Font asset, whose path
 * GetAssetPath builds from the font name parsed just before. UpdateFont finally pushes all values
 * onto the Text and onto any Gradient or Shadow component on the same object.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class ThemeFont : GameTheme.BaseChild {
	private const string TAG = "[ThemeFont]";


	public enum FontType
	{
		StatusBar,
		NavigationBar,
	}

	[SerializeField]
	private Text	text;

	public FontType	fontType;

	private GradientConfig		mGradient;
	private ShadowConfig		mShadow;
	private Color 				mFontColor;
	private int 				mFontSize;
	private Font 				mFont;

	private string				mFontName;

	private const string JSON_KEY_COLOR = "color";
	private const string JSON_KEY_FONT = "font";
	private const string JSON_KEY_FONTSIZE = "fontSize";
	private const string JSON_KEY_GRADIENT = "gradient";
	private const string JSON_KEY_SHADOW = "shadow";

	public override ThemeConfigType Type {
		get { return ThemeConfigType.MainTheme; }
	}

	public override void ApplyConfig()
	{
		TextAsset configAsset = GetAsset<TextAsset>(ThemeChildType.FontConfig);
		Debug.Log(">>>config:" + configAsset.text);
		// The config is keyed by enum name; for example, a StatusBar fontType reads the
		// "StatusBar" object of the JSON.
		JSONObject config = JSON.Parse(configAsset.ToString())[fontType.ToString()].AsObject;

		string colorConfig	= (string)config[JSON_KEY_COLOR];
		string gradConfig	= (string)config[JSON_KEY_GRADIENT];
		string shadowConfig	= (string)config[JSON_KEY_SHADOW];
		// mFontName must be set before the Font asset is fetched below, because GetAssetPath
		// appends it to the font folder path.
		mFontName	   		= (string)config[JSON_KEY_FONT];
		mFontSize      		= config[JSON_KEY_FONTSIZE].AsInt;



		mFontColor	= StringUtils.ParseStr2Color(colorConfig);
		mFont		= GetAsset<Font>(ThemeChildType.Font);
		if (!string.IsNullOrEmpty(gradConfig))
		{
			mGradient           	= new GradientConfig();
			// The gradient string is split on commas and spaces; the first piece becomes the top
			// colour and the second the bottom colour.
			string[] grads 			= gradConfig.Split(new char[]{',', ' '});
			mGradient.topColor 		= StringUtils.ParseStr2Color(grads[0]);
			mGradient.botColor 		= StringUtils.ParseStr2Color(grads[1]);
		}
		else
		{
			mGradient = null;
		}
		if (!string.IsNullOrEmpty(shadowConfig))
		{
			mShadow 		= new ShadowConfig();
			string[] shadow = shadowConfig.Split(new char[] {',', ' '});
			Debug.Log(">>>strs"+shadow[0]);
			mShadow.color  	= StringUtils.ParseStr2Color(shadow[0]);
			// The shadow string needs at least three pieces: a colour, then integer x and y
			// offsets. For example, second and third pieces of 2 and -2 give an offset of (2, -2).
			mShadow.offset 	= new Vector2(int.Parse(shadow[1]), int.Parse(shadow[2]));
		}
		else
		{
			mShadow = null;
		}

		UpdateFont();
	}


	public ThemeFont()
	{
	}

	protected override string GetAssetPath(ThemeChildType childType)
	{
		//配置文件和字体碎片的路径比较特殊
		if (childType == ThemeChildType.FontConfig)
		{
			return base.GetAssetPath(childType);
		}
		// Every child type other than FontConfig, including Font, resolves to a path under the
		// base folder named by mFontName. This is only meaningful after ApplyConfig has parsed the
		// config.
		return System.IO.Path.Combine(base.GetAssetPath(childType), mFontName);
	}

	private void UpdateFont()
	{
		text.fontSize = mFontSize;
		text.color    = mFontColor;
		text.font     = mFont;

		// Effects are toggled rather than added or removed. A missing config disables an existing
		// Gradient or Shadow, and objects without those components are left untouched.
		bool hasGradiend = mGradient != null;
		Gradient gradient = GetComponent<Gradient>();		
		if (gradient != null)
		{
			gradient.enabled = hasGradiend;
			if (hasGradiend)
			{
				gradient.topColor    = mGradient.topColor;
				gradient.bottomColor = mGradient.botColor;
			}
		}

		bool hasShadow = mShadow != null;
		Shadow shadow = GetComponent<Shadow>();
		if (shadow != null)
		{
			shadow.enabled = hasShadow;
			if (hasShadow)
			{
				shadow.effectColor    = mShadow.color;
				shadow.effectDistance = mShadow.offset;
			}
		}
	}

	private class GradientConfig {
		public Color topColor;
		public Color botColor;
	}

	private class ShadowConfig {
		public Color color;
		public Vector2 offset;
	}
}
