/*
 * Gives a type a deep copy by serializing it with BinaryFormatter into memory and reading it back,
 * so the whole object graph must be serializable.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace slave_uds
{
    [Serializable]
    public class serializableCloneableBase<T> : ICloneable<T>, System.ICloneable where T : serializableCloneableBase<T>
    {
        public T Clone()
        {
            MemoryStream ms = new MemoryStream();

            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(ms, this);
            ms.Position = 0;

            return bf.Deserialize(ms) as T;
        }

        System.Object System.ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
