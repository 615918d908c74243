/*
 * Gives Clone a typed result, hiding the object-returning System.ICloneable version.
 */
using System;

namespace slave_uds
{
    public interface ICloneable<T> : System.ICloneable
    {
        new T Clone();
    }
}
