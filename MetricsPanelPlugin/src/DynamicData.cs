/*
 * Stores named values in a dictionary and exposes them as dynamic members: reading obj.Foo looks
 * up the key "Foo" and assigning obj.Foo adds that key. The string overload of TrySetMember and
 * the Properties dictionary reach the same store by name, and enumeration yields its key/value
 * pairs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;

namespace MetricsPanelPlugin
{
    /// <summary>
    /// Implements a dynamically defined and typed class.
    /// </summary>
    public class DynamicData : DynamicObject, IEnumerable
    {
        private Dictionary<string, object> mProperties;

        public Dictionary<string, object> Properties { get { return mProperties; } }

        public DynamicData()
        {
            mProperties = new Dictionary<string, object>();
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return mProperties.TryGetValue(binder.Name, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Add throws if the name is already present, so a dynamic member can be assigned only
            // once; the string overload below overwrites instead.
            mProperties.Add(binder.Name, value);
            return true;
        }

        public bool TrySetMember(string name, object value)
        {
            mProperties[name] = value;
            return true;
        }

        public IEnumerator GetEnumerator()
        {
            return mProperties.GetEnumerator();
        }
    }
}
