/*
 * Tests the static, string-keyed Messenger in its zero-, one- and two-argument forms: listener
 * order, a listener removing itself during a broadcast, removing a listener that was never added,
 * and the log line for a broadcast with no listener. Each test uses its own event names, and the
 * first two remove what they added, because listeners persist across tests.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MessengerTests
{
	[Fact]
	public void ListenersRunInAddedOrderAndMayRemoveThemselves()
	{
		List<string> calls = new List<string>();
		Callback<int> first = null;
		Callback<int> second = n => calls.Add("second" + n);
		// first removes itself during broadcast 1, but second still runs in that broadcast;
		// broadcast 2 reaches only second, giving first1, second1, second2.
		first = n => { calls.Add("first" + n); Messenger<int>.RemoveListener("TestOrder", first); };
		Messenger<int>.AddListener("TestOrder", first);
		Messenger<int>.AddListener("TestOrder", second);
		Messenger<int>.Broadcast("TestOrder", 1);
		Messenger<int>.Broadcast("TestOrder", 2);
		Messenger<int>.RemoveListener("TestOrder", second);
		Assert.Equal(new[] { "first1", "second1", "second2" }, calls);
	}

	[Fact]
	public void RemovingAListenerNeverAddedDoesNothing()
	{
		int calls = 0;
		Callback counted = () => calls++;
		Messenger.RemoveListener("TestNeverAdded", () => calls += 100);
		Messenger.AddListener("TestRemoveUnknown", counted);
		// A new lambda is a different delegate from counted, so this removes nothing, and counted
		// runs once on the broadcast.
		Messenger.RemoveListener("TestRemoveUnknown", () => calls += 100);
		Messenger.Broadcast("TestRemoveUnknown");
		Messenger.RemoveListener("TestRemoveUnknown", counted);
		Assert.Equal(1, calls);
	}

	[Fact]
	public void BroadcastWithoutListenerIsLoggedOnlyInDefaultMode()
	{
		List<string> lines = new List<string>();
		System.Action<LogType, string> collect = (type, text) => { lock (lines) lines.Add(text); };
		Engine.Logged += collect;
		Messenger<float, int>.Broadcast("TestNobodyListens", 1f, 2);
		// DONT_REQUIRE_LISTENER silences the no-listener message that the default mode logs with
		// the event name.
		Messenger.Broadcast("TestQuietNobody", MessengerMode.DONT_REQUIRE_LISTENER);
		Engine.Logged -= collect;
		Assert.Contains(lines, l => l.Contains("TestNobodyListens"));
		Assert.DoesNotContain(lines, l => l.Contains("TestQuietNobody"));
	}
}
