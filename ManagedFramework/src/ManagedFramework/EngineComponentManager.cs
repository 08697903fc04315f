using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ManagedBase;
using CSharpFramework;
using CSharpFramework.Scene;
using CSharpFramework.Serialization;
using CSharpFramework.AssetManagement;
using CSharpFramework.Shapes;
using CSharpFramework.Math;
using System.Collections.Specialized;
using CSharpFramework.DynamicProperties;

namespace ManagedFramework
{
	public partial class EngineComponentManager : IShapeComponentManager
	{
		public EngineComponentManager()
		{
		}

		public override void Activate([MarshalAs(UnmanagedType.U1)] bool bStatus)
		{
			base.Activate(bStatus);
		}

		/// <summary>
		/// Must only be called before a native component exists, as the assert states. If native
		/// creation returns null, NativePtr stays unset and no properties are pushed.
		/// </summary>
		public unsafe override void CreateNativeComponent(ShapeComponent component)
		{
			System.Diagnostics.Debug.Assert(component.NativePtr == IntPtr.Zero);
			IVObjectComponent* pNativeComponent = CreateNativeComponent(component.CollectionType.UniqueName);
			if (pNativeComponent != null)
			{
				component.NativePtr = (IntPtr)pNativeComponent;
				// An existing IDString is kept. Only a null one is filled from the native
				// component's id.
				if (component.IDString == null)
				{
					component.IDString = new string((sbyte*)Module1.GetComponentIDString(pNativeComponent->m_iComponentID));
				}

				// Properties are pushed only after NativePtr is set, because the push goes through
				// that pointer.
				SetNativeComponentProperty(component, null);
			}
		}

		public unsafe override PropertyFlags_e GetComponentPropertyFlags(ShapeComponent component, DynamicProperty prop)
		{
			return ConversionUtils.GetPropertyFlags(prop, (VTypedObject*)component.NativePtr);
		}

		public unsafe override void GetComponentStandardValues(ShapeComponent component, string key, System.Collections.Specialized.StringCollection list)
		{
			ConversionUtils.RetrieveStandardValues((VisTypedEngineObject_cl*)component.NativePtr, key, list);
		}

		/// <summary>
		/// The engine creates a component of that type; null for a type it does not know.
		/// </summary>
		public unsafe IVObjectComponent* CreateNativeComponent(string typeName)
		{
			return IVObjectComponent.Create(typeName);
		}

		/// <summary>
		/// Writes one property of the component to its native component, or all of them for null.
		/// </summary>
		public unsafe void SetNativeComponentProperty(ShapeComponent component, DynamicProperty prop)
		{
			VisTypedEngineObject_cl* pNative = (VisTypedEngineObject_cl*)component.NativePtr;
			if (object.ReferenceEquals(prop, null))
				ConversionUtils.SetObjectVariables(pNative, component);
			else
				ConversionUtils.SetObjectVariable(pNative, prop);
		}
	}
}
