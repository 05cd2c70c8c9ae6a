/*
 * Shows a trick's pending score, then animates it: DeliverScore holds it for holdPositionTime and
 * eases it to flyupDestination over flightTime, while Fail tips and drops it over one second. Both
 * end in Reset, which restores position, scale and rotation and hides the display. If a delivery
 * is still flying when Reset runs, its points are broadcast as ScoreChanged, so an interrupted
 * flight still scores.
 */
using UnityEngine;

public class TrickHUD : MonoBehaviour
{
	public Renderer[] poseDisplays;
	public Material poseRadialTimer;
	public TextMesh textMesh;
	public TextMesh multiplierText;
	public TextMesh airTimeText;
	public Vector3 flyupDestination;
	public float holdPositionTime;
	public float flightTime;
	public MeshRenderer background;


	private Vector3 startPosition;
	private bool isFlying;
	private bool isFailing;
	private float age;
	private int deliveryPoints;
	private Vector3 startScale;
	private Vector3 punchScale;

	private int displayedScore;
	// Use this for initialization
	void Start ()
	{
		startPosition = transform.localPosition;
		startScale = transform.localScale;
		punchScale = textMesh.transform.localScale;
		punchScale = punchScale * 1.5f;
		Reset();
	}
	
	public void Reset()
	{
		// Pays out an unfinished delivery before the fields are cleared.
		if( isFlying && deliveryPoints > 0 )
		{
			IncreaseScore(deliveryPoints);
		}
		isFlying = false;
		isFailing = false;
		transform.localRotation = Quaternion.identity;
		deliveryPoints = 0;
		age = 0;
		transform.localPosition = startPosition;
		transform.localScale = startScale;
		Show (false);
		displayedScore = 0;
	}
	
	private void IncreaseScore( int points )
	{
		Messenger<float, int>.Broadcast("ScoreChanged", (float)points, 1);
	}
	
	public void DeliverScore( int points )
	{
		multiplierText.text = string.Empty;
		transform.position = startPosition;
		transform.localScale = startScale * 1.2f;
		Show(true);
		ShowPendingScore(points);
		// The radial cutoff becomes 0.01, leaving the timer just short of full.
		ShowPoseCompletionPercentage(.99f); // so it doesn't hit max right away.  Gives a better feeling of success
		ShowPoseDisplay(false);
		isFlying = true;
		age = 0;
		deliveryPoints = points;
		PunchScoreDisplay();
	}
	
	public void Fail()
	{
		isFailing = true;
		age = 0;
	}
	
	void LateUpdate()
	{
		// Flying takes precedence over failing when both flags are set.
		if( isFlying )
		{
			age += Time.deltaTime;
			if( age >= holdPositionTime + flightTime )
			{
				Reset();
			}
			else
			{
				// Stays at 0 during the hold, then rises to 1 at the end of the flight.
				float flightPercentage = Mathf.Max(0, age - holdPositionTime)/flightTime;
				transform.localPosition = Ease.easeInExpo_v3(startPosition, flyupDestination, flightPercentage);
			}
		}
		else if ( isFailing )
		{
			float failDuration = 1f;
			Vector3 failDestination = startPosition + new Vector3( 0, -150, 0 );
			Quaternion rotation = Quaternion.AngleAxis(-80, Vector3.forward );
			
			age += Time.deltaTime;
			if( age >= failDuration )
			{
				Reset();
			}
			else
			{
				float lerp = age/failDuration;
				// First half of the second rotates to -80 degrees, second half drops 150 units.
				// Example: at 0.25 s rotation is halfway and position unchanged; at 0.75 s
				// rotation is full and the drop is halfway.
				float rotLerp = 2*Mathf.Min( lerp, .5f );
				float posLerp =2*Mathf.Max( 0, lerp-.5f);
				transform.localRotation = Quaternion.Lerp(Quaternion.identity, rotation, rotLerp);
				transform.localPosition = Vector3.Lerp(startPosition, failDestination, posLerp);
			}
		}
	}
	
	public void ShowPoseDisplay( bool isEnabled )
	{
		for( int i = 0; i < poseDisplays.Length; ++i )
		{
			poseDisplays[i].enabled = isEnabled;
		}
	}
	
	public void Show ( bool isEnabled )
	{
		if( !isEnabled )
		{
			textMesh.text = string.Empty;
			multiplierText.text = string.Empty;
			airTimeText.text = string.Empty;
		}

		background.enabled = isEnabled;
		ShowPoseDisplay( isEnabled );
	}
	
	public void PunchScoreDisplay()
	{
		iTween.PunchScale( textMesh.gameObject, new Vector3( 1.5f, 1.5f, 1.5f ), .5f);
	}

	private void PrintPoints( float points )
	{
		textMesh.text = displayedScore.ToString("#,#");
	}
	
	public void ShowPendingScore(int score)
	{
		if( score != displayedScore )
		{
			displayedScore = score;
			iTween.Stop(this.gameObject);
			iTween.ValueTo(this.gameObject, iTween.Hash("from", (float)displayedScore, "to", (float)score, "time", .6f, "onUpdate", "PrintPoints") );
		}
	}	
	
	public void ShowAirTime(string airTime)
	{
		airTimeText.text = airTime;
	}
	
	public void ShowMultiplier(string multiplierString)
	{
		multiplierText.text = multiplierString;
	}
	
	public void ShowPoseCompletionPercentage(float percentage)
	{
		ShowPoseDisplay(true);
		// Cutoff is the inverse of completion, so 0.99 complete gives a cutoff of 0.01.
		poseRadialTimer.SetFloat( "_Cutoff", 1 - percentage );
	}
}
