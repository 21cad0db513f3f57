// Stand-in for the framework's MeshManager: keeps the depth set for the next meshes drawn.
namespace kairo.unity.graphics
{
    public class MeshManager
    {
        private int depth_;

        public void SetDepth(int depth)
        {
            depth_ = depth;
        }
    }
}
