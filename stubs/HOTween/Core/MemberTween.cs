// Stand-in for HOTween: one tweened member of a target (not a HOTween API): the field or property found
// by name, its start and end values, and the value in between. Float, int, Vector2, Vector3, Color and
// Quaternion members are tweened; a relative end value is added to the start value (for a Quaternion,
// multiplied onto it).
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    internal sealed class MemberTween
    {
        private enum Kind
        {
            Float,
            Int,
            Vector2,
            Vector3,
            Color,
            Quaternion,
        }

        private readonly string name;
        private readonly PropertyInfo property;
        private readonly FieldInfo field;
        private readonly Kind kind;
        private readonly object endSetting;
        private readonly bool isRelative;
        private object from;
        private object to;

        private MemberTween(string name, PropertyInfo property, FieldInfo field, Kind kind, object endSetting, bool isRelative)
        {
            this.name = name;
            this.property = property;
            this.field = field;
            this.kind = kind;
            this.endSetting = endSetting;
            this.isRelative = isRelative;
        }

        // Null (with a warning) when the target has no such member or the value does not fit it.
        internal static MemberTween Create(object target, string name, object endValue, bool isRelative)
        {
            PropertyInfo property = null;
            FieldInfo field = null;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null && property == null && field == null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, flags);
                if (p != null && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    property = p;
                    break;
                }
                FieldInfo f = t.GetField(name, flags);
                if (f != null && !f.IsInitOnly && !f.IsLiteral)
                {
                    field = f;
                }
            }
            if (property == null && field == null)
            {
                Debug.LogWarning("HOTween: " + target.GetType().Name + " has no field or property '" + name + "' that can be tweened.");
                return null;
            }
            Type memberType = property != null ? property.PropertyType : field.FieldType;
            Kind kind;
            object end;
            if (!TryKind(memberType, out kind) || !TryConvert(kind, endValue, out end))
            {
                Debug.LogWarning("HOTween: can't tween " + target.GetType().Name + "." + name + " (" + memberType.Name + ") to " + (endValue == null ? "null" : endValue.GetType().Name) + ".");
                return null;
            }
            return new MemberTween(name, property, field, kind, end, isRelative);
        }

        // The tween starts: the start value is read now, and the end value made from it if relative.
        internal void Begin(object target)
        {
            from = Get(target);
            to = isRelative ? Add(from, endSetting) : endSetting;
        }

        internal void Apply(object target, float eased, bool atEnd)
        {
            Set(target, atEnd ? to : Lerp(from, to, eased));
        }

        private object Get(object target)
        {
            return property != null ? property.GetValue(target, null) : field.GetValue(target);
        }

        private void Set(object target, object value)
        {
            if (property != null)
            {
                property.SetValue(target, value, null);
            }
            else
            {
                field.SetValue(target, value);
            }
        }

        private static bool TryKind(Type type, out Kind kind)
        {
            if (type == typeof(float)) { kind = Kind.Float; return true; }
            if (type == typeof(int)) { kind = Kind.Int; return true; }
            if (type == typeof(Vector2)) { kind = Kind.Vector2; return true; }
            if (type == typeof(Vector3)) { kind = Kind.Vector3; return true; }
            if (type == typeof(Color)) { kind = Kind.Color; return true; }
            if (type == typeof(Quaternion)) { kind = Kind.Quaternion; return true; }
            kind = Kind.Float;
            return false;
        }

        private static bool TryConvert(Kind kind, object value, out object converted)
        {
            converted = null;
            if (value == null)
            {
                return false;
            }
            switch (kind)
            {
                case Kind.Float:
                    if (value is IConvertible && !(value is string))
                    {
                        converted = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                    }
                    break;
                case Kind.Int:
                    if (value is IConvertible && !(value is string))
                    {
                        converted = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    }
                    break;
                case Kind.Vector2:
                    if (value is Vector2) converted = value;
                    break;
                case Kind.Vector3:
                    if (value is Vector3) converted = value;
                    break;
                case Kind.Color:
                    if (value is Color) converted = value;
                    break;
                case Kind.Quaternion:
                    if (value is Quaternion) converted = value;
                    break;
            }
            return converted != null;
        }

        private object Add(object a, object b)
        {
            switch (kind)
            {
                case Kind.Float:
                    return (float)a + (float)b;
                case Kind.Int:
                    return (int)a + (int)b;
                case Kind.Vector2:
                    {
                        Vector2 u = (Vector2)a, v = (Vector2)b;
                        return new Vector2(u.x + v.x, u.y + v.y);
                    }
                case Kind.Vector3:
                    {
                        Vector3 u = (Vector3)a, v = (Vector3)b;
                        return new Vector3(u.x + v.x, u.y + v.y, u.z + v.z);
                    }
                case Kind.Color:
                    {
                        Color u = (Color)a, v = (Color)b;
                        return new Color(u.r + v.r, u.g + v.g, u.b + v.b, u.a + v.a);
                    }
                default:
                    return (Quaternion)a * (Quaternion)b;
            }
        }

        private object Lerp(object a, object b, float t)
        {
            switch (kind)
            {
                case Kind.Float:
                    return L((float)a, (float)b, t);
                case Kind.Int:
                    return (int)Math.Round(L((int)a, (int)b, t));
                case Kind.Vector2:
                    {
                        Vector2 u = (Vector2)a, v = (Vector2)b;
                        return new Vector2(L(u.x, v.x, t), L(u.y, v.y, t));
                    }
                case Kind.Vector3:
                    {
                        Vector3 u = (Vector3)a, v = (Vector3)b;
                        return new Vector3(L(u.x, v.x, t), L(u.y, v.y, t), L(u.z, v.z, t));
                    }
                case Kind.Color:
                    {
                        Color u = (Color)a, v = (Color)b;
                        return new Color(L(u.r, v.r, t), L(u.g, v.g, t), L(u.b, v.b, t), L(u.a, v.a, t));
                    }
                default:
                    return Slerp((Quaternion)a, (Quaternion)b, t);
            }
        }

        private static float L(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        // The shorter way round from a to b at constant angular speed.
        private static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            double wa, wb;
            if (dot > 0.9995)
            {
                wa = 1 - t;
                wb = t;
            }
            else
            {
                double theta = Math.Acos(Math.Min(1.0, dot));
                double sin = Math.Sin(theta);
                wa = Math.Sin((1 - t) * theta) / sin;
                wb = Math.Sin(t * theta) / sin;
            }
            Quaternion q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
            double len = Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return len > 1e-9 ? new Quaternion((float)(q.x / len), (float)(q.y / len), (float)(q.z / len), (float)(q.w / len)) : b;
        }
    }
}
