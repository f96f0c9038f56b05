namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// The user state of a service call: the request it answers and the caller's own state.
    /// </summary>
    public class UserSchemaWrapper<TSchema, TUserData>
    {
        public TSchema Schema { get; set; }

        public TUserData UserData { get; set; }
    }
}
