using System;
using System.Collections.Generic;
using System.IO;
using LansaNix;
using Xunit;

public class LansaNixTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own uniquely named folder,
	/// which Dispose deletes recursively.
	/// </summary>
	readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lansanix_" + Guid.NewGuid().ToString("N"))).FullName;
	readonly List<string> calls = new List<string>();
	readonly BrowserViewListener listener = new BrowserViewListener();
	/// <summary>
	/// Null until the ViewCreated callback runs for CreateView; tests use it only after that.
	/// </summary>
	View view;

	public LansaNixTests()
	{
		listener.ViewCreated += v => { view = v; calls.Add("created"); };
		listener.StartLoading += () => calls.Add("start");
		// Only the file name is kept, so the expected lists do not depend on the random temp path.
		listener.NavigateTo += url => calls.Add("navigate " + Path.GetFileName(url));
		listener.FinishLoad += (frame, url, main) => calls.Add("finish " + Path.GetFileName(url));
		listener.FailLoad += (frame, url, main, error) => calls.Add("fail " + Path.GetFileName(url));
		listener.ReadyForBindings += (frame, url, main) => calls.Add("ready");
		listener.StopLoading += () => calls.Add("stop");
	}

	public void Dispose()
	{
		listener.Dispose();
		Directory.Delete(dir, true);
	}

	string Page(string name)
	{
		File.WriteAllText(Path.Combine(dir, name), "<html><body>" + name + "</body></html>");
		return "file://" + Path.Combine(dir, name);
	}

	// Behind the licence check: only this test's own call may have the stand-in engine create a system.
	static UISystem StartBehindCheck()
	{
		// The flag is open only for this one call; the finally block clears it even if
		// initialisation throws, so no other test starts a system by accident.
		LansaNix_NativePINVOKE.TestAllowSystem = true;
		try { return LansaNix_Native.InitializeUISystem("", new SystemSettings(), new EventListener(), Severity.Info, new ILogHandler()); }
		finally { LansaNix_NativePINVOKE.TestAllowSystem = false; }
	}

	[Fact]
	public void StartWithoutKeyIsRefused()
	{
		EventListener events = new EventListener();
		SystemErrorType reported = SystemErrorType.SE_Success;
		events.Error += error => reported = error.ErrorCode;
		List<Severity> logged = new List<Severity>();
		ILogHandler log = new ILogHandler();
		log.WriteLogEvent += (severity, message) => logged.Add(severity);
		// Without the flag, initialisation returns null, reports SE_InvalidKey through the event
		// listener and writes exactly one log line, at Error severity.
		Assert.Null(LansaNix_Native.InitializeUISystem("", new SystemSettings(), events, Severity.Info, log));
		Assert.Equal(SystemErrorType.SE_InvalidKey, reported);
		Assert.Equal(new[] { Severity.Error }, logged);
	}

	[Fact]
	public void FilePageLoadsWithCallbacksInOrder()
	{
		UISystem system = StartBehindCheck();
		system.CreateView(new ViewInfo { Width = 800, Height = 600 }, Page("home.html"), listener);
		system.Update();
		// missing.html is never written, so this load gets start, navigate, fail, stop with no
		// ready. The current path stays home.html, and the failed path records missing.html.
		view.Load("file://" + Path.Combine(dir, "missing.html"));
		system.Update();
		Assert.Equal(new[] { "created", "start", "navigate home.html", "finish home.html", "ready", "stop",
			"start", "navigate missing.html", "fail missing.html", "stop" }, calls);
		Assert.EndsWith("home.html", view.GetCurentViewPath());
		Assert.EndsWith("missing.html", view.GetLastFailedPath());
		view.Resize(1024, 512);
		Assert.Equal(1024, view.GetWidth());
		Assert.Equal(512, view.GetHeight());
	}

	[Fact]
	public void InterceptedRequestsAreAllowedDeniedOrRedirected()
	{
		string target = Page("target.html");
		// Added after the constructor's handler, so view is already set when interception is
		// switched on.
		listener.ViewCreated += v => v.InterceptURLRequests(true);
		listener.URLRequest += (url, response) =>
		{
			if (url.EndsWith("allowed.html")) response.AllowRequest();
			else if (url.EndsWith("denied.html")) response.DenyRequest();
			else response.RedirectRequest(target);
		};
		UISystem system = StartBehindCheck();
		system.CreateView(new ViewInfo(), Page("allowed.html"), listener);
		system.Update();
		// Two loads are queued before one Update. The denied page gets start, fail, stop with no
		// navigate. moved.html is redirected, so its callbacks name target.html.
		view.Load(Page("denied.html"));
		view.Load(Page("moved.html"));
		system.Update();
		Assert.Equal(new[] { "created", "start", "navigate allowed.html", "finish allowed.html", "ready", "stop",
			"start", "fail denied.html", "stop",
			"start", "navigate target.html", "finish target.html", "ready", "stop" }, calls);
	}

	[Fact]
	public void BoundEventFiresOnTriggerUntilUnregistered()
	{
		UISystem system = StartBehindCheck();
		system.CreateView(new ViewInfo(), Page("events.html"), listener);
		system.Update();
		int fired = 0;
		BoundEventHandle handle = view.RegisterForEvent("ping", (Action)(() => fired++));
		view.TriggerEvent("ping");
		// "other" has no handler, and the last "ping" comes after unregistering, so fired ends at
		// 1.
		view.TriggerEvent("other");
		view.UnregisterFromEvent(handle);
		view.TriggerEvent("ping");
		Assert.Equal(1, fired);
	}

	[Fact]
	public void SettingsAreStoredAndReadBack()
	{
		SystemSettings settings = new SystemSettings(dir, false, false, "cookies.dat", "cache", "storage", true, false, 9222, false, "dumps");
		// Setting properties after construction overrides the constructor's values, so CachePath
		// reads back "cache2" while the other values stay as passed.
		settings.CachePath = "cache2";
		settings.EnableProxy = true;
		Assert.Equal(dir, settings.HostDirectory);
		Assert.Equal("cache2", settings.CachePath);
		Assert.Equal("storage", settings.HTML5LocalStoragePath);
		Assert.True(settings.EnableProxy);
		Assert.False(settings.AllowCookies);
		Assert.Equal(9222, settings.DebuggerPort);
	}
}
