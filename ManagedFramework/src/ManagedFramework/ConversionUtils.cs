/*
 * Converts between engine-native data reached through raw pointers and the editor's managed types.
 * Matrices and bounding boxes are copied float by float at fixed byte offsets. Shader effects are
 * compiled from a ShaderEffectConfig or described back into one. Native engine variables become
 * DynamicPropertyType objects, and DynamicProperty values are written back as engine strings by
 * variable name. Trigger components are matched to editor links, and a ShapeComponent's native
 * half is created on demand before it is attached to or removed from a native object.
 */
using System;
using System.Runtime.InteropServices;

using CSharpFramework;
using CSharpFramework.Serialization;
using CSharpFramework.Scene;
using CSharpFramework.Math;
using CSharpFramework.AssetManagement;
using ManagedBase;
using CSharpFramework.DynamicProperties;
using CSharpFramework.Shapes;

using ManagedFramework;

namespace ManagedFramework
{
	/// <summary>
	/// Static collection of helper methods that convert between native and managed types
	/// </summary>
	public partial class ConversionUtils
	{
		/// <summary>
		/// Reads the nine floats at offsets 0 to 32 in the order Matrix3FToVisMatrix3x3 writes M11,
		/// M12, M13, M21 and so on, and hands them to Set in that same order.
		/// </summary>
		public static unsafe void VisMatrix3x3ToMatrix3F(ref Matrix3F pDest, VisMatrix3x3_cl* mat)
		{
			pDest.Set(*(float*)mat, *(float*)((nint)mat + 4), *(float*)((nint)mat + 8), *(float*)((nint)mat + 12), *(float*)((nint)mat + 16), *(float*)((nint)mat + 20), *(float*)((nint)mat + 24), *(float*)((nint)mat + 28), *(float*)((nint)mat + 32));
		}

		/// <summary>
		/// Reads sixteen floats at offsets 0 to 60, four per row, in the order
		/// Matrix4FToVisMatrix4x4 writes them, and passes them to Set in that order.
		/// </summary>
		public static unsafe void VisMatrix4x4ToMatrix4F(ref Matrix4F pDest, VisMatrix4x4_cl* mat)
		{
			pDest.Set(*(float*)mat, *(float*)((nint)mat + 4), *(float*)((nint)mat + 8), *(float*)((nint)mat + 12), *(float*)((nint)mat + 16), *(float*)((nint)mat + 20), *(float*)((nint)mat + 24), *(float*)((nint)mat + 28), *(float*)((nint)mat + 32), *(float*)((nint)mat + 36), *(float*)((nint)mat + 40), *(float*)((nint)mat + 44), *(float*)((nint)mat + 48), *(float*)((nint)mat + 52), *(float*)((nint)mat + 56), *(float*)((nint)mat + 60));
		}

		/// <summary>
		/// Writes 36 bytes row by row: row n starts at 12*(n-1), so M23 lands at 12 + 8 = 20.
		/// </summary>
		public static unsafe void Matrix3FToVisMatrix3x3(VisMatrix3x3_cl* dest, ref Matrix3F pSrc)
		{
			*(float*)dest = pSrc.M11;
			*(float*)((nint)dest + 4) = pSrc.M12;
			*(float*)((nint)dest + 8) = pSrc.M13;
			*(float*)((nint)dest + 12) = pSrc.M21;
			*(float*)((nint)dest + 16) = pSrc.M22;
			*(float*)((nint)dest + 20) = pSrc.M23;
			*(float*)((nint)dest + 24) = pSrc.M31;
			*(float*)((nint)dest + 28) = pSrc.M32;
			*(float*)((nint)dest + 32) = pSrc.M33;
		}

		/// <summary>
		/// Writes 64 bytes row by row: row n starts at 16*(n-1), so M32 lands at 32 + 4 = 36.
		/// </summary>
		public static unsafe void Matrix4FToVisMatrix4x4(VisMatrix4x4_cl* dest, ref Matrix4F pSrc)
		{
			*(float*)dest = pSrc.M11;
			*(float*)((nint)dest + 4) = pSrc.M12;
			*(float*)((nint)dest + 8) = pSrc.M13;
			*(float*)((nint)dest + 12) = pSrc.M14;
			*(float*)((nint)dest + 16) = pSrc.M21;
			*(float*)((nint)dest + 20) = pSrc.M22;
			*(float*)((nint)dest + 24) = pSrc.M23;
			*(float*)((nint)dest + 28) = pSrc.M24;
			*(float*)((nint)dest + 32) = pSrc.M31;
			*(float*)((nint)dest + 36) = pSrc.M32;
			*(float*)((nint)dest + 40) = pSrc.M33;
			*(float*)((nint)dest + 44) = pSrc.M34;
			*(float*)((nint)dest + 48) = pSrc.M41;
			*(float*)((nint)dest + 52) = pSrc.M42;
			*(float*)((nint)dest + 56) = pSrc.M43;
			*(float*)((nint)dest + 60) = pSrc.M44;
		}

