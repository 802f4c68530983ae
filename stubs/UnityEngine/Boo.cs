// Stand-in for Boo.Lang.Runtime, which no registry serves: the namespace only, so that
// `using Boo.Lang.Runtime;` compiles. Nothing in it is called.
namespace Boo.Lang.Runtime
{
	internal static class RuntimeServices {}
}
