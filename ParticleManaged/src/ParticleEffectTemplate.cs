using System;
using CSharpFramework.Scene;
using CSharpFramework.Serialization;
using CSharpFramework.Math;
using CSharpFramework.DynamicProperties;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using CSharpFramework;
using CSharpFramework.BaseTypes;
using ParticleEditorFramework.Particle;

namespace ParticleManaged
{
	/// <summary>
	/// Implements the particle template object by subclassing the native dll structures.
	/// </summary>
	public partial class ParticleEffectTemplate : ParticleEditorFramework.Particle.IParticleEffectTemplate
	{
		#region Public functions 

		public unsafe ParticleEffectTemplate()
		{
			m_pFX = null;
		}

		public unsafe void Dispose()
		{
			// delete native instance
			if (m_pFX!=null) SafeRelease.AtPointer(ref m_pFX);
		}

		/// <summary>
		/// pure virtual function. Called whenever a new effect is to be created
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override unsafe bool InitNew(string filename)
		{  
			// create a new native instance
			if (m_pFX!=null) SafeRelease.AtPointer(ref m_pFX);

			// Any previous native instance was released above, so m_pFX holds only one reference
			// at a time.
			m_pFX = VisParticleEffectFile_cl.Create(VisParticleManager_cl.GlobalManager());
			// The template takes its own reference, which Dispose and the next InitNew release.
			m_pFX->AddRef();
			// A newly created effect starts out unmodified.
			Modified = false;
			return true;
		}

		#endregion

		#region Exchange helpers
		/// <summary>
		/// Exchange helper function that transfers a StochasticalParam instance from/to the native dll structure
		/// </summary>
		unsafe public void StochasticalParam_Exchange(StochasticalParam p, VisStochasticalParam_cl *q, [MarshalAs(UnmanagedType.U1)]bool bToNative)
		{			
			if (bToNative)
			{
				// managed to native
				q->m_fAverage = p.Average;
				q->m_fVariation = p.Variation;
			} else
			{
				// native to managed
				p.Set(q->m_fAverage,q->m_fVariation);
			}
		}

		/// <summary>
		/// Exchange helper function that transfers a CurvePoint instance from/to the native dll structure
		/// </summary>
		unsafe public void CurvePoint_Exchange(CurvePoint p, VCurvePoint2D* q, [MarshalAs(UnmanagedType.U1)]bool bToNative, float fYMin, float fYMax)
		{
			if (bToNative)
			{
				// managed to native
				float fScaling = fYMax-fYMin;
				q->x = p.Position.X;
				// The managed curve works in 0..1 and is stretched into fYMin..fYMax here, e.g. y
				// 0.5 with range 10..30 becomes 20.
				q->y = p.Position.Y * fScaling + fYMin;
				q->vIn.x = p.TangentIn.X;
				// Tangents are slopes, so they are scaled by the range but take no fYMin offset.
				q->vIn.y = p.TangentIn.Y * fScaling;
				q->vOut.x = p.TangentOut.X;
				q->vOut.y = p.TangentOut.Y * fScaling;
			} else
			{
				// native to managed
				float fInverseScaling = 1f/(fYMax-fYMin);
				p.Position.X = q->x;
				p.Position.Y = (q->y - fYMin) * fInverseScaling;
				// the in and out tangent are handled without offset
				p.TangentIn.X = q->vIn.x;
				p.TangentIn.Y = q->vIn.y * fInverseScaling;
				p.TangentOut.X = q->vOut.x;
				p.TangentOut.Y = q->vOut.y * fInverseScaling;
			}
		}



		/// <summary>
		/// Helper function to create a managed emitter instance from a native one
		/// </summary>
		unsafe public ParticleEmitterBase Emitter_ToManaged(VisParticleEmitter_cl* pSrc)
		{
			// The native type value is cast directly to the managed enum, so both enums must keep
			// the same numbering.
			ParticleEmitterBase emitter = ParticleEmitterBase.CreateTypeInstance((ParticleEmitterBase.EmitterType)(pSrc->m_eType)); 
			// exchange the floats first
			emitter._p0 = pSrc->m_vPos.x;emitter._p1 = pSrc->m_vPos.y;emitter._p2 = pSrc->m_vPos.z;emitter._p3 = pSrc->m_fRadius;
			emitter._fConeAngle = pSrc->m_fConeAngle; emitter._fMinConeAngle = pSrc->m_fMinConeAngle;
			StochasticalParam_Exchange(emitter._particlesPerSec,&(pSrc->m_ParticlesPerSecond), false);
			// The count curve is exchanged with the range 0..1, so its values are copied without
			// rescaling.
			Curve2D_Exchange(emitter._countCurve,&(pSrc->m_CountCurve), false, 0f, 1f);

			StochasticalParam_Exchange(emitter._fixParticleCount,&(pSrc->m_FixParticleCount), false);
			StochasticalParam_Exchange(emitter._startupFillPercentage,&(pSrc->m_StartupFillPercentage), false);

			emitter._fCountLookupTime = pSrc->m_fLookupTime;
			emitter._bRandomOffset = pSrc->m_bUseRandomOffset;

			return emitter;
		}

