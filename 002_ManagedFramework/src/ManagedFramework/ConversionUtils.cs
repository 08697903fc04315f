using System;
using System.Runtime.InteropServices;

using CSharpFramework;
using CSharpFramework.Serialization;
using CSharpFramework.Scene;
using CSharpFramework.Color;
using CSharpFramework.Math;
using CSharpFramework.AssetManagement;
using ManagedBase;
using CSharpFramework.DynamicProperties;
using CSharpFramework.Actions;
using CSharpFramework.Shapes;
using CSharpFramework.CustomShapes.VObjectComponentType;

using ManagedFramework;

namespace ManagedFramework
{
	/// <summary>
	/// Static collection of helper methods that convert between native and managed types
	/// </summary>
	public partial class ConversionUtils
	{
		public static unsafe void VisMatrix3x3ToMatrix3F(ref Matrix3F pDest, VisMatrix3x3_cl* mat)
		{
			pDest.Set(*(float*)mat, *(float*)((nint)mat + 4), *(float*)((nint)mat + 8), *(float*)((nint)mat + 12), *(float*)((nint)mat + 16), *(float*)((nint)mat + 20), *(float*)((nint)mat + 24), *(float*)((nint)mat + 28), *(float*)((nint)mat + 32));
		}

		public static unsafe void VisMatrix4x4ToMatrix4F(ref Matrix4F pDest, VisMatrix4x4_cl* mat)
		{
			pDest.Set(*(float*)mat, *(float*)((nint)mat + 4), *(float*)((nint)mat + 8), *(float*)((nint)mat + 12), *(float*)((nint)mat + 16), *(float*)((nint)mat + 20), *(float*)((nint)mat + 24), *(float*)((nint)mat + 28), *(float*)((nint)mat + 32), *(float*)((nint)mat + 36), *(float*)((nint)mat + 40), *(float*)((nint)mat + 44), *(float*)((nint)mat + 48), *(float*)((nint)mat + 52), *(float*)((nint)mat + 56), *(float*)((nint)mat + 60));
		}

		public static unsafe void Matrix3FToVisMatrix3x3(VisMatrix3x3_cl* dest, ref Matrix3F pSrc)
		{
			float m11;
			float m12;
			float m13;
			float m21;
			float m22;
			float m23;
			float m31;
			float m32;
			float m33;
			
			m11 = pSrc.M11;
			m12 = pSrc.M12;
			m13 = pSrc.M13;
			m21 = pSrc.M21;
			m22 = pSrc.M22;
			m23 = pSrc.M23;
			m31 = pSrc.M31;
			m32 = pSrc.M32;
			m33 = pSrc.M33;
			*(float*)dest = m11;
			*(float*)((nint)dest + 4) = m12;
			*(float*)((nint)dest + 8) = m13;
			*(float*)((nint)dest + 12) = m21;
			*(float*)((nint)dest + 16) = m22;
			*(float*)((nint)dest + 20) = m23;
			*(float*)((nint)dest + 24) = m31;
			*(float*)((nint)dest + 28) = m32;
			*(float*)((nint)dest + 32) = m33;
		}

		public static unsafe void Matrix4FToVisMatrix4x4(VisMatrix4x4_cl* dest, ref Matrix4F pSrc)
		{
			float m11;
			float m12;
			float m13;
			float m14;
			float m21;
			float m22;
			float m23;
			float m24;
			float m31;
			float m32;
			float m33;
			float m34;
			float m41;
			float m42;
			float m43;
			float m44;
			
			m11 = pSrc.M11;
			m12 = pSrc.M12;
			m13 = pSrc.M13;
			m14 = pSrc.M14;
			m21 = pSrc.M21;
			m22 = pSrc.M22;
			m23 = pSrc.M23;
			m24 = pSrc.M24;
			m31 = pSrc.M31;
			m32 = pSrc.M32;
			m33 = pSrc.M33;
			m34 = pSrc.M34;
			m41 = pSrc.M41;
			m42 = pSrc.M42;
			m43 = pSrc.M43;
			m44 = pSrc.M44;
			*(float*)dest = m11;
			*(float*)((nint)dest + 4) = m12;
			*(float*)((nint)dest + 8) = m13;
			*(float*)((nint)dest + 12) = m14;
			*(float*)((nint)dest + 16) = m21;
			*(float*)((nint)dest + 20) = m22;
			*(float*)((nint)dest + 24) = m23;
			*(float*)((nint)dest + 28) = m24;
			*(float*)((nint)dest + 32) = m31;
			*(float*)((nint)dest + 36) = m32;
			*(float*)((nint)dest + 40) = m33;
			*(float*)((nint)dest + 44) = m34;
			*(float*)((nint)dest + 48) = m41;
			*(float*)((nint)dest + 52) = m42;
			*(float*)((nint)dest + 56) = m43;
			*(float*)((nint)dest + 60) = m44;
		}

