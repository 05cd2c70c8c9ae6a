/*
 * Points this object's LansaNixView at a page chosen by addressType. It prefers a local HTML file
 * and falls back to a fixed web address. ExecuteInEditMode makes this run in the editor too.
 */
using System.IO;
using UnityEngine;

[ExecuteInEditMode]
public class SolrovioWebAddressSetter : MonoBehaviour 
{
	public enum WebAddressType
	{
		modhowto,
		home,
	}
	public WebAddressType addressType;
	
	// Use this for initialization
	void Start () 
	{
		LansaNixView theUIView = this.gameObject.GetComponent<LansaNixView>();
		switch(addressType)
		{
		case WebAddressType.modhowto:
			string modhowtopage=ModeSelect.selectedModeScript.dir.FullName+"/howtoplay_EN.html";
			if (File.Exists(modhowtopage))
			{
				theUIView.Page="file://"+modhowtopage;
			}else
			{
				theUIView.Page="http://air.forum-host.example";
			}
			break;
		case WebAddressType.home:
			// index.html is looked for in the parent of dataPath, the part before its last slash,
			// so /Game/Game_Data gives /Game/index.html.
			string fn=Application.dataPath.Substring(0,Application.dataPath.LastIndexOf("/")) + "/index.html";
			if(File.Exists(fn))
			{
				theUIView.Page="file://"+fn;
			}else
			{
				theUIView.Page="http://blog.game-news.example";
			}
			break;
		}
	}
}
