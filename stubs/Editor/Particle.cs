// Stand-in for the particle editor's framework (ParticleEditorFramework.Particle): the effect
// template base and the emitter, parameter and curve types it edits.
using System.Collections.Generic;
using CSharpFramework.Math;

namespace ParticleEditorFramework.Particle
{
    public abstract class IParticleEffectTemplate
    {
        public bool Modified;
        public List<ParticleEmitterBase> Emitters = new List<ParticleEmitterBase>();

        /// <summary>
        /// Called whenever a new effect is to be created.
        /// </summary>
        public abstract bool InitNew(string filename);
    }

    public class StochasticalParam
    {
        public float Average;
        public float Variation;

        public void Set(float average, float variation)
        {
            Average = average;
            Variation = variation;
        }
    }

    public class CurvePoint
    {
        public Vector2F Position;
        public Vector2F TangentIn;
        public Vector2F TangentOut;
    }

    public class Curve2D
    {
        public List<CurvePoint> Points = new List<CurvePoint>();
    }

    public class ParticleEmitterBase
    {
        public enum EmitterType
        {
            Point = 0,
            Sphere = 1,
            Box = 2,
            Cone = 3,
        }

        public EmitterType _type;
        public float _p0, _p1, _p2, _p3;
        public float _fConeAngle, _fMinConeAngle;
        public StochasticalParam _particlesPerSec = new StochasticalParam();
        public Curve2D _countCurve = new Curve2D();
        public StochasticalParam _fixParticleCount = new StochasticalParam();
        public StochasticalParam _startupFillPercentage = new StochasticalParam();
        public float _fCountLookupTime;
        public bool _bRandomOffset;

        public static ParticleEmitterBase CreateTypeInstance(EmitterType type)
        {
            return new ParticleEmitterBase { _type = type };
        }
    }
}
