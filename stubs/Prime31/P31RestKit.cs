// Stand-in for Prime31's P31RestKit namespace, written for this project's callers: they import the
// namespace (src/CBGNotificationServices.cs) and use nothing in it, so it holds one empty internal type.
namespace P31RestKit
{
	internal static class P31RestKitNamespace
	{
	}
}
