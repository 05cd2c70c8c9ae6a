using UnityEngine;
using System;

using LansaNix;

/// <summary>
/// Shows a web page through the LansaNix UI system. The Listener exists from Awake so other
/// components can subscribe in their Start; the view is created in Start (or when Page is first set
/// after that), OnViewCreated is raised with it, the system is updated every frame and the view is
/// destroyed with this component. When the system refuses to start, the reason is logged and
/// Refused is raised.
/// </summary>
public class LansaNixView : MonoBehaviour
{
	public string licenseKey = string.Empty;
	public int width = 1024;
	public int height = 512;
	public bool isTransparent = false;

	public BrowserViewListener Listener { get; private set; }
	public event BrowserViewListener.LansaNix_OnViewCreated OnViewCreated;
	public event Action Refused;

	// One UI system for the program, with the objects it holds on to.
	static UISystem system;
	static SystemSettings settings;
	static EventListener systemListener;
	static ILogHandler logHandler;

	private View view;
	private string page;
	private string requestedPage;
	private bool started;

	public string Page
	{
		get { return page; }
		set
		{
			page = value;
			if (view != null)
			{
				view.Load(value);
			}
			else
			{
				CreateView();
			}
		}
	}

	public void Resize(int newWidth, int newHeight)
	{
		width = newWidth;
		height = newHeight;
		if (view != null)
		{
			view.Resize((uint)width, (uint)height);
		}
	}

	void Awake()
	{
		Listener = new BrowserViewListener();
		Listener.ViewCreated += ViewCreated;
	}

	void Start()
	{
		started = true;
		if (system == null)
		{
			settings = new SystemSettings();
			systemListener = new EventListener();
			systemListener.Error += (SystemError error) => Debug.LogError("LansaNix: UI system not started: " + error.ErrorCode + " " + error.Error);
			logHandler = new ILogHandler();
			logHandler.WriteLogEvent += (Severity severity, string message) => Debug.Log("LansaNix " + severity + ": " + message);
			system = LansaNix_Native.InitializeUISystem(licenseKey, settings, systemListener, Severity.Warning, logHandler);
		}
		CreateView();
	}

	// Once started, with a page, and only once; without a system the view is refused.
	void CreateView()
	{
		if (!started || page == null || requestedPage != null)
		{
			return;
		}
		requestedPage = page;
		if (system == null)
		{
			if (Refused != null) Refused();
			return;
		}
		ViewInfo info = new ViewInfo();
		info.Width = width;
		info.Height = height;
		info.IsTransparent = isTransparent;
		system.CreateView(info, page, Listener);
	}

	void ViewCreated(View createdView)
	{
		view = createdView;
		if (view.GetWidth() != width || view.GetHeight() != height)
		{
			view.Resize((uint)width, (uint)height);
		}
		if (page != requestedPage)
		{
			view.Load(page);
		}
		if (OnViewCreated != null)
		{
			OnViewCreated(view);
		}
	}

	void Update()
	{
		if (system != null)
		{
			system.Update();
		}
	}

	void OnDestroy()
	{
		if (view != null)
		{
			view.Destroy();
			view = null;
		}
		Listener.Dispose();
	}
}
