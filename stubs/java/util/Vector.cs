// Stand-in for java.util.Vector (raw): a Vector of objects. It is a Vector<object>, so the
// game's casts from Vector to java.util.Vector<object> work on any Vector.
namespace java.util
{
    public class Vector : Vector<object>
    {
    }
}
