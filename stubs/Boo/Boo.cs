// Stand-in for the Boo language runtime (Boo.Lang is not served by any registry): what the
// decompiled UnityScript of SettingsManager needs: the generator classes.
// UnityScript.Lang has no type that the code uses; the namespace is declared so its using compiles.
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang
{
    public abstract class GenericGenerator<T> : IEnumerable<T>
    {
        public abstract IEnumerator<T> GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // A generator's state machine: MoveNext runs the body from _state, Yield hands a value and the
    // state to resume from.
    public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T>
    {
        protected T _current;
        protected int _state;
        public T Current => _current;
        object IEnumerator.Current => _current;
        public abstract bool MoveNext();
        public void Reset() { }
        public void Dispose() { }
        protected bool Yield(int state, T value) { _state = state; _current = value; return true; }
        protected bool YieldDefault(int state) { _state = state; _current = default; return true; }
    }
}

namespace UnityScript.Lang { }
