/*
 * Drives ParticleEmitter frame by frame through Update with fixed time steps, then reads back the
 * render count, particle state and death event. Time adds up between frames, and each 1/rate
 * seconds of it yields one particle until the pool is full. PrepareToDeath staggers the remaining
 * lifetimes, and DeathSystemEvent fires only after the last particle is gone. RectDomain2f
 * sampling is tested on its own.
 */
using Telranix.SolneVo.PhotoStudio.Controls;
using Xunit;

namespace Program.Tests.PhotoStudioControls
{
    // The particle system behind ConnectedDots (AI progress animation): emission rate, motion, staggered death.
    public class ParticleEmitterTests
    {
        private static ParticleEmitter Emitter(int maxParticles, float perSecond, Vector2f velocity)
        {
            // A point domain at the origin and a velocity range with equal corners give every
            // particle the same start position and velocity, which keeps the expected numbers
            // exact.
            return new ParticleEmitter(maxParticles, perSecond)
            {
                Domain = new PointDomain2f(new Vector2f(0f, 0f)),
                StartVelocityRange = new Range2f(velocity.X, velocity.Y, velocity.X, velocity.Y)
            };
        }

        [Fact]
        public void EmitsOneParticlePerIntervalAndKeepsTheRemainder()
        {
            ParticleEmitter emitter = Emitter(10, 10f, new Vector2f(0f, 0f));

            emitter.Update(0.35f);
            Assert.Equal(0, emitter.NumParticlesToRender); // counted before this frame's spawn
            emitter.Update(0.1f);
            // At rate 10, 0.35 s yields three particles, one per 0.1 s, and they show up here.
            Assert.Equal(3, emitter.NumParticlesToRender);
            emitter.Update(0f);
            Assert.Equal(4, emitter.NumParticlesToRender); // 0.05 left over + 0.1 gives one more
        }

        [Fact]
        public void MovesWithTwoHalfStepsOfAcceleration()
        {
            ParticleEmitter emitter = Emitter(4, 1f, new Vector2f(1f, 0f));
            emitter.Acceleration = new Vector2f(0f, 2f);

            emitter.Update(1f);
            emitter.Update(0.5f);

            Particle p = emitter.Particles[0];
            // The particle spawned in the first Update did not move in that frame: x gained only 1
            // × 0.5 and the velocity only 2 × 0.5.
            Assert.Equal(new Vector2f(0.5f, 1f), p.Position);
            Assert.Equal(new Vector2f(1f, 1f), p.Velocity);
        }

        [Fact]
        public void FullPoolStopsSpawningForGood()
        {
            ParticleEmitter emitter = Emitter(2, 10f, new Vector2f(0f, 0f));

            // Half a second at rate 10 would yield five particles, but the pool holds two, and
            // once it is full Spawn turns false.
            emitter.Update(0.5f);
            emitter.Update(0f);
            Assert.Equal(2, emitter.NumParticlesToRender);
            Assert.False(emitter.Spawn);

            emitter.PrepareToDeath();
            emitter.Update(1f);
            emitter.Update(1f);
            Assert.Equal(0, emitter.NumParticlesToRender);
        }

        [Fact]
        public void PrepareToDeathStaggersLifetimesThenReportsDeath()
        {
            ParticleEmitter emitter = Emitter(10, 10f, new Vector2f(0f, 0f));
            int deaths = 0;
            emitter.DeathSystemEvent += _ => deaths++;
            emitter.Update(0.35f);

            emitter.PrepareToDeath(); // particle i lives i * 0.1 s longer
            emitter.Update(0.05f);
            // The count drops by one on each step as the staggered lifetimes run out.
            Assert.Equal(2, emitter.NumParticlesToRender);
            emitter.Update(0.1f);
            Assert.Equal(1, emitter.NumParticlesToRender);
            emitter.Update(0.1f);
            Assert.Equal(0, emitter.NumParticlesToRender);
            Assert.Equal(0, deaths);

            // The death event comes on the Update after the count reaches zero, not on that same
            // Update.
            emitter.Update(0.1f);
            Assert.Equal(1, deaths);
        }

        [Fact]
        public void ZeroRateNeverEmits()
        {
            ParticleEmitter emitter = Emitter(10, 0f, new Vector2f(0f, 0f));

            emitter.Update(100f);
            emitter.Update(100f);

            Assert.Equal(0, emitter.NumParticlesToRender);
        }

        [Fact]
        public void RectDomainWithSwappedCornersSamplesInside()
        {
            var domain = new RectDomain2f(new Vector2f(10f, 20f), new Vector2f(4f, 8f));

            // Height is signed (8 - 20), yet Rand stays between the smaller and larger bound on
            // each axis.
            Assert.Equal(-12f, domain.Height());
            for (int i = 0; i < 100; i++)
            {
                Vector2f p = domain.Rand();
                Assert.InRange(p.X, 4f, 10f);
                Assert.InRange(p.Y, 8f, 20f);
            }
        }
    }
}
