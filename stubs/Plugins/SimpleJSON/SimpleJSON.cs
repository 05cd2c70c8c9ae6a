// Stand-in for the SimpleJSON plug-in: scripts import its namespace and use nothing from it.
namespace SimpleJSON
{
	internal class NamespaceMarker
	{
	}
}
