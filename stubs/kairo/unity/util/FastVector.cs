// Stand-in for the framework's FastVector: a growable list of objects with java.util.Vector's
// element methods; RemoveAllElementsKeep empties it but keeps its storage for reuse.
// (AddElement is not called in the first commit's src but the missing code that fills
// AppData.gameObjectArguments_ needs it.)
using System.Collections.Generic;

namespace kairo.unity.util
{
    public class FastVector
    {
        private List<object> items_ = new List<object>();

        public int Size()
        {
            return items_.Count;
        }

        public void AddElement(object o)
        {
            items_.Add(o);
        }

        public object ElementAt(int index)
        {
            return items_[index];
        }

        public object FirstElement()
        {
            if (items_.Count == 0) throw new System.InvalidOperationException("FastVector is empty");
            return items_[0];
        }

        public object LastElement()
        {
            if (items_.Count == 0) throw new System.InvalidOperationException("FastVector is empty");
            return items_[items_.Count - 1];
        }

        public void SetElementAt(object o, int index)
        {
            items_[index] = o;
        }

        public void InsertElementAt(object o, int index)
        {
            items_.Insert(index, o);
        }

        public void RemoveElementAt(int index)
        {
            items_.RemoveAt(index);
        }

        public void RemoveAllElements()
        {
            items_ = new List<object>();
        }

        public void RemoveAllElementsKeep()
        {
            items_.Clear();
        }
    }
}
