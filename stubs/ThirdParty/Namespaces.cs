// Stand-in for third-party namespaces named only in using directives (Prime31, CnControls, UnityPG, Fp.Math): nothing from them is used, so each holds one marker type.
namespace Prime31
{
	internal static class NamespaceMarker
	{
	}
}

namespace CnControls
{
	internal static class NamespaceMarker
	{
	}
}

namespace UnityPG
{
	internal static class NamespaceMarker
	{
	}
}

namespace Fp.Math
{
	internal static class NamespaceMarker
	{
	}
}
