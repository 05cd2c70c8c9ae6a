/*
 * Waits for the Steam interface, then reads the local user's Steam ID and persona name and
 * collects the IDs of users whose relationship is Friend. It then requests an auth session ticket
 * and posts the hex-encoded ticket, the ID, the name, the stored session token and a
 * comma-separated friend list to a backend, keeping any session token from the XML reply. The
 * ticket request and its callback share ticketBuffer, ticketLength and
 * waitingForSteamSessionTicket. GetLatestSteamSessionTicket pins the buffer, sets the flag and
 * waits until CallbackSessionTicketResponse copies the bytes into hexTicket and clears the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ManagedSteam;
using System;
using System.Xml;
using System.Text;
using System.Runtime.InteropServices;

public class SteamUserFriends : MonoBehaviour {

	public string username = string.Empty;
	public bool isLoggedIn = false;
	public string hexTicket = string.Empty;
	public ulong steamid = 0;
	
	public ulong[] friendids = null;
		
	public string sessionToken = string.Empty;
	
	private IUser user = null;
	private IFriends friends = null;
	
	/// <summary>
	/// Steam writes the ticket into this buffer; it is only allocated while a request is pending.
	/// </summary>
	private byte[] ticketBuffer = null;
	private GCHandle ticketBufferHandle;
	/// <summary>
	/// Count of valid bytes in ticketBuffer, set by GetAuthSessionTicket's out parameter and read
	/// by the callback.
	/// </summary>
	private uint ticketLength = 0;

	private static SteamUserFriends s_Instance = null;
	
	public static ManagedSteam.SteamTypes.AppID appid;
	
	private void Awake() {
        appid = new SteamTypes.AppID(235800);
	}

	/// <summary>
	/// True from the ticket request until CallbackSessionTicketResponse runs, so only one ticket
	/// buffer is in use at a time.
	/// </summary>
	bool waitingForSteamSessionTicket = false;
	private int timesCallbackSessionTicketResponseCalled = 0;
	
	IEnumerator Start() {
		// Loads the "alphadump" scene and retries every five seconds until the Steam interface
		// exists.
		while (Steamworks.SteamInterface == null)
		{
			Debug.LogError("SteamInterface startup failed!");

			Application.LoadLevel("alphadump");
            yield return new WaitForSeconds(5);
		}

		friends = Steamworks.SteamInterface.Friends;
		user = Steamworks.SteamInterface.User;
		
		isLoggedIn = user.IsLoggedOn();
		if( !isLoggedIn ) { 
			Application.LoadLevel("alphadump"); 
		}

		steamid = user.GetSteamID().AsUInt64;
		username = friends.GetPersonaName();
		
		
		// register for steam API callbacks
		user.GetAuthSessionTicketResponse += CallbackSessionTicketResponse;
		// Both handlers are attached before the ticket request at the end of Start, because the
		// ticket callback is what clears waitingForSteamSessionTicket.
		friends.GameOverlayActivated += CallbackGameOverlayActivated;
		
		if( isLoggedIn ) {
			int friendcount = friends.GetFriendCount(SteamTypes.FriendFlags.All);
			List<ulong> friendSteamIDs = new List<ulong>() {};
			for( int i = 0; i < friendcount; ++i ) {
				SteamTypes.SteamID friendID = friends.GetFriendByIndex(i, SteamTypes.FriendFlags.All);
				// GetFriendCount uses the All flag, so other relationships are counted too; only
				// Friend entries are kept.
				if( friends.GetFriendRelationship(friendID) == SteamTypes.FriendRelationship.Friend ) {
					friendSteamIDs.Add( friendID.AsUInt64 );
					
					string name = friends.GetFriendPersonaName(friendID);
				}
			}
			friendids = friendSteamIDs.ToArray();
			
			// The ticket must come first, because the login post reads hexTicket, which the
			// callback fills.
			yield return StartCoroutine(GetLatestSteamSessionTicket());
        
			yield return StartCoroutine(AttemptLoginWithVerifiedSteamID_CO(hexTicket, steamid));
		}		
	}

	public void BrowseTo( string url ) {
		friends.ActivateGameOverlayToWebPage(url);
	}

	public IEnumerator GetLatestSteamSessionTicket() {
		
		// 1024 is max size of steam session ticket
		while( waitingForSteamSessionTicket ) {
			yield return null;
		}
		
		this.ticketBuffer = new byte[1024];
		// Pinned so the address handed to Steam stays fixed until the callback has copied the
		// bytes out.
		this.ticketBufferHandle = GCHandle.Alloc(this.ticketBuffer, GCHandleType.Pinned);
		
		waitingForSteamSessionTicket = true;
		
		uint result = user.GetAuthSessionTicket(ticketBufferHandle.AddrOfPinnedObject(), this.ticketBuffer.Length, out ticketLength);
		
		while( waitingForSteamSessionTicket ) {
			yield return null;
		}
		
		// Runs only after the callback; a callback arriving later finds ticketBuffer null and logs
		// an error.
		ticketBufferHandle.Free();
		ticketBuffer = null;

	}
	
	/// <summary>
	/// For friendids {5, 9, 12} this returns "5,9,12"; null or empty gives an empty string.
	/// </summary>
	public string GetFriendsCSV() {
		string strfriends = string.Empty;
		if( friendids != null ) {
			for( int i = 0; i < friendids.Length; ++i ) {
				if( i > 0 ) {
					strfriends += ",";
				}
				strfriends += friendids[i].ToString();
			}
		}
		return strfriends;
	}
	
	public void TryGetUpdatedSessionFromXML( string xmlString ) {
		if( !string.IsNullOrEmpty(xmlString) ) {
			try {
				XmlDocument xDoc = new XmlDocument();
				// With no resolver, external DTDs and entities referenced by the reply are not
				// fetched.
				xDoc.XmlResolver = null;
            	xDoc.LoadXml(xmlString);
				
				XmlNode root = xDoc.FirstChild;
				XmlNodeList dataNodeList = xDoc.GetElementsByTagName("session");
				// If several session elements exist, the last token wins; a missing token
				// attribute throws and is logged by the catch.
				foreach(XmlNode dataNode in dataNodeList)
				{
					sessionToken = dataNode.Attributes["token"].Value;
				}
			} catch (Exception e) {
				Debug.LogError("Error parsing login XMl:"+e);
			}
		}
	}
	
	IEnumerator AttemptLoginWithVerifiedSteamID_CO(string hexTicket, ulong steamid) {
		
		// attempt to authenticate with backend server
		WWWForm form = new WWWForm();
		form.AddField( "username", username, System.Text.Encoding.UTF8 );
		form.AddField( "session", sessionToken, System.Text.Encoding.UTF8 );
		
		form.AddField( "steamid", steamid.ToString(), System.Text.Encoding.UTF8 );
		form.AddField( "steamticket", hexTicket, System.Text.Encoding.UTF8 );
		form.AddField( "steamfriends", GetFriendsCSV(), System.Text.Encoding.UTF8 );
		
		string path = ServiceAddresses.Map("https://game-backend.example/as/airgame_steamAuthenticate.php");
		
		WWW www = new WWW( path, form );
		
		while( !www.isDone )
		{
			yield return new WaitForEndOfFrame();
		}
			
		// On a request error, sessionToken keeps its previous value.
		if( string.IsNullOrEmpty(www.error) ) {
			TryGetUpdatedSessionFromXML(www.text);
		} else {
			Debug.LogError("AttemptLoginWithVerifiedSteamID_CO www error:"+www.error);
		}
		
		www.Dispose();
	}
	
	void CallbackGameOverlayActivated( CallbackStructures.GameOverlayActivated value ) {
		if( value.Active ) {
			Debug.Log("Steam Overlay activated");
		} else {
			Debug.Log("Steam Overlay de-activated");
            // Each time the overlay closes, workshop subscriptions are checked again.
            SteamWorkshop.instance.CheckForNewSubscriptions();
		}
	}
	
	void CallbackSessionTicketResponse( CallbackStructures.GetAuthSessionTicketResponse value ) {
		timesCallbackSessionTicketResponseCalled++;
		if( value.Result == SteamTypes.Result.OK ) {
			SteamTypes.AuthTicketHandle ticketHandle = value.AuthTicket;
			byte[] ticketBytes = null;
			if( this.ticketBuffer != null ){
				ticketBytes = new byte[ticketLength];
				// Copies only the first ticketLength bytes. For bytes 0x1A, 0x02, BitConverter
				// gives "1A-02", which becomes "1A02" once the dashes are removed.
				for( ulong i = 0; i < ticketLength; ++i ) {
					ticketBytes[i] = this.ticketBuffer[i];
				}
				
				hexTicket = BitConverter.ToString(ticketBytes);
				hexTicket = hexTicket.Replace("-", string.Empty);
			} else {
				Debug.LogError("tried to verify steamid, but ticketBuffer was null");
			}
		} else {
			Debug.LogError("steam was unable to generate a session ticket");

			Application.LoadLevel("alphadump");
		}

		// The flag is cleared in every branch, so GetLatestSteamSessionTicket stops waiting even
		// when the request fails.
		waitingForSteamSessionTicket = false;
	}
	
	public static SteamUserFriends instance
	{
		get
		{
			// The instance is cached after the first successful lookup; until one is found, each
			// access searches the scene again.
			if (s_Instance == null)
			{
				s_Instance = (SteamUserFriends)UnityEngine.Object.FindObjectOfType(typeof(SteamUserFriends));
				if (s_Instance == null && Application.isEditor)
					Debug.LogWarning("Could not locate a SteamUserFriends object. You should have exactly one SteamUserFriends in the scene.");
			}
			return s_Instance;
		}
	}

	public static bool Exists()
	{
		if (s_Instance == null)
		{
			s_Instance = (SteamUserFriends)UnityEngine.Object.FindObjectOfType(typeof(SteamUserFriends));
		}
		return (s_Instance != null);
	}

}
