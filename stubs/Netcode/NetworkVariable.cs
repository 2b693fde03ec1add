// Stand-in for Unity Netcode for GameObjects (Unity.Netcode): network variables and lists held in this process;
// NetworkVariable fires OnValueChanged when its value changes. Write permission is not enforced, as Rpcs run locally.
using System.Collections.Generic;

namespace Unity.Netcode
{
    public enum NetworkVariableReadPermission
    {
        Everyone,
    }

    public enum NetworkVariableWritePermission
    {
        Server,
    }

    public abstract class NetworkVariableBase
    {
        /// <summary>
        /// Does nothing here. The library marks the variable so that its value is sent on the next
        /// network update.
        /// </summary>
        public virtual void SetDirty(bool isDirty)
        {
        }

        public abstract void WriteField(FastBufferWriter writer);
        public abstract void ReadField(FastBufferReader reader);
        public abstract void WriteDelta(FastBufferWriter writer);
        public abstract void ReadDelta(FastBufferReader reader, bool keepDirtyDelta);
    }

    /// <summary>
    /// Unlike the library's NetworkVariable, this one does not derive from NetworkVariableBase.
    /// </summary>
    public class NetworkVariable<T>
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;
        T value;

        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            this.value = value;
        }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                T previous = this.value;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }

    public class NetworkList<T>
    {
        readonly List<T> items = new List<T>();

        public NetworkList(IEnumerable<T> values = null, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            if (values != null)
            {
                items.AddRange(values);
            }
        }

        public int Count => items.Count;

        public T this[int index]
        {
            get => items[index];
            set => items[index] = value;
        }

        public void Add(T item) => items.Add(item);
        public void RemoveAt(int index) => items.RemoveAt(index);
        public List<T>.Enumerator GetEnumerator() => items.GetEnumerator();

        public void SetDirty(bool isDirty)
        {
        }
    }
}
