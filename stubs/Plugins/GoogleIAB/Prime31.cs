// Stand-in for the Prime31 namespace, which Launcher.cs imports without naming anything in it.
namespace Prime31
{
	internal static class NamespaceMarker
	{
	}
}
