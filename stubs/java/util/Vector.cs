// Stand-in for java.util.Vector (raw): the generic Vector of objects.
namespace java.util
{
    public class Vector : Vector<object>
    {
    }
}
