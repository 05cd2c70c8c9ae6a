using System;
using UnityEngine;


public class SoundCloudLoginCatcher : MonoBehaviour
{
	static LansaNix.BrowserViewListener.LansaNix_OnViewCreated kr;
	public Action<string> loggedInCallback = null;
	public Action failedLogInCallback = null;

	
	void Start()
	{
		UIGamepadManager.somethingElseHasFocus = true;
		
		LansaNixView view = 
			GetComponent<LansaNixView>();
		
		// Hooks only a view already present at Start, which login adds before this component.
		if (view != null && view.Listener != null)
		{
			view.OnViewCreated += delegate (LansaNix.View uiView)
			{
				uiView.SetFocus();
				uiView.InterceptURLRequests(true);
			};
			
			view.Listener.URLRequest += OnURLRequestHandler;
		}
	}
	
	void OnDestroy()
	{
		UIGamepadManager.somethingElseHasFocus = false;
	}
	
	void OnURLRequestHandler(string url, LansaNix.URLResponse response)
	{
		if (url.StartsWith ("qq://"))
		{
			string matchString = "#access_token=";
			int index = url.IndexOf (matchString);
			if (index != -1)
			{
				url = url.Substring (index + matchString.Length);
				index = url.IndexOf ("&");
				if (index != -1)
					url = url.Substring (0, index);
				loggedInCallback(url);
			}
			else
			{
				failedLogInCallback();
			}
		}
		else
		{
			response.AllowRequest();
		}
		
		
	}
}