		/// <summary>
		/// Helper function to create a native emitter instance from a managed one
		/// </summary>
		unsafe public VisParticleEmitter_cl * Emitter_ToNative(ParticleEmitterBase pSrc, VisParticleEmitter_cl *dest)
		{
			// This is the reverse of the cast in Emitter_ToManaged, so the same enum numbering
			// applies.
			dest->m_eType = (VisParticleEmitter_cl.VParticleEmitterType_t)(pSrc._type);
			dest->m_vPos.x = pSrc._p0;dest->m_vPos.y = pSrc._p1;dest->m_vPos.z = pSrc._p2;dest->m_fRadius = pSrc._p3;
			dest->m_fConeAngle = pSrc._fConeAngle;	dest->m_fMinConeAngle = pSrc._fMinConeAngle;	

			StochasticalParam_Exchange(pSrc._particlesPerSec,&(dest->m_ParticlesPerSecond), true);
			Curve2D_Exchange(pSrc._countCurve,&(dest->m_CountCurve), true, 0f, 1f);
			
			StochasticalParam_Exchange(pSrc._fixParticleCount,&(dest->m_FixParticleCount), true);
			StochasticalParam_Exchange(pSrc._startupFillPercentage,&(dest->m_StartupFillPercentage), true);
			
			dest->m_fLookupTime = pSrc._fCountLookupTime;
			bool useOffset = pSrc._bRandomOffset;
			dest->m_bUseRandomOffset = useOffset;			
			if (useOffset)
			{
				// calculate random offset
				dest->m_fPositionHelper_Offset.x = (float)g_random.Next(32768)*(1f/32767f);
				dest->m_fPositionHelper_Offset.y = (float)g_random.Next(32768)*(1f/32767f);
			} else
			{
				// Without a random offset both components are reset, so no value from an earlier
				// export remains.
				dest->m_fPositionHelper_Offset.y = dest->m_fPositionHelper_Offset.x = 0f;
			}

			return dest;
		}
		/// <summary>
		/// Exchange helper function that transfers a curve from/to the native dll structure, each
		/// point through CurvePoint_Exchange
		/// </summary>
		unsafe public void Curve2D_Exchange(Curve2D curve, VCurve2D* q, [MarshalAs(UnmanagedType.U1)]bool bToNative, float fYMin, float fYMax)
		{
			if (bToNative)
			{
				q->AllocatePoints(curve.Points.Count);
				for (int i = 0; i < curve.Points.Count; i++)
					CurvePoint_Exchange(curve.Points[i], &q->m_pPoints[i], true, fYMin, fYMax);
			} else
			{
				curve.Points.Clear();
				for (int i = 0; i < q->m_iPointCount; i++)
				{
					CurvePoint p = new CurvePoint();
					CurvePoint_Exchange(p, &q->m_pPoints[i], false, fYMin, fYMax);
					curve.Points.Add(p);
				}
			}
		}

		/// <summary>
		/// Writes the template's emitters into the native effect and shows it as the preview;
		/// false while there is no native effect.
		/// </summary>
		unsafe public bool DoExport()
		{
			if (m_pFX == null)
				return false;
			m_pFX->SetEmitterCount(Emitters.Count);
			for (int i = 0; i < Emitters.Count; i++)
				Emitter_ToNative(Emitters[i], &m_pFX->m_pEmitters[i]);
			ParticleEngineManager.SetParticleFXInstance(m_pFX);
			return true;
		}

		#endregion

		#region Members

		/// <summary>
		/// Native effect instance
		/// </summary>
		unsafe public VisParticleEffectFile_cl* m_pFX;

		/// <summary>
		/// A single shared generator is used, because Random instances created close together can
		/// produce identical sequences.
		/// </summary>
		private static readonly Random g_random = new Random(); //!< random source for emitter offsets

		#endregion
	}
}
