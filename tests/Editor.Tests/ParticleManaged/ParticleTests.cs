/*
 * Tests the managed particle layer against native effect structures. They cover module start and
 * stop, a template that owns one native effect resource at a time, and emitter and curve
 * conversion in both directions. They also exercise the preview instance that
 * ParticleEngineManager builds from a template. NewEmitter gives every field a distinct value, so
 * a round trip shows each value landing in its own field.
 */
using CSharpFramework;
using CSharpFramework.Math;
using ParticleEditorFramework.Particle;
using ParticleManaged;
using Xunit;

namespace Editor.Tests.ParticleManagedTests
{
    /// <summary>
    /// Declared unsafe because the tests read native structures through pointers.
    /// </summary>
    public unsafe class ParticleTests
    {
        /// <summary>
        /// Builds a cone emitter with two curve points, (0, 0.5) with tangent Y values 0.25 and
        /// -0.25, and (1, 1). randomOffset only switches the random position offset.
        /// </summary>
        static ParticleEmitterBase NewEmitter(bool randomOffset)
        {
            ParticleEmitterBase emitter = ParticleEmitterBase.CreateTypeInstance(ParticleEmitterBase.EmitterType.Cone);
            emitter._p0 = 1; emitter._p1 = 2; emitter._p2 = 3; emitter._p3 = 4;
            emitter._fConeAngle = 30; emitter._fMinConeAngle = 10;
            emitter._particlesPerSec.Set(50, 5);
            emitter._fixParticleCount.Set(7, 1);
            emitter._startupFillPercentage.Set(0.25f, 0.1f);
            emitter._fCountLookupTime = 2.5f;
            emitter._bRandomOffset = randomOffset;
            emitter._countCurve.Points.Add(new CurvePoint { Position = new Vector2F { X = 0, Y = 0.5f }, TangentIn = new Vector2F { X = 1, Y = 0.25f }, TangentOut = new Vector2F { X = 1, Y = -0.25f } });
            emitter._countCurve.Points.Add(new CurvePoint { Position = new Vector2F { X = 1, Y = 1 } });
            return emitter;
        }

        [Fact]
        public void ModuleStartsAndStopsWithNoPreview()
        {
            ManagedModule.InitManagedModule();
            // Compared with == null because the result is a pointer, which Assert.Null cannot
            // take.
            Assert.True(ParticleEngineManager.GetParticleFXInstance() == null);
            ManagedModule.DeInitManagedModule();
        }

        [Fact]
        public void TemplateHoldsOneNativeEffectAtATime()
        {
            int before = ParticleEngineManager.GetResourceCount();
            var template = new ParticleEffectTemplate();
            // A new template holds one native effect with a reference count of 1, adds one
            // resource, and is not marked modified.
            Assert.True(template.InitNew("smoke.xml"));
            VisParticleEffectFile_cl* pFirst = template.m_pFX;
            Assert.Equal(1, pFirst->m_iRefCount);
            Assert.False(template.Modified);
            Assert.Equal(before + 1, ParticleEngineManager.GetResourceCount());

            // A second InitNew releases the first effect down to 0 references and creates the new
            // one, so the resource count stays at before + 1.
            template.InitNew("fire.xml");
            Assert.Equal(0, pFirst->m_iRefCount);
            Assert.Equal(before + 1, ParticleEngineManager.GetResourceCount());
            // Dispose releases the effect and nulls the pointer, bringing the resource count back
            // to where it started.
            template.Dispose();
            Assert.True(template.m_pFX == null);
            Assert.Equal(before, ParticleEngineManager.GetResourceCount());
        }

