/*
 * Every growTime seconds adds one more copy of dotCharacters to a SpriteText, and after maxDots
 * the text wraps back to empty.
 */
using UnityEngine;

public class AnimatingDotsText : MonoBehaviour {
	public SpriteText theText;
	
	public int maxDots=5;
	public int startingDots=2;
	public float growTime=0.1f;
	public string dotCharacters=".";
	
	int dotCount;
	float timer;
	
	void RenderDots()
	{
		theText.text=string.Empty;
		for (int i = 0; i < dotCount; i++)
		{
			theText.text+=dotCharacters;
		}
	}
	
	void Start () {
		dotCount=startingDots;
		RenderDots();
	}
	
	void Update () {
		timer+=Time.deltaTime;
		// A loop lets a long frame catch up: with growTime 0.1, a 0.35 s frame adds three steps
		// and leaves 0.05 in timer.
		while (timer>growTime)
		{
			timer-=growTime;
			
			dotCount++;
			if (dotCount>maxDots)
			{
				dotCount=0;
			}
			RenderDots();
		}
	}
}