		/// <summary>
		/// An invalid or null box produces an inverted box: min at float.MaxValue and max at
		/// float.MinValue, each with w = 1. Any later union with it yields the other box unchanged.
		/// </summary>
		public static unsafe VisBoundingBox_cl* BoundingBoxToVBoundingBox(VisBoundingBox_cl* dest, BoundingBox box)
		{
			VisVector_cl* maxVector;
			VisBoundingBox_cl* maxPart;
			float x1;
			float y1;
			float z1;
			float x2;
			float y2;
			float z2;
			
			if (!object.ReferenceEquals(box, null) && box.Valid)
			{
				x1 = box.X1;
				y1 = box.Y1;
				z1 = box.Z1;
				x2 = box.X2;
				y2 = box.Y2;
				z2 = box.Z2;
				*(float*)((nint)dest + 12) = 1F;
				maxPart = (VisBoundingBox_cl*)((nint)dest + 16);
				maxVector = (VisVector_cl*)maxPart;
				*(float*)((nint)maxVector + 8) = 0F;
				*(float*)((nint)maxVector + 4) = 0F;
				*(float*)maxVector = 0F;
				*(float*)((nint)maxVector + 12) = 1F;
				*(float*)dest = x1;
				*(float*)((nint)dest + 4) = y1;
				*(float*)((nint)dest + 8) = z1;
				*(float*)maxPart = x2;
				*(float*)((nint)dest + 20) = y2;
				*(float*)((nint)dest + 24) = z2;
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

		/// <summary>
		/// Bit 0x1 marks the effect for models and bit 0x2 forces a unique instance. Example: both
		/// set gives flags 3.
		/// </summary>
		public unsafe static VCompiledEffect* GetShaderEffect(ShaderEffectConfig pFXConfig, [MarshalAs(UnmanagedType.U1)]bool bForModels, [MarshalAs(UnmanagedType.U1)]bool bForceUnique)
		{
			int iFlags = 0;
			if(bForModels) iFlags|=0x00000001;
			if(bForceUnique) iFlags|=0x00000002;
			return ConversionUtils.GetShaderEffect(pFXConfig,iFlags);

		}

		public unsafe static ShaderEffectConfig GetShaderEffectConfig(VShaderEffectLib* pLib, VShaderEffectResource* pResource, VCompiledEffect* pSourceFX)
		{
			ShaderEffectConfig pTemp;
			
			// With no source effect there is nothing to describe, so null is returned.
			if (pSourceFX == null)
			{
				return null;
			}
			pTemp = new ShaderEffectConfig(null);
			ConversionUtils.UpdateShaderEffectConfig(pLib, pResource, pSourceFX, pTemp);
			return pTemp;
		}

		public unsafe static void AddTypeSpecificAttributes(int eType, DynamicPropertyType pProp, int hints, byte* szEditorHints)
		{
			// Types 9 and 11 get only a bitmap browse attribute, and their editor hints are not
			// parsed. For other types, hint bit 16 adds an IPix2D scene-object key.
			if (eType == 9 || eType == 11)
			{
				pProp.AddBitmapBrowseAttribute();
			}
			else
			{
				if ((hints & 16) != 0)
				{
					pProp.AddSceneObjectKeyAttribute(IEngineManager.ObjectKeyType_e.IPix2D);
				}
				ConversionUtils.ParseEditorHintString(pProp, szEditorHints);
			}
		}

		public unsafe static DynamicPropertyType ConvertVariable(VisVariable_cl* pNativeVar)
		{
			DynamicPropertyType prop;
			System.Type type;
			int eType;
			eType = *(int*)((nint)pNativeVar + 32);
			// Type 3 is built as an engine enum. Any other type with no managed equivalent returns
			// null and gets no property.
			if (eType != 3)
			{
				type = ConversionUtils.ConvertType(eType);
				if (object.ReferenceEquals(type, null))
				{
					return null;
				}

				object engineStringFromObject;
				// The default value string at offset 36 is parsed into the target type. The name
				// is at offset 0 and the description string at offset 40.
				engineStringFromObject = SerializationHelper.GetObjectFromStringData(type, new string((sbyte*)*(int*)((nint)pNativeVar + 36)));
				prop = new DynamicPropertyType(new string((sbyte*)pNativeVar), type, engineStringFromObject, new string((sbyte*)*(int*)((nint)pNativeVar + 40)));
			}
			else
			{
				prop = ConversionUtils.CreateEngineEnumType(pNativeVar);
			}
			uint category = (uint)*(int*)((nint)pNativeVar + 44);
			// The category pointer at offset 44 is optional, and zero means no category attribute.
			if (category != 0)
			{
				prop.AddCategoryAttribute(new string((sbyte*)category));
			}
			ConversionUtils.AddTypeSpecificAttributesOLD(eType, prop, *(int*)((nint)pNativeVar + 64), *(int*)((nint)pNativeVar + 48));
			return prop;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe static bool SetObjectVariable(VisTypedEngineObject_cl* pObject, DynamicProperty pProperty)
		{
			// Returns false without touching the object when either argument is null.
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
					DynamicProperty prop;
					prop = (DynamicProperty)pProperties.Properties[index];
					// Null entries are skipped. Each property is written by its type name as an
					// engine string.
					if (!object.ReferenceEquals(prop, null))
					{
						ConversionUtils.SetObjectVariable(pObject, prop.PropertyType.Name, SerializationHelper.GetEngineStringFromObject(prop.Value));
					}
				}
			}
		}
	}
}
