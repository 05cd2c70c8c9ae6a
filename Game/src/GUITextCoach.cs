using UnityEngine;

/// <summary>
/// This guy sits as a parent of a guitext, so we can control its scaling and size through script
/// He is dependent on the GUITextPositioner to move him around, since guitexts ignore the hierarchy
/// for position
/// </summary>
public class GUITextCoach : MonoBehaviour
{
	public bool noLocalization; // added to fix a big mess up in control bindings screen
	
	public Vector2 baselineRez = new Vector2(1280, 720); // the rez we expect to be rendering the game at
	public int baselineMaxWidth = 1000; // the maximim width for this guy at our baselineRez
	
	public enum FormatType {shorten, wrap, none}
	public FormatType widthFix;
	
	GUIText guitext;
	Camera renderCamera;
	
	Vector2 baselinePixelOffset;
	int baselineFontSize;
	float baselineLineSpacing;
	
	int scaledMaxWidth;
	
	bool initialized = false;
	
	Vector3 prevPos;
	int prevMaxBaselineWidth;
	
	private string unShortenedText;
	
	void OnEnable() {
		Messenger.AddListener("ResolutionChanged", OnResolutionChanged);
	}
	
	void OnDisable() {
		Messenger.RemoveListener("ResolutionChanged", OnResolutionChanged);
	}
	
	/// <summary>
	/// Runs once even if called from both Start and SetText, so baseline values are captured from
	/// the unscaled GUIText before any resize.
	/// </summary>
	public void Init()
	{
		if( !initialized )
		{
			if( guitext == null )
				guitext = gameObject.GetComponentInChildren<GUIText>();
			
			if( guitext == null )
				Debug.LogError("GUITextCoach failed to find GUIText:" + gameObject.name);
				
			if( renderCamera == null )
			{
				for( int i=0;i<Camera.allCameras.Length;i++ )
				{
					if(Camera.allCameras[i].tag == "NavBarCam" )
						renderCamera = Camera.allCameras[i];
				}
			}
				
			// Baselines must be read before OnResolutionChanged, which overwrites pixelOffset and
			// fontSize with scaled values.
			baselinePixelOffset = guitext.pixelOffset;
			baselineFontSize = guitext.fontSize;
			baselineLineSpacing = guitext.lineSpacing;
			
			OnResolutionChanged();
			CalcMaxWidth();
			prevMaxBaselineWidth = baselineMaxWidth;
			unShortenedText = guitext.text;
			FormatGUIText();
			
			initialized = true;
		}
	}
	
	void Start()
	{
		Init();
	}
	
	void LateUpdate()
	{
		if( guitext != null && renderCamera != null )
		{
			// check if we have moved, if so re-position
			if( this.transform.position != prevPos )
			{
				prevPos = this.transform.position;
				
				// GUIText ignores the hierarchy, so the anchor's world position is projected and
				// divided down to 0..1 viewport units, e.g. x=640 on a 1280-wide screen gives 0.5.
				Vector3 screenPos = renderCamera.WorldToScreenPoint(this.transform.position);
				screenPos.x /= Screen.width;
				screenPos.y /= Screen.height;
				
				guitext.gameObject.transform.position = screenPos;
			}
			
			// check if we have been toggled, if so re-do snips
			if( prevMaxBaselineWidth != baselineMaxWidth )
			{
				CalcMaxWidth();
				prevMaxBaselineWidth = baselineMaxWidth;
				guitext.text = unShortenedText;
				FormatGUIText();
			}
		}
	}
	
	void CalcMaxWidth()
	{
		// Scaling follows screen height only, e.g. 1000 at 720 baseline becomes 1500 at 1080.
		float res_factor = (float)Screen.height / baselineRez.y;
		scaledMaxWidth = Mathf.RoundToInt(baselineMaxWidth * res_factor);
	}
	
	void OnResolutionChanged() {
		float res_factor = (float)Screen.height / baselineRez.y;
		
		guitext.pixelOffset = baselinePixelOffset * res_factor;
		guitext.fontSize = Mathf.RoundToInt(baselineFontSize * res_factor);
		
		CalcMaxWidth();
	}
	
	//---------------------------------------
	// GENERIC FORMATTING 
	//---------------------------------------
	public static void WrapGUIText(ref GUIText guitext, float maxWidth)
	{
		// Measures each candidate line on the live GUIText; a word that alone exceeds maxWidth
		// still gets its own line.
		string[] words = guitext.text.Split(' ');
		string result = string.Empty;
		for (int i = 0; i < words.Length; ++i)
		{
			guitext.text = result + words[i] + " ";
			if (guitext.GetScreenRect().width > maxWidth)
			{
				result = result + '\n' + words[i] + " ";
			}
			else
			{
				result = guitext.text;
			}
		}
		guitext.text = result;
	}
	
	public static void ShortenGUIText(ref GUIText guitext, float maxWidth)
	{
		string orig = guitext.text;
		if(string.IsNullOrEmpty(orig))
		{
			return;
		}
		int length = orig.Length;
		int num = 0;
		while( true )
		{
			// Trims one character per pass until the rendered width fits; num equal to length
			// means nothing fitted.
			guitext.text = orig.Substring(0, length-num);
			
			Rect rect = guitext.GetScreenRect();
			
			if( num >= length )
			{
				Debug.LogError("GUITextCoach deleted string entirely while resizing");
				guitext.text = string.Empty;
				break;
			}
			else if ( rect.width <= maxWidth )
			{
				if( num > 0 ) {
					// Two more characters are removed to make room for the ".." suffix, e.g. 20
					// chars fitting at 15 becomes 13 plus "..".
					num += 2;
					// When num+2 exceeds length, Substring gets a negative length and throws.
					guitext.text = orig.Substring(0, length-num) + "..";
				}
				
				break;
			}
			
			num++;
		}
	}
	
	void FormatGUIText()
	{
		switch( widthFix )
		{
		case FormatType.shorten:
			// FormatType.none falls through and leaves the text untouched.
			ShortenGUIText(ref guitext, scaledMaxWidth);
			break;
		case FormatType.wrap:
			WrapGUIText(ref guitext, scaledMaxWidth);
			break;
		}
	}
	
	// so we can have dynamically changing text we may need to localize as well
	public void SetText(string str)
	{
		if (!noLocalization)
		{
			str = Localization.localize(str);
		}
		
		// Init is called here because SetText can run before Start.
		Init();
		
		unShortenedText = str;
		guitext.text = str;
		unShortenedText = guitext.text;
		FormatGUIText();
	}
}
