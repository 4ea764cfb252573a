/*
 * Generic event argument that carries one value, set only by the constructor.
 */
using System;
public class EventArgs<T> : EventArgs {
    public T Value { get; private set; }

    public EventArgs(T val) {
        Value = val;
    }
}
