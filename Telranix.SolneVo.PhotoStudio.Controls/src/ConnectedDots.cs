/*
 * Draws an animated particle field in which pairs of particles closer than MaxLineLength are
 * joined by lines that fade as the particles move apart. Setting IsActive to true builds a fresh
 * ParticleEmitter, subscribes to CompositionTarget.Rendering and starts a stopwatch. On each frame
 * the emitter advances by the elapsed time and the control is invalidated, so OnRender draws the
 * lines. Setting IsActive to false asks the emitter to wind down, and the control hides itself and
 * unsubscribes once the emitter raises DeathSystemEvent. The vector, range and domain types below
 * supply the random spawn positions and velocities.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    public class ConnectedDots : Control
    {
        /// <summary>
        /// Runs only while the animation is active; its elapsed ticks set the per-frame time step,
        /// and _lastTime holds the reading taken on the previous frame.
        /// </summary>
        private readonly Stopwatch _stopWatch = new Stopwatch();
        private long _lastTime = 0;
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(ConnectedDots), new PropertyMetadata(false, OnIsActiveChanged));

        static ConnectedDots()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ConnectedDots), new FrameworkPropertyMetadata(typeof(ConnectedDots)));
        }

        public ConnectedDots()
        {
            // Creates a placeholder emitter so that _particleEmitter is never null when OnRender,
            // OnRenderSizeChanged or a property callback runs before the first activation;
            // StartAnimation replaces it.
            _particleEmitter = new ParticleEmitter(100, 50.0f) { Domain = new RectDomain2f(
                new Vector2f(0.0f, 0.0f),
                new Vector2f(1000.0f, 500.0f)),
                StartVelocityRange = new Range2f(-10.0f, -10.0f, 10.0f, 10.0f)
            };

        }

        /// <summary>
        /// Gets or sets whether the ConnectedDots should appear
        /// </summary>
        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as ConnectedDots;
            if (source == null)
            {
                return;
            }

            source.OnIsActiveChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        protected virtual void OnIsActiveChanged(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                // Cancels any pending stop timer so that it cannot hide the control or stop the
                // frame updates after the control has been activated again.
                DestroyTimer(ref _changingTimer);
                StartAnimation();
            }
            else
            {
                // The control is not hidden here; hiding and unsubscribing are left to
                // OnEmitterDeath, which runs when the emitter raises DeathSystemEvent.
                _particleEmitter.PrepareToDeath();
            }
        }
        
        public static readonly DependencyProperty DomainProperty =
            DependencyProperty.Register(nameof(Domain), typeof(Rect), typeof(ConnectedDots), new PropertyMetadata(new Rect(), OnDomainChanged));

        public Rect Domain
        {
            get => (Rect)GetValue(DomainProperty);
            set => SetValue(DomainProperty, value);
        }

        private static void OnDomainChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as ConnectedDots;
            if (source == null)
            {
                return;
            }

            source.OnDomainChanged((Rect)e.OldValue, (Rect)e.NewValue);
        }

        protected virtual void OnDomainChanged(Rect oldValue, Rect newValue)
        {
            UpdateEmitterDomain();
        }

        public static readonly DependencyProperty MaxParticlesProperty =
            DependencyProperty.Register(nameof(MaxParticles), typeof(int), typeof(ConnectedDots), new PropertyMetadata(100, OnMaxParticlesChanged));

        /// <summary>
        /// This value is read when StartAnimation builds a new emitter, so a change sets the
        /// emitter's capacity at the next activation; OnRender also reads it.
        /// </summary>
        public int MaxParticles
        {
            get => (int)GetValue(MaxParticlesProperty);
            set => SetValue(MaxParticlesProperty, value);
        }

        private static void OnMaxParticlesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as ConnectedDots;
            if (source == null)
            {
                return;
            }

            source.OnMaxParticlesChanged((int)e.OldValue, (int)e.NewValue);
        }

        protected virtual void OnMaxParticlesChanged(int oldValue, int newValue)
        {
        }

        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register(nameof(LineColor), typeof(Color), typeof(ConnectedDots), new PropertyMetadata(Colors.Red));

        /// <summary>
        /// Pairs at or beyond this distance get no line; OnRender fades the opacity of shorter
        /// lines as their length approaches this limit.
        /// </summary>
        public static readonly DependencyProperty MaxLineLengthProperty =
            DependencyProperty.Register(nameof(MaxLineLength), typeof(double), typeof(ConnectedDots), new PropertyMetadata(100.0));

        public Color LineColor
        {
            get => (Color)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        public double MaxLineLength
        {
            get => (double)GetValue(MaxLineLengthProperty);
            set => SetValue(MaxLineLengthProperty, value);
        }

        private void UpdateEmitterDomain()
        {
            // A Domain with positive width and height is used as the spawn rectangle. Otherwise,
            // including the default empty Rect, the rectangle runs from the origin to ActualWidth
            // by ActualHeight, which is why OnRenderSizeChanged calls this method again on every
            // resize.
            if (Domain.Width > 0.0 && Domain.Height > 0.0)
            {
                Point tl = Domain.TopLeft;
                Point br = Domain.BottomRight;
                _particleEmitter.Domain = new RectDomain2f(new Vector2f((float)tl.X, (float)tl.Y), new Vector2f((float)br.X, (float)br.Y));
            }
            else
            {
                _particleEmitter.Domain = new RectDomain2f(new Vector2f(0.0f, 0.0f), new Vector2f((float)ActualWidth, (float)ActualHeight));
            }
        }

        private void StartAnimation()
        {
            // Detaches from the previous emitter before replacing it, so a late DeathSystemEvent
            // from the old emitter cannot hide the new animation.
            _particleEmitter.DeathSystemEvent -= OnEmitterDeath;
            CompositionTarget.Rendering -= OnCompositionTargetRendering;
            // Velocities are drawn from -3 to 3 on each axis, and Rand on a Range1f from 100 to
            // 100 always returns 100.
            _particleEmitter = new ParticleEmitter(MaxParticles, 50.0f) { StartVelocityRange = new Range2f(-3.0f, -3.0f, 3.0f, 3.0f), LifetimeRange = new Range1f(100.0f, 100.0f) };
            Visibility = Visibility.Visible;
            _particleEmitter.DeathSystemEvent += OnEmitterDeath;
            _particleEmitter.Spawn = true;
            // Sets the spawn rectangle on the new emitter, because the emitter is built above
            // without a Domain.
            UpdateEmitterDomain();

            // Any previous Rendering subscription was removed above, so only one is active at a
            // time.
            CompositionTarget.Rendering += OnCompositionTargetRendering;
            // Stopwatch.Start resumes without resetting the elapsed time, so the first step after
            // a restart does not include the time spent stopped.
            _stopWatch.Start();
        }
        
        /// <summary>
        /// Undoes the subscriptions made by StartAnimation and hides the control once the emitter
        /// reports that its system has died; the sender is not used.
        /// </summary>
        private void OnEmitterDeath(object sender)
        {
            _stopWatch.Stop();
            Visibility = Visibility.Hidden;
            CompositionTarget.Rendering -= OnCompositionTargetRendering;
            _particleEmitter.DeathSystemEvent -= OnEmitterDeath;
        }

        /// <summary>
        /// Stops the clock and the frame updates without hiding the control or detaching from the
        /// emitter; OnTimerFinished sets the visibility itself.
        /// </summary>
        private void StopAnimation()
        {
            _stopWatch.Stop();
            CompositionTarget.Rendering -= OnCompositionTargetRendering;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateEmitterDomain();
            
        }

        private void OnCompositionTargetRendering(object sender, EventArgs e)
        {
            // The tick difference since the previous frame is converted with TimeSpan.FromTicks
            // into a float number of seconds and passed to the emitter's Update; InvalidateVisual
            // then schedules OnRender to draw the new positions.
            long now = _stopWatch.ElapsedTicks;
            float timeDiff = (float)TimeSpan.FromTicks(now - _lastTime).TotalSeconds;
            _lastTime = now;

            _particleEmitter.Update(timeDiff);
            InvalidateVisual();
        }

        private ParticleEmitter _particleEmitter;
        protected override void OnRender(DrawingContext dc)
        {
            // Each unordered pair among the first NumParticlesToRender particles is checked once,
            // with j starting at i + 1, so the work grows with the square of the particle count.
            Particle[] particles = _particleEmitter.Particles;
            int numEmitterParticlesToRender = _particleEmitter.NumParticlesToRender;
            Color lineColor = LineColor;
            float fLineLength = (float)MaxLineLength;
            // Squared lengths are compared, so pairs beyond MaxLineLength are rejected without
            // taking a square root.
            float fLineLengthSq = fLineLength * fLineLength;
            for (int i = 0; i < numEmitterParticlesToRender; i++)
            {
                Particle p1 = particles[i];
                float lifeRatio = p1.Age / (MaxParticles / 50);
                lifeRatio = lifeRatio * (1.0f - lifeRatio) * 4.0f;
                for (int j = i + 1; j < numEmitterParticlesToRender; j++)
                {
                    Particle p2 = particles[j];
                    float distanceSq = p1.Position.DistanceSq(p2.Position);
                    if (distanceSq < fLineLengthSq)
                    {
                        float distancelifeRatio = p2.Age / p2.Lifetime;
                        distancelifeRatio = distancelifeRatio * (1.0f - distancelifeRatio) * 4.0f;
                        // Alpha is (1 - distance / MaxLineLength) * 5 * 255, capped at 255. With
                        // MaxLineLength 100, a pair 90 apart gives 0.1 * 1275 + 0.5 = 128, and any
                        // pair 80 or less apart is fully opaque, so lines fade out only over the
                        // last fifth of the range. A new pen and brush are built for every line.
                        var pen = new Pen(new SolidColorBrush(Color.FromArgb(
                            (byte)Math.Min(255.0f, (1.0f - (float)Math.Sqrt(distanceSq) / fLineLength) * 5.0f * 255.0f + 0.5f), //add 0.5 before casting to round correctly
                            lineColor.R,
                            lineColor.G,
                            lineColor.B)),
                            1);
                        
                        dc.DrawLine(pen, new Point(p1.Position.X, p1.Position.Y), new Point(p2.Position.X, p2.Position.Y));
                    }
                }
            }
        }

        #region private fields

        /// <summary>
        /// Null except between StartTimer and the tick or DestroyTimer call that discards it;
        /// activation destroys it.
        /// </summary>
        private DispatcherTimer _changingTimer;

        #endregion

        private void StartTimer(double delay = 2.0)
        {
            // Reuses an existing timer by stopping it and starting it again with the new interval,
            // so repeated calls restart the countdown instead of attaching a second Tick handler.
            // For example, StartTimer(2.0) hides the control two seconds after the last call.
            if (_changingTimer == null)
            {
                _changingTimer = new DispatcherTimer(DispatcherPriority.Normal);
                _changingTimer.Tick += OnTimerFinished;
            }
            else
            {
                _changingTimer.Stop();
            }

            StartTimer(_changingTimer, TimeSpan.FromSeconds(delay));
        }

        /// <summary>
        /// Stops and starts the timer with a new duration
        /// </summary>
        private static void StartTimer(DispatcherTimer timer, TimeSpan duration)
        {
            if (timer != null)
            {
                timer.Interval = duration;
                timer.Start();
            }
        }

        /// <summary>
        /// Destroys a previously allocated timer
        /// </summary>
        private void DestroyTimer(ref DispatcherTimer timer)
        {
            if (timer != null)
            {
                timer.Stop();
                // The ref parameter clears the caller's field, so the next StartTimer builds a new
                // timer and attaches OnTimerFinished to it.
                timer = null;
            }
        }

        /// <summary>
        /// When the stop timer has finished, hide the control and stop the animation
        /// </summary>
        private void OnTimerFinished(object sender, EventArgs e)
        {
            Visibility = Visibility.Hidden;
            StopAnimation();
            // The timer is discarded after one tick, because a DispatcherTimer keeps firing at its
            // interval until it is stopped.
            DestroyTimer(ref _changingTimer);
        }
    }

    public static class RandGen
    {
        /// <summary>
        /// One shared Random serves every range and domain; Rand converts the NextDouble value,
        /// which lies in [0, 1), to float.
        /// </summary>
        private static readonly Random _random = new Random();
        public static float Rand() => (float)_random.NextDouble();
    }

    public struct Range2f
    {
        public float MinX;
        public float MinY;
        public float MaxX;
        public float MaxY;

        public Range2f()
        {
            MinX = 0.0f;
            MinY = 0.0f;
            MaxX = 0.0f;
            MaxY = 0.0f;
        }

        public Range2f(float minX, float minY, float maxX, float maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        /// <summary>
        /// Each axis is drawn independently and uniformly between its min and max. With the range
        /// (-3, -3, 3, 3), a draw of 0.5 gives -3 + 0.5 * 6 = 0 on that axis, and equal min and max
        /// always return that value.
        /// </summary>
        public Vector2f Rand()
        {
            float x = (float)(MinX + RandGen.Rand() * (MaxX - MinX));
            float y = (float)(MinY + RandGen.Rand() * (MaxY - MinY));
            return new Vector2f(x, y);
        }
    }
    
    public struct Range1f
    {
        public float MinX;
        public float MaxX;

        public Range1f()
        {
            MinX = 0.0f;
            MaxX = 0.0f;
        }

        public Range1f(float minX, float maxX)
        {
            MinX = minX;
            MaxX = maxX;
        }

        public float Rand() => (float)(MinX + RandGen.Rand() * (MaxX - MinX));
    }

    public struct Vector2f
    {
        public float X;
        public float Y;

        public Vector2f()
        {
            X = Y = 0.0f;
        }

        public Vector2f(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2f operator +(Vector2f vector1, Vector2f vector2) => new Vector2f(vector1.X + vector2.X, vector1.Y + vector2.Y);

        public static Vector2f operator -(Vector2f vector1, Vector2f vector2) => new Vector2f(vector1.X - vector2.X, vector1.Y - vector2.Y);

        public static Vector2f operator *(Vector2f vector, float scalar) => new Vector2f(vector.X * scalar, vector.Y * scalar);

        public static Vector2f operator *(float scalar, Vector2f vector) => new Vector2f(vector.X * scalar, vector.Y * scalar);

        /// <summary>
        /// Returns the squared distance, so callers such as OnRender can compare it with a squared
        /// limit without calling Math.Sqrt.
        /// </summary>
        public float DistanceSq(Vector2f vector2)
        {
            float xDist = vector2.X - X;
            float yDist = vector2.Y - Y;
            return xDist * xDist + yDist * yDist;
        }

        public float Distance(Vector2f vector2)
        {
            float xDist = vector2.X - X;
            float yDist = vector2.Y - Y;
            return (float)Math.Sqrt(xDist * xDist + yDist * yDist);
        }

    }

    /// <summary>
    /// A spawn area for positions: Rand picks a point inside it, and Height gives its signed
    /// vertical extent.
    /// </summary>
    public abstract class Domain2f
    {
        public abstract Vector2f Rand();
        public abstract float Height();
    }

    public class PointDomain2f : Domain2f
    {
        private readonly Vector2f _p;

        public PointDomain2f(Vector2f p) => _p = p;

        public override float Height() => 0.0f;

        public override Vector2f Rand() => _p;
    }

    public class LineDomain2f : Domain2f
    {
        private readonly Vector2f _p;
        private readonly Vector2f _v;

        public LineDomain2f(Vector2f p1, Vector2f p2)
        {
            _p = p1;
            // Keeps the start point and the vector to p2, so Rand returns p1 + t * (p2 - p1) for a
            // random t, which is a point on the segment from p1 toward p2.
            _v = p2 - p1;
        }

        public override float Height() => _v.Y;

        public override Vector2f Rand() => _p + RandGen.Rand() * _v;
    }

    public class RectDomain2f : Domain2f
    {
        private readonly Vector2f _p;
        private readonly Vector2f _vx;
        private readonly Vector2f _vy;

        /// <summary>
        /// Keeps p1 as the corner and the width and height as separate axis vectors, so Rand scales
        /// each one by its own random factor. For example, p1 (0, 0), p2 (1000, 500), fx 0.25 and
        /// fy 0.5 give (250, 250), and Height returns 500.
        /// </summary>
        public RectDomain2f(Vector2f p1, Vector2f p2)
        {
            _p = p1;
            _vx = new Vector2f(p2.X - p1.X, 0.0f);
            _vy = new Vector2f(0.0f, p2.Y - p1.Y);
        }

        public override float Height() => _vy.Y;

        public override Vector2f Rand()
        {
            float fx = RandGen.Rand();
            float fy = RandGen.Rand();
            return _p + fx * _vx + fy * _vy;
        }
    }
}
