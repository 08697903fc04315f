// Stand-in for the level editor's shapes, components and links (CSharpFramework.Shapes).
using System;
using System.Collections.Generic;
using CSharpFramework.DynamicProperties;
using CSharpFramework.Math;

namespace CSharpFramework.Shapes
{
    public class Shape3D
    {
        public string ShapeName;
        public Vector3F Position;

        public Shape3D(string name)
        {
            ShapeName = name;
        }
    }

    public class VisibilityZoneShape : Shape3D
    {
        public IntPtr NativeZonePointer;

        public VisibilityZoneShape(string name) : base(name)
        {
        }
    }

    /// <summary>
    /// A component on a shape: a property collection of a component type, with its native object.
    /// </summary>
    public class ShapeComponent : DynamicPropertyCollection
    {
        public IntPtr NativePtr;
        public string IDString;

        public ShapeComponent(DynamicPropertyCollectionType type) : base(type)
        {
        }
    }

    public class ShapeLink
    {
        public Shape3D OwnerShape;
        public string PrimaryStringId;

        public ShapeLink(Shape3D owner, string primaryStringId)
        {
            OwnerShape = owner;
            PrimaryStringId = primaryStringId;
        }
    }

    public class LinkSource : ShapeLink
    {
        public LinkSource(Shape3D owner, string primaryStringId) : base(owner, primaryStringId) { }
    }

    public class LinkTarget : ShapeLink
    {
        public LinkTarget(Shape3D owner, string primaryStringId) : base(owner, primaryStringId) { }
    }

    /// <summary>
    /// The result of tracing a ray against shapes.
    /// </summary>
    public class ShapeTraceResult
    {
    }

    public class LinkCollection : List<ShapeLink>
    {
    }
}