		/// <summary>
		/// The native box holds the min corner as x, y, z at offsets 0 to 8 with a fourth float at
		/// 12, and the max corner at 16 to 24 with a fourth float at 28. Both fourth floats are set
		/// to 1 in either branch, and dest is returned so the call can be chained.
		/// </summary>
		public static unsafe VisBoundingBox_cl* BoundingBoxToVBoundingBox(VisBoundingBox_cl* dest, BoundingBox box)
		{
			// The zeros written at 16 to 24 are overwritten at once by X2, Y2 and Z2. A null or
			// invalid box becomes min = float.MaxValue and max = float.MinValue, and
			// BoxContainsPoint returns 0 for every point in that box, because no float is both at
			// least MaxValue and at most MinValue.
			if (!object.ReferenceEquals(box, null) && box.Valid)
			{
				*(float*)((nint)dest + 12) = 1F;
				*(float*)((nint)dest + 16 + 8) = 0F;
				*(float*)((nint)dest + 16 + 4) = 0F;
				*(float*)((nint)dest + 16) = 0F;
				*(float*)((nint)dest + 16 + 12) = 1F;
				*(float*)dest = box.X1;
				*(float*)((nint)dest + 4) = box.Y1;
				*(float*)((nint)dest + 8) = box.Z1;
				*(float*)((nint)dest + 16) = box.X2;
				*(float*)((nint)dest + 20) = box.Y2;
				*(float*)((nint)dest + 24) = box.Z2;
				return dest;
			}
			*(float*)dest = float.MaxValue;
			*(float*)((nint)dest + 4) = float.MaxValue;
			*(float*)((nint)dest + 8) = float.MaxValue;
			*(float*)((nint)dest + 12) = 1F;
			*(float*)((nint)dest + 16) = float.MinValue;
			*(float*)((nint)dest + 16 + 4) = float.MinValue;
			*(float*)((nint)dest + 16 + 8) = float.MinValue;
			*(float*)((nint)dest + 16 + 12) = 1F;
			return dest;
		}

		public unsafe static VCompiledEffect* GetShaderEffect(ShaderEffectConfig pFXConfig, [MarshalAs(UnmanagedType.U1)]bool bForModels, [MarshalAs(UnmanagedType.U1)]bool bForceUnique)
		{
			// Bit 0 marks the effect for models and bit 1 forces a unique instance, so passing
			// both as true gives 3.
			int iFlags = 0;
			if(bForModels) iFlags|=0x00000001;
			if(bForceUnique) iFlags|=0x00000002;
			return ConversionUtils.GetShaderEffect(pFXConfig,iFlags);

		}

		/// <summary>
		/// Returns null only when there is no compiled effect. Otherwise a new config is filled by
		/// UpdateShaderEffectConfig, which may take the resource and library from the effect
		/// itself.
		/// </summary>
		public unsafe static ShaderEffectConfig GetShaderEffectConfig(VShaderEffectLib* pLib, VShaderEffectResource* pResource, VCompiledEffect* pSourceFX)
		{
			if (pSourceFX == null)
			{
				return null;
			}
			ShaderEffectConfig pTemp = new ShaderEffectConfig(null);
			ConversionUtils.UpdateShaderEffectConfig(pLib, pResource, pSourceFX, pTemp);
			return pTemp;
		}

		public unsafe static void AddTypeSpecificAttributes(int eType, DynamicPropertyType pProp, int hints, byte* szEditorHints)
		{
			// Types 9 and 11 get only the bitmap browse attribute, so their hint bits and editor
			// hint string are never read.
			if (eType == 9 || eType == 11)
			{
				pProp.AddBitmapBrowseAttribute();
			}
			else
			{
				// Bit 16 (0x10) of the hints adds a scene-object key attribute. For example, hints
				// of 0x12 have it set.
				if ((hints & 16) != 0)
				{
					pProp.AddSceneObjectKeyAttribute(IEngineManager.ObjectKeyType_e.IPix2D);
				}
				ConversionUtils.ParseEditorHintString(pProp, szEditorHints);
			}
		}

