using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace Melvator.Util
{
    /// <summary>
    /// Binds the types of a binary-serialized state (the user's random generator) to this program's types by their
    /// full names, whatever assembly wrote them (the server's or an older client's).
    /// </summary>
    public class CustomSerializationBinderHelper : SerializationBinder
    {
        private static readonly CustomSerializationBinderHelper instance = new CustomSerializationBinderHelper();

        public static CustomSerializationBinderHelper Instance
        {
            get
            {
                return instance;
            }
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = typeof(CustomSerializationBinderHelper).GetTypeInfo().Assembly.GetType(typeName);
            if (type != null)
            {
                return type;
            }

            type = Type.GetType(typeName);
            if (type != null)
            {
                return type;
            }

            return Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
        }
    }
}
