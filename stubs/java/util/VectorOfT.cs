// Stand-in for java.util.Vector<T>: a growable list with the Java Vector method names.
// The non-generic java.util.Vector derives from Vector<object>, so the game's casts
// `(java.util.Vector<object>)someVector` are plain upcasts and always succeed.
using System.Collections.Generic;

namespace java.util
{
    public class Vector<T>
    {
        private readonly List<T> items_ = new List<T>();

        public int Size()
        {
            return items_.Count;
        }

        public void AddElement(T obj)
        {
            items_.Add(obj);
        }

        public void Add(T obj)
        {
            items_.Add(obj);
        }

        public void InsertElementAt(T obj, int index)
        {
            items_.Insert(index, obj);
        }

        public T ElementAt(int index)
        {
            return items_[index];
        }

        public T FirstElement()
        {
            return items_[0];
        }

        public T LastElement()
        {
            return items_[items_.Count - 1];
        }

        public void SetElementAt(T obj, int index)
        {
            items_[index] = obj;
        }

        public bool Contains(T obj)
        {
            return items_.Contains(obj);
        }

        public int IndexOf(T obj)
        {
            return items_.IndexOf(obj);
        }

        public void RemoveElementAt(int index)
        {
            items_.RemoveAt(index);
        }

        // Removes the first occurrence; false if it was not there.
        public bool RemoveElement(T obj)
        {
            return items_.Remove(obj);
        }

        public bool Remove(T obj)
        {
            return items_.Remove(obj);
        }

        public void RemoveAllElements()
        {
            items_.Clear();
        }

        public List<T>.Enumerator GetEnumerator()
        {
            return items_.GetEnumerator();
        }
    }
}
