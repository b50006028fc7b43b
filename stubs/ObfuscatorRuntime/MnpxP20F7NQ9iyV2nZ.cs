// Stand-in for the obfuscator's runtime (outside code the obfuscator injected): static constructors call
// HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh() to initialise it. The product's strings come from its own
// table (gPOB0kjvl7YURPivub), so there is nothing to initialise: the call does nothing.
namespace HaLjUQeeriAso2wajg
{
    internal static class MnpxP20F7NQ9iyV2nZ
    {
        internal static void dgD6bYjzj5lVh()
        {
        }
    }
}
