namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// Carries two objects as one user state through an asynchronous call.
    /// </summary>
    public class CustomWrapper<T1, T2>
    {
        public CustomWrapper(T1 object1, T2 object2)
        {
            Object1 = object1;
            Object2 = object2;
        }

        public T1 Object1 { get; private set; }

        public T2 Object2 { get; private set; }
    }
}
