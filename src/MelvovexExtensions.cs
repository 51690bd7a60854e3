// The maker's own namespace: the effect scripts and Director import it, nothing in it is used.
namespace MelvovexExtensions
{
    public static class Extensions
    {
    }
}