		/// <summary>
		/// Enum variables (type 3) are built by CreateEngineEnumType. Any other type without a
		/// managed equivalent makes the method return null before category or attributes are
		/// touched.
		/// </summary>
		public unsafe static DynamicPropertyType ConvertVariable(VisVariable_cl* pNativeVar)
		{
			DynamicPropertyType prop;
			int eType = pNativeVar->m_eType;
			if (eType != 3)
			{
				System.Type type = ConversionUtils.ConvertType(eType);
				if (type == null)
				{
					return null;
				}

				// The default value string is parsed into the target type. The name is at the
				// start of the variable.
				object defaultValue = SerializationHelper.GetObjectFromStringData(type, new string((sbyte*)pNativeVar->m_szDefaultValue));
				prop = new DynamicPropertyType(new string((sbyte*)pNativeVar), type, defaultValue, new string((sbyte*)pNativeVar->m_szDescription));
			}
			else
			{
				prop = ConversionUtils.CreateEngineEnumType(pNativeVar);
			}
			// The category pointer is optional, and zero means no category attribute.
			if (pNativeVar->m_szCategory != 0)
			{
				prop.AddCategoryAttribute(new string((sbyte*)pNativeVar->m_szCategory));
			}
			// m_szEditorHints goes through the int overload, which casts it back to a byte pointer
			// before the hints are parsed.
			ConversionUtils.AddTypeSpecificAttributesOLD(eType, prop, pNativeVar->m_iHints, pNativeVar->m_szEditorHints);
			return prop;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe static bool SetObjectVariable(VisTypedEngineObject_cl* pObject, DynamicProperty pProperty)
		{
			// Returns false when the object or the property is null. Otherwise the value is
			// converted to an engine string and set on the variable named after the property type,
			// and the native result is returned.
			if (pObject != null && !object.ReferenceEquals(pProperty, null))
			{
				return ConversionUtils.SetObjectVariable(pObject, pProperty.PropertyType.Name, SerializationHelper.GetEngineStringFromObject(pProperty.Value));
			}
			return false;
		}

		public unsafe static void SetObjectVariables(VisTypedEngineObject_cl* pObject, DynamicPropertyCollection pProperties)
		{
			if (pObject != null && !object.ReferenceEquals(pProperties, null))
			{
				for (int index = 0; index < pProperties.Properties.Count; index++)
				{
					DynamicProperty prop = (DynamicProperty)pProperties.Properties[index];
					// Null entries are skipped, and each set's result is ignored, so one variable
					// that fails to set does not stop the rest.
					if (!object.ReferenceEquals(prop, null))
					{
						ConversionUtils.SetObjectVariable(pObject, prop.PropertyType.Name, SerializationHelper.GetEngineStringFromObject(prop.Value));
					}
				}
			}
		}

		/// <summary>
		/// Loads the config's shader library and compiles its effect with the config's parameters
		/// and the flags; null when the config names no library or effect.
		/// </summary>
		public unsafe static VCompiledEffect* GetShaderEffect(ShaderEffectConfig pFXConfig, int iFlags)
		{
			if (object.ReferenceEquals(pFXConfig, null) || string.IsNullOrEmpty(pFXConfig.ShaderLibFilename) || string.IsNullOrEmpty(pFXConfig.EffectName))
			{
				return null;
			}
			VShaderEffectLib* pLib = VShaderEffectLib.Load(pFXConfig.ShaderLibFilename);
			return pLib->GetEffect(pFXConfig.EffectName)->CompileEffect(pFXConfig.EffectParameter, iFlags);
		}

		/// <summary>
		/// Describes the effect in the config; the effect's own resource and library stand in for
		/// those not given.
		/// </summary>
		public unsafe static void UpdateShaderEffectConfig(VShaderEffectLib* pLib, VShaderEffectResource* pResource, VCompiledEffect* pSourceFX, ShaderEffectConfig pConfig)
		{
			// pSourceFX must be non-null: it is dereferenced here or for the parameter string.
			if (pResource == null)
			{
				pResource = pSourceFX->m_pSourceEffect;
			}
			// The library falls back to the resource's owner only when a resource was given or
			// found on the effect.
			if (pLib == null && pResource != null)
			{
				pLib = pResource->m_pOwnerLib;
			}
			// A library or resource that stays null leaves its field null, while the parameter
			// string is always copied.
			pConfig.ShaderLibFilename = pLib != null ? new string(pLib->m_szFilename) : null;
			pConfig.EffectName = pResource != null ? new string(pResource->m_szName) : null;
			pConfig.EffectParameter = new string(pSourceFX->m_szParamString);
		}

		/// <summary>
		/// The editor hints are a list separated by semicolons; each one is added to the property.
		/// </summary>
		public unsafe static void ParseEditorHintString(DynamicPropertyType pProp, byte* szEditorHints)
		{
			if (szEditorHints == null)
			{
				return;
			}
			// Entries are trimmed and blank ones are dropped, so "A; ;B;" adds just "A" and "B".
			foreach (string hint in new string((sbyte*)szEditorHints).Split(';'))
			{
				if (hint.Trim().Length > 0)
				{
					pProp.AddEditorHint(hint.Trim());
				}
			}
		}

		/// <summary>
		/// The engine's variable types that have a managed equivalent; 3 (enum) is built apart and
		/// 9 and 11 are bitmap and texture file names.
		/// </summary>
		public static Type ConvertType(int eType)
		{
			// Type 3 and any unlisted value return null. ConvertVariable handles 3 before calling
			// here.
			switch (eType)
			{
				case 1: return typeof(int);
				case 2: return typeof(float);
				case 4: return typeof(bool);
				case 5: case 9: case 10: case 11: return typeof(string);
				case 6: return typeof(Vector3F);
				case 7: return typeof(System.Drawing.Color);
				default: return null;
			}
		}

		/// <summary>
		/// A single dynamic module, created on first use, holds every generated enum type for the
		/// rest of the run.
		/// </summary>
		static System.Reflection.Emit.ModuleBuilder s_EnumModule;

		/// <summary>
		/// A property whose type is an enum made from the variable's comma-separated values, in
		/// their order.
		/// </summary>
		public unsafe static DynamicPropertyType CreateEngineEnumType(VisVariable_cl* pNativeVar)
		{
			string name = new string((sbyte*)pNativeVar);
			if (s_EnumModule == null)
			{
				s_EnumModule = AppDomain.CurrentDomain.DefineDynamicAssembly(new System.Reflection.AssemblyName("EngineEnums"), System.Reflection.Emit.AssemblyBuilderAccess.Run).DefineDynamicModule("EngineEnums");
			}
			// The prefix counts the types already in the module, so a variable named Mode gets
			// "EngineEnum2_Mode" when two enum types already exist, and same-named variables stay
			// distinct.
			System.Reflection.Emit.EnumBuilder builder = s_EnumModule.DefineEnum("EngineEnum" + s_EnumModule.GetTypes().Length + "_" + name, System.Reflection.TypeAttributes.Public, typeof(int));
			// Literals are numbered by position after trimming, so "Low, High" yields Low = 0 and
			// High = 1.
			string[] values = new string((sbyte*)pNativeVar->m_szEnumValues).Split(',');
			for (int i = 0; i < values.Length; i++)
			{
				builder.DefineLiteral(values[i].Trim(), i);
			}
			Type enumType = builder.CreateType();
			string sDefault = new string((sbyte*)pNativeVar->m_szDefaultValue);
			// An empty default string falls back to value 0, which is the first listed literal.
			object defaultValue = sDefault.Length > 0 ? Enum.Parse(enumType, sDefault) : Enum.ToObject(enumType, 0);
			return new DynamicPropertyType(name, enumType, defaultValue, new string((sbyte*)pNativeVar->m_szDescription));
		}

		/// <summary>
		/// The same as AddTypeSpecificAttributes, with the editor hints as a 32-bit pointer.
		/// </summary>
		public unsafe static void AddTypeSpecificAttributesOLD(int eType, DynamicPropertyType pProp, int hints, int szEditorHints)
		{
			ConversionUtils.AddTypeSpecificAttributes(eType, pProp, hints, (byte*)szEditorHints);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe static bool SetObjectVariable(VisTypedEngineObject_cl* pObject, string name, string value)
		{
			// No null checks are made here; both public callers check the object first.
			return pObject->SetVariable(name, value);
		}

		/// <summary>
		/// A property that the native object has no variable for is hidden.
		/// </summary>
		public unsafe static PropertyFlags_e GetPropertyFlags(DynamicProperty prop, VTypedObject* pObject)
		{
			// Returns None when either argument is null. Otherwise the property is hidden when the
			// object has no variable of the property type's name.
			if (pObject == null || object.ReferenceEquals(prop, null))
			{
				return PropertyFlags_e.None;
			}
			return ((VisTypedEngineObject_cl*)pObject)->GetVariable(prop.PropertyType.Name) == null ? PropertyFlags_e.Hidden : PropertyFlags_e.None;
		}

		/// <summary>
		/// The values an enum variable of the native object can take.
		/// </summary>
		public unsafe static void RetrieveStandardValues(VisTypedEngineObject_cl* pObject, string key, System.Collections.Specialized.StringCollection list)
		{
			// Nothing is added when the object is null, the variable is unknown, or it has no enum
			// value list.
			VisVariable_cl* pVar = pObject != null ? pObject->GetVariable(key) : null;
			if (pVar == null || pVar->m_szEnumValues == 0)
			{
				return;
			}
			// Values are trimmed but empty entries are kept, so "a,,b" adds "a", "" and "b".
			foreach (string value in new string((sbyte*)pVar->m_szEnumValues).Split(','))
			{
				list.Add(value.Trim());
			}
		}

		public unsafe static void MatchupTriggerSourceLinks(Shape3D pOwner, LinkCollection pCollection, VObjectComponentCollection* pComponents, [MarshalAs(UnmanagedType.U1)] bool bAddMissing)
		{
			ConversionUtils.MatchupTriggerLinks(pOwner, pCollection, pComponents, bAddMissing, true);
		}

		public unsafe static void MatchupTriggerTargetLinks(Shape3D pOwner, LinkCollection pCollection, VObjectComponentCollection* pComponents, [MarshalAs(UnmanagedType.U1)] bool bAddMissing)
		{
			ConversionUtils.MatchupTriggerLinks(pOwner, pCollection, pComponents, bAddMissing, false);
		}

		/// <summary>
		/// Each native trigger source (or target) component is a link named by its component ID;
		/// one the collection does not hold yet is added when asked.
		/// </summary>
		unsafe static void MatchupTriggerLinks(Shape3D pOwner, LinkCollection pCollection, VObjectComponentCollection* pComponents, bool bAddMissing, bool bSource)
		{
			// The component's type name must match one of these two names exactly; any other
			// component is skipped.
			string componentType = bSource ? "VisTriggerSourceComponent_cl" : "VisTriggerTargetComponent_cl";
			for (int i = 0; i < pComponents->Count; i++)
			{
				IVObjectComponent* pComponent = pComponents->GetAt(i);
				if (((VisTypedEngineObject_cl*)pComponent)->TypeName != componentType)
				{
					continue;
				}
				string id = new string((sbyte*)Module1.GetComponentIDString(pComponent->m_iComponentID));
				// A link counts as present when its PrimaryStringId equals the component's ID
				// string, so a second matching component with the same ID adds no further link.
				if (bAddMissing && !pCollection.Exists(link => link.PrimaryStringId == id))
				{
					pCollection.Add(bSource ? (ShapeLink)new LinkSource(pOwner, id) : new LinkTarget(pOwner, id));
				}
			}
		}

		/// <summary>
		/// The component's native half is created if it has none yet; null when the engine does
		/// not know its type.
		/// </summary>
		unsafe static IVObjectComponent* GetOrCreateNativeComponent(ShapeComponent component)
		{
			// When the engine does not know the type, creation leaves NativePtr at zero, and the
			// cast below then yields null.
			if (component.NativePtr == IntPtr.Zero)
			{
				EditorManager.ShapeComponentManager.CreateNativeComponent(component);
			}
			return (IVObjectComponent*)component.NativePtr;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe static bool CanAttachComponent(VisTypedEngineObject_cl* pObject, ShapeComponent component, ref string sError)
		{
			// Every failure path fills sError. On success the native component decides and writes
			// sError itself.
			if (pObject == null)
			{
				sError = "There is no engine object to attach the component to";
				return false;
			}
			IVObjectComponent* pComponent = ConversionUtils.GetOrCreateNativeComponent(component);
			if (pComponent == null)
			{
				sError = "The engine does not know the component type '" + component.CollectionType.UniqueName + "'";
				return false;
			}
			return pComponent->CanAttachToObject(pObject, out sError);
		}

		public unsafe static void OnAttachComponent(VisTypedEngineObject_cl* pObject, ShapeComponent component)
		{
			// Attaching may create the native half as a side effect, and nothing happens when the
			// object is null or creation fails.
			IVObjectComponent* pComponent = pObject != null ? ConversionUtils.GetOrCreateNativeComponent(component) : null;
			if (pComponent != null)
			{
				pObject->AddComponent(pComponent);
			}
		}

		public unsafe static void OnRemoveComponent(VisTypedEngineObject_cl* pObject, ShapeComponent component)
		{
			// Only a component that already has a native half is removed; none is created here.
			if (pObject != null && component.NativePtr != IntPtr.Zero)
			{
				pObject->RemoveComponent((IVObjectComponent*)component.NativePtr);
			}
		}
	}
}
