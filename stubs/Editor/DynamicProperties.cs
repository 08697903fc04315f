// Stand-in for the level editor's dynamic properties (CSharpFramework.DynamicProperties).
using System;
using System.Collections;
using System.Collections.Generic;

namespace CSharpFramework.DynamicProperties
{
    public enum PropertyFlags_e
    {
        None = 0,
        Hidden = 1,
    }

    /// <summary>
    /// The description of a property: name, type, default, description and the attributes the
    /// editor shows it with.
    /// </summary>
    public class DynamicPropertyType
    {
        public string Name;
        public Type NativeType;
        public object DefaultValue;
        public string Description;
        public string Category;
        public bool BitmapBrowse;
        public IEngineManager.ObjectKeyType_e? SceneObjectKey;
        public List<string> EditorHints = new List<string>();

        public DynamicPropertyType(string name, Type type, object defaultValue, string description)
        {
            Name = name;
            NativeType = type;
            DefaultValue = defaultValue;
            Description = description;
        }

        public void AddCategoryAttribute(string category) { Category = category; }
        public void AddBitmapBrowseAttribute() { BitmapBrowse = true; }
        public void AddSceneObjectKeyAttribute(IEngineManager.ObjectKeyType_e keyType) { SceneObjectKey = keyType; }
        public void AddEditorHint(string hint) { EditorHints.Add(hint); }
    }

    public class DynamicProperty
    {
        public DynamicPropertyType PropertyType;
        public object Value;

        public DynamicProperty(DynamicPropertyType type, object value)
        {
            PropertyType = type;
            Value = value;
        }
    }

    public class DynamicPropertyCollectionType
    {
        public string UniqueName;

        public DynamicPropertyCollectionType(string uniqueName)
        {
            UniqueName = uniqueName;
        }
    }

    public class DynamicPropertyCollection
    {
        public DynamicPropertyCollectionType CollectionType;
        public ArrayList Properties = new ArrayList();

        public DynamicPropertyCollection(DynamicPropertyCollectionType type)
        {
            CollectionType = type;
        }
    }
}