        [Fact]
        public void EmitterGoesToNativeAndBackWithTheSameValues()
        {
            var template = new ParticleEffectTemplate();
            VisParticleEmitter_cl* pNative = NativeHeap.New<VisParticleEmitter_cl>();
            template.Emitter_ToNative(NewEmitter(false), pNative);
            Assert.Equal(VisParticleEmitter_cl.VParticleEmitterType_t.Cone, pNative->m_eType);
            Assert.Equal(2, pNative->m_CountCurve.m_iPointCount);
            // With random offset off, the position offset is written as 0.
            Assert.Equal(0f, pNative->m_fPositionHelper_Offset.x);

            ParticleEmitterBase back = template.Emitter_ToManaged(pNative);
            Assert.Equal(ParticleEmitterBase.EmitterType.Cone, back._type);
            Assert.Equal(new[] { 1f, 2f, 3f, 4f, 30f, 10f, 2.5f }, new[] { back._p0, back._p1, back._p2, back._p3, back._fConeAngle, back._fMinConeAngle, back._fCountLookupTime });
            Assert.Equal(new[] { 50f, 5f, 7f, 1f, 0.25f, 0.1f }, new[] { back._particlesPerSec.Average, back._particlesPerSec.Variation, back._fixParticleCount.Average, back._fixParticleCount.Variation, back._startupFillPercentage.Average, back._startupFillPercentage.Variation });
            Assert.Equal(new[] { 0.5f, 0.25f, -0.25f, 1f }, new[] { back._countCurve.Points[0].Position.Y, back._countCurve.Points[0].TangentIn.Y, back._countCurve.Points[0].TangentOut.Y, back._countCurve.Points[1].Position.Y });
            Assert.False(back._bRandomOffset);

            // Preset to -1 so the checks below show that ToNative wrote fresh offsets in 0 to 1
            // and did not keep old values.
            pNative->m_fPositionHelper_Offset.x = pNative->m_fPositionHelper_Offset.y = -1;
            template.Emitter_ToNative(NewEmitter(true), pNative);
            Assert.True(pNative->m_bUseRandomOffset);
            Assert.InRange(pNative->m_fPositionHelper_Offset.x, 0f, 1f);
            Assert.InRange(pNative->m_fPositionHelper_Offset.y, 0f, 1f);
        }

        [Fact]
        public void CurveValuesAreScaledIntoAndOutOfTheRange()
        {
            var template = new ParticleEffectTemplate();
            Curve2D curve = NewEmitter(false)._countCurve;
            VCurve2D* pCurve = NativeHeap.New<VCurve2D>();
            // Converting to native maps Y from 0..1 into 10..30 as 10 + y * 20, so 0.5 becomes 20
            // and 1 becomes 30. Tangent Y is scaled by the span only: 0.25 * 20 = 5. X stays 0.
            template.Curve2D_Exchange(curve, pCurve, true, 10, 30);
            Assert.Equal(new[] { 0f, 20f, 5f, -5f, 30f }, new[] { pCurve->m_pPoints[0].x, pCurve->m_pPoints[0].y, pCurve->m_pPoints[0].vIn.y, pCurve->m_pPoints[0].vOut.y, pCurve->m_pPoints[1].y });

            var back = new Curve2D();
            back.Points.Add(new CurvePoint());
            // The reverse direction maps (y - 10) / 20 back. It also replaces the target's point
            // list: one placeholder point before, two points after.
            template.Curve2D_Exchange(back, pCurve, false, 10, 30);
            Assert.Equal(2, back.Points.Count);
            Assert.Equal(new[] { 0.5f, 0.25f, -0.25f, 1f }, new[] { back.Points[0].Position.Y, back.Points[0].TangentIn.Y, back.Points[0].TangentOut.Y, back.Points[1].Position.Y });
        }

        [Fact]
        public void PreviewIsExportedShownLoopedAndSwitchedOff()
        {
            EditorManager.ActiveView = new VisionViewBase();
            ManagedModule.InitManagedModule();
            var template = new ParticleEffectTemplate();
            template.Emitters.Add(NewEmitter(false));
            // Export fails while the template has no native effect, that is, before InitNew.
            Assert.False(template.DoExport());
            template.InitNew("sparks.xml");
            int resources = ParticleEngineManager.GetResourceCount();

            // Set before the update, so the preview instance is created looping.
            ParticleEngineManager.SetLooped(true);
            ParticleEngineManager.UpdateParticleInstance(template);
            VisParticleEffect_cl* pPreview = ParticleEngineManager.GetParticleFXInstance();
            Assert.True(pPreview->m_pSourceFX == template.m_pFX);
            Assert.True(pPreview->m_bLooped);
            Assert.Equal(1, template.m_pFX->m_iEmitterCount);
            Assert.Equal(50f, template.m_pFX->m_pEmitters[0].m_ParticlesPerSecond.m_fAverage);
            // Changing the looping flag affects the preview that already exists.
            ParticleEngineManager.SetLooped(false);
            Assert.False(pPreview->m_bLooped);

            // A second update disposes the previous preview instance, and the template's effect
            // ends with 2 references, one more than InitNew gives it.
            ParticleEngineManager.UpdateParticleInstance(template);
            Assert.True(pPreview->m_bDisposed);
            Assert.Equal(2, template.m_pFX->m_iRefCount);

            // Deactivating drops the preview instance altogether.
            ParticleEngineManager.SetActivate(false);
            Assert.True(ParticleEngineManager.GetParticleFXInstance() == null);
            template.Dispose();
            Assert.Equal(resources - 1, ParticleEngineManager.GetResourceCount());
            ManagedModule.DeInitManagedModule();
        }
    }
}
