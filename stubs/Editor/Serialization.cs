// Stand-in for the level editor's serialization helpers and script symbol types.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using CSharpFramework.Math;

namespace CSharpFramework.Serialization
{
    /// <summary>
    /// Values as the engine writes them in strings: invariant numbers, vectors and colours as
    /// comma-separated components.
    /// </summary>
    public static class SerializationHelper
    {
        public static string GetEngineStringFromObject(object value)
        {
            if (value is Vector3F)
            {
                Vector3F v = (Vector3F)value;
                return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", v.X, v.Y, v.Z);
            }
            if (value is Color)
            {
                Color c = (Color)value;
                return c.R + "," + c.G + "," + c.B + "," + c.A;
            }
            if (value is bool)
                return (bool)value ? "TRUE" : "FALSE";
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static object GetObjectFromStringData(Type type, string data)
        {
            if (type == typeof(Vector3F))
            {
                string[] p = data.Split(',');
                return new Vector3F(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture), float.Parse(p[2], CultureInfo.InvariantCulture));
            }
            if (type == typeof(Color))
            {
                string[] p = data.Split(',');
                return Color.FromArgb(p.Length > 3 ? int.Parse(p[3]) : 255, int.Parse(p[0]), int.Parse(p[1]), int.Parse(p[2]));
            }
            if (type == typeof(bool))
                return string.Equals(data, "TRUE", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(string))
                return data;
            return Convert.ChangeType(data, type, CultureInfo.InvariantCulture);
        }
    }
}

namespace CSharpFramework.BaseTypes
{
    public enum SymbolType
    {
        Table,
        Function,
        String,
        Number,
    }

    public class SymbolInfo
    {
        public string Name;
        public SymbolType Type;

        public SymbolInfo(string name, SymbolType type)
        {
            Name = name;
            Type = type;
        }

        public override bool Equals(object obj)
        {
            SymbolInfo other = obj as SymbolInfo;
            return other != null && other.Name == Name && other.Type == Type;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }

    public class SymbolCollection : List<SymbolInfo>
    {
    }
}
