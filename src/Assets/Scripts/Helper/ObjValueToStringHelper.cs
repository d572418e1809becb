/*
 * Formats a debug text for a value. The text starts with a header holding the given name and the
 * static type T. It then shows either the value itself, a collection count, or one line per public
 * field. The choice uses typeof(T) rather than the runtime type, so a boxed int passed as object
 * goes through the field path.
 */
using System.Reflection;
using System.Collections;
using System.Text;

namespace Melvator.Helper
{
    class ObjValueToStringHelper
    {
        public ObjValueToStringHelper()
        {
        }

        public static string GetMemberInfo<T>(T Object, string InstanceName)
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append(string.Format(" \n Object Name : {0} \n", InstanceName));
            stringBuilder.Append(string.Format("Object Type : {0} \n", typeof(T).ToString()));

            // The checks run in this order: null; then int, string, float or any enum; then
            // ICollection; and otherwise fields. Arrays and lists therefore report only their
            // count.
            if (Object == null)
            {
                return stringBuilder.Append(string.Format("Object Value : NULL ")).ToString();
            }
            else if (typeof(int).IsAssignableFrom(typeof(T)) || typeof(string).IsAssignableFrom(typeof(T)) ||
                typeof(float).IsAssignableFrom(typeof(T)) || typeof(System.Enum).IsAssignableFrom(typeof(T)))
            {
                stringBuilder.Append(string.Format("Object Value : {0}", Object.ToString()));
                return stringBuilder.ToString();
            }

            else if (typeof(ICollection).IsAssignableFrom(typeof(T)))
            {
                ICollection collection = Object as ICollection;
                if (collection == null)
                {
                    return null;
                }

                return GetMemberInfoByCollection(collection, stringBuilder);
            }
            else
            {
                return GetMemberInfoByConstruct<T>(Object, stringBuilder);
            }
        }
        private static string GetMemberInfoByConstruct<T>(T obj, StringBuilder builder)
        {
            // GetFields without binding flags returns only the public fields of the runtime type,
            // so properties and non-public fields are not listed.
            FieldInfo[] fieldInfo = obj.GetType().GetFields();

            for (int i = 0; i < fieldInfo.Length; i++)
            {
                builder.Append(string.Format("Field Name : {0}  / ", fieldInfo[i].Name));
                object value = fieldInfo[i].GetValue(obj);
                if (value == null)
                {
                    value = "NULL";
                }

                else if (typeof(ICollection).IsAssignableFrom(value.GetType()))
                {
                    int count = 0;
                    ICollection collection = value as ICollection;
                    if (collection != null)
                    {
                        count = collection.Count;
                    }

                    builder.Append(string.Format("Field Collection Count : {0}\n", count));
                    continue;
                }

                builder.Append(string.Format("Field Value : {0}\n", value));
            }

            return builder.ToString();
        }
        /// <summary>
        /// Appends only the element count; the elements themselves are not listed.
        /// </summary>
        private static string GetMemberInfoByCollection<T>(T obj, StringBuilder builder) where T : ICollection
        {
            string count = obj.Count.ToString();
            builder.Append(string.Format("Object Count : {0}", count));
            return builder.ToString();
        }
    }
}
