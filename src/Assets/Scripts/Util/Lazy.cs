using System;

namespace Melvator.Util
{
    // Creates the value on first use; without a factory it calls T's constructor, private ones too.
    public class Lazy<T>
    {
        private System.Lazy<T> lazy;

        public Lazy()
            : this(false)
        {
        }

        public Lazy(bool isThreadSafe)
            : this(() => (T)Activator.CreateInstance(typeof(T), true), isThreadSafe)
        {
        }

        public Lazy(Func<T> valueFactory, bool isThreadSafe)
        {
            this.lazy = new System.Lazy<T>(valueFactory, isThreadSafe);
        }

        public bool IsValueCreated
        {
            get
            {
                return this.lazy.IsValueCreated;
            }
        }

        public T Value
        {
            get
            {
                return this.lazy.Value;
            }
        }
    }
}
