using System;
using System.Collections.Generic;
using System.Windows.Media;
using Point = System.Windows.Point;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// Keeps a fixed pool of particles in which slots 0 to numParticles-1 are live and unordered,
    /// since removal swaps the last live particle into the freed slot.
    /// </summary>
    public class ParticleEmitter
    {
        #region private members

        private int maxParticles; //!< The maximum number of particles
        private int numParticles; //!< The number of active particles
        private int numPToRender; //!< The number of particles to render

        private Particle[] particles; //!< The emitter's particles

        private float particlesPerSecond; //!< The emitter's particle emission rate

        private float lastChildEmit; //!< The emitter's elapsed update time
        private float updateTime; //!< The emitter's real update time
        private bool mIsActive; //!< The emitter active state

        #endregion

        #region public members

        public bool Spawn;
        public delegate void DeathSystemEventHandler(ParticleEmitter sender);

        private DeathSystemEventHandler deathSystemEvent;
        public Vector2f Acceleration { get; set; } //!< An acceleration vector to apply to all particles

        public Domain2f Domain { get; set; } //!< The emitter's particle "spawn" area

        public Domain2f VelocityDomain { get; set; } //!< The emitter's initial particle velocity domain
        public Range2f StartVelocityRange { get; set; } //!< The emitter's initial particle velocity range
        public Vector2f StartLocationOffset { get; set; } //!< The emitter's initial particle position offset


        public Range1f LifetimeRange { get; set; } //!< The emitter's attribute for a particle's lifetime
        public Range1f InitialTimeRange { get; set; } //!< The emitter's attribute for a particle's initial "time"
        public Range1f InitialDelayRange { get; set; } //!< The emitter's attribute for a particle's initial "delay"

        private bool parentsSpawnRate;
        private float elapsed;

        #endregion

        #region construction

        //! Creates a new emitter
        /*!
                \param maxParticles - The maximum number of particles the system will contain
                \param particlesPerSecond - The particle emission rate
                        \return Returns a newly created emitter
        */
        public ParticleEmitter(int maxParticles, float particlePerSecond)
        {
            Acceleration = new Vector2f(0f, 0f);
            Domain = new PointDomain2f(new Vector2f(0f, 0f));
            VelocityDomain = new PointDomain2f(new Vector2f(0f, 0f));
            StartVelocityRange = new Range2f(-1f, -1f, 1f, 1f);
            StartLocationOffset = new Vector2f(0f, 0f);
            LifetimeRange = new Range1f(4f, 8f);
            InitialTimeRange = new Range1f(0f, 0f);
            InitialDelayRange = new Range1f(0f, 0f);

            mIsActive = true;
            Spawn = true;

            this.maxParticles = maxParticles;
            this.particles = new Particle[this.maxParticles];
            this.particlesPerSecond = particlePerSecond;
            // A zero rate gives an infinite updateTime; ParticlesSpawn then emits nothing because
            // its lastChildEmit loop never reaches the interval.
            this.updateTime = 1.0f / this.particlesPerSecond;
            this.Spawn = true;
        }

        #endregion

        public void Clear()
        {
            numParticles = numPToRender = 0;
        }
        #region parameters

        //! Sets active or not
        public bool IsActive
        {
            get { return mIsActive; }
            set { mIsActive = value; }
        }

        #endregion

        #region accessors

        //! Returns a array of the emitter's currently active particles
        public Particle[] Particles
        {
            get { return particles; }
        }

        //! Returns the emitter's current count of active particles to render
        public int NumParticlesToRender
        {
            get { return numPToRender; }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Does nothing once the pool is full, so a request larger than the free space quietly adds
        /// fewer particles.
        /// </summary>
        unsafe public void Add()
        {
            if (numParticles < maxParticles)
            {
                fixed (Particle* p = &particles[numParticles++])
                {
                    InitLifetime(p);
                    InitVelocity(p);
                    InitPosition(p);
                }
            }
        }

        /// <summary>
        /// Lifetime starts at float.MaxValue, so a particle never expires until PrepareToDeath
        /// gives it a finite lifetime; LifetimeRange is not used here.
        /// </summary>
        private unsafe void InitLifetime(Particle* p)
        {
            (*p).Lifetime = Single.MaxValue;
            (*p).Age = InitialTimeRange.Rand();
        }

        private unsafe void InitVelocity(Particle* p)
        {
            (*p).Velocity = StartVelocityRange.Rand();
        }

        private unsafe void InitPosition(Particle* p)
        {
            (*p).Position = Domain.Rand() + StartLocationOffset;
        }

        #endregion

        //! Adds multiple particle to the emitter
        /*!
                \param count - The number of particles to add to the emitter
        */
        public void Add(int count)
        {
            for (int i = 0; i < count; ++i)
                Add();
        }

        #region particle maintenance

        //! Removes a particle
        /*!
                \param index - The index position of the particle to remove
        */
        public void Remove(int index)
        {
            // Swaps the last live particle into this slot, so order is not kept; callers must walk
            // indices downward so the moved particle has already been visited.
            particles[index] = particles[--numParticles];
        }

        #endregion

        public void Update(float frameTime)
        {
            if (!IsActive) return;

            // While elapsed is larger than the frame, the whole frame is consumed as delay and
            // nothing moves; nothing in this class sets elapsed, so it stays 0.
            if (elapsed - frameTime > 0f)
            {
                elapsed -= frameTime;
                return;
            }

            frameTime -= elapsed;

            ParticleUpdate(frameTime);

            lastChildEmit += frameTime;

            //! Copy the number of active particles to keep this type (parents or children) in syn with the next loop iteration
            numPToRender = numParticles;

            // Reaching maxParticles turns Spawn off for good, so a full emitter stops emitting
            // even after particles die.
            if ((numParticles != maxParticles) && this.Spawn)
                ParticlesSpawn();
            else
                Spawn = false;
        }

        /// <summary>
        /// Staggers deaths: particle i gets i * updateTime more time from its current age, so with
        /// updateTime 0.1 particle 5 dies half a second later and the dots fade out one by one.
        /// </summary>
        unsafe public void PrepareToDeath()
        {
            Spawn = false;

            // Taking the address of element 0 throws when maxParticles is 0.
            fixed (Particle* p = &particles[0])
            {
                int i = numParticles;
                while (i-- > 0)
                {
                    Particle* pi = p + i;
                    (*pi).Lifetime = i * updateTime + (*pi).Age;
                }
            }
        }
        //! Calculates each particle's impact 
        unsafe private void ParticleUpdate(float d)
        {
            // Raised before this frame's ages advance, so it fires on the first update after the
            // last particle was removed, and again on every later active update.
            if (numParticles == 0 && !Spawn)
            {
                deathSystemEvent?.Invoke(this);
            }
            var step = Acceleration * d;
            fixed (Particle* pBase = &particles[0])
            {
                int i = numParticles;
                // Walks downward because Remove pulls the last particle into slot i, and that
                // particle has already been updated this frame.
                while (i-- > 0)
                {
                    Particle* pi = pBase + i;

                    (*pi).Age += d;
                    // Check if alive
                    if ((*pi).Age < (*pi).Lifetime)
                    {
                        // Adds two half-steps of acceleration to the velocity used for moving,
                        // while the stored velocity gains only one.
                        var velocity = (*pi).Velocity;
                        velocity += step;
                        velocity += step;
                        (*pi).Position += velocity * d;
                        (*pi).Velocity += step;
                    }
                    else
                    {
                        Remove(i);
                    }
                }
            }
        }

        #region render

        //! Renders the particles to the backbuffer
        public void Render(DrawingContext dc)
        {
            for (int i = 0; i < numPToRender; i++)
            {
                Particle p = particles[i];
                // With the default infinite Lifetime this ratio is 0 and the dot is fully
                // transparent; only dying particles become visible.
                float light = p.Age / p.Lifetime;

                // Parabola that peaks at 1 halfway through life and is 0 at both ends, e.g.
                // age/lifetime 0.25 gives 0.75 and alpha 191.
                light = light * (1 - light) * 4f;

                byte alpha = (byte)((light) * 255f + 0.5f);

                dc.DrawEllipse(
                    new SolidColorBrush(Color.FromArgb(alpha, 2, 114, 185)),
                    null,
                    new Point(p.Position.X, p.Position.Y),
                    3, 3);
            }

            // Compares every pair, O(n²) per frame.
            for (int i = 0; i < numPToRender; i++)
            {
                Particle p1 = particles[i];

                float light = p1.Age / p1.Lifetime;
                light = light * (1 - light) * 4f;
                for (int j = i + 1; j < numPToRender; j++)
                {
                    Particle p2 = particles[j];

                    float light2 = p2.Age / p2.Lifetime;
                    light2 = light2 * (1 - light2) * 4f;

                    float distance = p1.Position.DistanceSq(p2.Position);

                    // Compares squared distance, so 10000 means a 100 pixel link radius; line
                    // alpha falls off linearly with true distance and is scaled by both particles'
                    // brightness.
                    if (distance < 10000)
                    {
                        var pen = new Pen(new SolidColorBrush(Color.FromArgb((byte)(((1f-((float)System.Math.Sqrt(distance)) / 100f) * light * light2) * 255f + 0.5f), 2, 114, 185)), 1);

                        dc.DrawLine(pen,
                            new Point(p1.Position.X, p1.Position.Y),
                            new Point(p2.Position.X, p2.Position.Y));
                    }
                }
            }
        }
        #endregion

        #region accessors

        /// <summary>
        /// Adds and removes handlers through a compare-and-swap loop, retrying until no other
        /// thread changed the delegate in between.
        /// </summary>
        public event DeathSystemEventHandler DeathSystemEvent
        {
            add
            {
                DeathSystemEventHandler current = deathSystemEvent;
                DeathSystemEventHandler next;
                do
                {
                    next = current;
                    DeathSystemEventHandler update = (DeathSystemEventHandler)Delegate.Combine(next, value);
                    current = System.Threading.Interlocked.CompareExchange(ref deathSystemEvent, update, next);
                } while (current != next);
            }
            remove
            {
                DeathSystemEventHandler current = deathSystemEvent;
                DeathSystemEventHandler next;
                do
                {
                    next = current;
                    DeathSystemEventHandler update = (DeathSystemEventHandler)Delegate.Remove(next, value);
                    current = System.Threading.Interlocked.CompareExchange(ref deathSystemEvent, update, next);
                } while (current != next);
            }
        }

        #endregion

        private void ParticlesSpawn()
        {
            int count = 0;
            // parentsSpawnRate is never set in this class, so the rate-based branch is the one
            // that runs.
            if (parentsSpawnRate)
                count = maxParticles - numParticles;
            else
            {
                // Emits one particle for each whole updateTime interval that has built up, and
                // keeps the remainder for the next frame.
                if (updateTime > 0.001f)
                {
                    while (lastChildEmit >= updateTime)
                    {
                        ++count;
                        lastChildEmit -= updateTime;
                    }

                    // Clamped so the batch never asks for more than the free space in the pool.
                    if (numParticles + count > maxParticles)
                        count = maxParticles - numParticles;
                }
            }

            if (count > 0)
                Add(count);
        }

        /// <summary>
        /// An auto-property kept apart from the private particlesPerSecond field, so setting it
        /// does not change the emission rate.
        /// </summary>
        public float ParticlesPerSecond
        {
            get;
            set;
        }
    }
}
