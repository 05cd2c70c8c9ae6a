using UnityEngine;

// playerId is wrapped in its own class so that it
// is a reference type
internal class X360PlayerId	{ private int val; }
