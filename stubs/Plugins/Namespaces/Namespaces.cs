// Stand-in for namespaces of the original project (UserProfile, AssemblyCSharp) that scripts import and never use.
namespace UserProfile
{
	internal class NamespaceMarker
	{
	}
}

namespace AssemblyCSharp
{
	internal class NamespaceMarker
	{
	}
}
