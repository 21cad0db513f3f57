// Stand-in for UnityEngine.Object: base of engine objects; converting one to bool tells
// whether it exists (false for null), as the game's `(bool)offscreen_` checks expect.
namespace UnityEngine
{
    public class Object
    {
        public static explicit operator bool(Object obj)
        {
            return obj != null;
        }
    }
}
