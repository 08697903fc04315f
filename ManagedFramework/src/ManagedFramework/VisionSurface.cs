/*
 * Sets a native surface's material properties by writing values straight into the memory that
 * m_pSurface points at, each setter at its own fixed byte offset. Because the constructor leaves
 * m_pSurface null, it must be assigned before any setter or getter is used.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using CSharpFramework;
using CSharpFramework.Serialization;
using CSharpFramework.Scene;
using CSharpFramework.DynamicProperties;
using CSharpFramework.Math;
using ManagedBase;

using ManagedFramework;

namespace ManagedFramework
{
	public class VisionSurface : ISurface
	{
		public unsafe VisionSurface()
		{
			m_pSurface = null;
		}

		public override unsafe void SetLightingMethod(ManagedBase.LightingMethod_e method)
		{
			*(sbyte*)((nint)m_pSurface + 87) = (sbyte)method;
		}

		public override unsafe void SetSpecularMul(float fVal)
		{
			*(float*)((nint)m_pSurface + 100) = fVal;
		}

		public override unsafe void SetSpecularExp(float fVal)
		{
			*(float*)((nint)m_pSurface + 104) = fVal;
		}

		public override unsafe void SetDoubleSided([MarshalAs(UnmanagedType.U1)]bool bDoubleSided)
		{
			*(sbyte*)((nint)m_pSurface + 89) = (sbyte)(bDoubleSided ? 1 : 0);
		}

		public override unsafe void SetParallaxBias(float fVal)
		{
			*(float*)((nint)m_pSurface + 112) = fVal;
		}

		public override unsafe void SetParallaxScale(float fVal)
		{
			*(float*)((nint)m_pSurface + 108) = fVal;
		}

		public override unsafe void SetAmbientColor(Color ambient)
		{
			// The packed color's bytes are reordered: 0x11223344 is stored at offsets 92 to 95 as
			// 22 33 44 11.
			VColorRef* colorRef;
			int color;
			color = (int)CSharpFramework.VisionColors.Get(ambient);
			colorRef = (VColorRef*)((nint)m_pSurface + 92);
			*(sbyte*)((nint)colorRef + 2) = (sbyte)color;
			*(sbyte*)((nint)colorRef + 1) = (sbyte)(color >> 8);
			*(sbyte*)colorRef = (sbyte)(color >> 16);
			*(sbyte*)((nint)colorRef + 3) = (sbyte)(color >> 24);
		}

		public override unsafe void SetAlphaTestThreshold(float fVal)
		{
			*(float*)((nint)m_pSurface + 116) = fVal;
		}

		/// <summary>
		/// GetShaderMode reads back the same int at offset 204.
		/// </summary>
		public override unsafe void SetShaderMode(ISurface.SHADERMODE eSource)
		{
			*(int*)((nint)m_pSurface + 204) = (int)eSource;
		}

		/// <summary>
		/// The page sizes are truncated to 16 bits, so 70000 would be stored as 4464.
		/// </summary>
		public override unsafe void SetLightmapProperties(int iPageID, int iPageSizeX, int iPageSizeY, float fGranularity)
		{
			*(int*)((nint)m_pSurface + 208) = iPageID;
			*(short*)((nint)m_pSurface + 212) = (short)iPageSizeX;
			*(short*)((nint)m_pSurface + 214) = (short)iPageSizeY;
			*(float*)((nint)m_pSurface + 216) = fGranularity;
		}

		/// <summary>
		/// The key is truncated to one byte, so 200 is stored as the byte 0xC8.
		/// </summary>
		public override unsafe void SetSortingKey(int iValue)
		{
			*(sbyte*)((nint)m_pSurface + 86) = (sbyte)iValue;
		}

		public override unsafe void SetShadowProperties([MarshalAs(UnmanagedType.U1)]bool bCastStaticShadows)
		{
			*(bool*)((nint)m_pSurface + 90) = bCastStaticShadows;
		}

		public override unsafe void SetDeferredID(byte iID)
		{
			*(byte*)((nint)m_pSurface + 91) = iID;
		}

		public override unsafe nint GetNativeSurfacePointer()
		{
			return (nint)m_pSurface;
		}

		public override unsafe ISurface.SHADERMODE GetShaderMode()
		{
			return (ISurface.SHADERMODE)(*(int*)((nint)m_pSurface + 204));
		}

		public unsafe VisSurface_cl* m_pSurface;
	}
}
