// Stand-in for Rewired.Utils: src only imports the namespace (ChaptersMenuScroll.cs); nothing in it is used.
namespace Rewired.Utils
{
    public static class MathTools
    {
    }
}
