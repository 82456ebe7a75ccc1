/*
 * Draws short colored line particles that drift along the top and bottom edges of a WPF control
 * while both IsActive and IsAiOperation are true. ProceedAnimation reacts to either property.
 * Turning on schedules StartSpeedAndFade after half a second through stopTimer. Turning off begins
 * a StopDuration-long wind-down through stopSpeedTimer that ends in StopSpeedAndFade, and a
 * pending timer of the opposite kind is cancelled instead. While running,
 * CompositionTarget.Rendering invalidates the control each frame, so OnRender ages particles,
 * draws them, then emits new ones into a fixed pool; the stopwatch is the shared clock for frame
 * deltas, stage choice and wind-down progress.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telranix.SolneVo.PhotoStudio.Controls;

public class AIProgressControl : ContentControl
{
	public static readonly DependencyProperty StageDurationProperty;

	public static readonly DependencyProperty IsIndeterminateProperty;

	public static readonly DependencyProperty PercentageValueProperty;

	public static readonly DependencyProperty IsAiOperationProperty;

	public static readonly DependencyProperty IsActiveProperty;

	public static readonly DependencyProperty StopDurationProperty;

	public static readonly DependencyProperty LineOpacityProperty;

	public static readonly DependencyProperty LineThicknessProperty;

	public static readonly DependencyProperty MinLifetimeProperty;

	public static readonly DependencyProperty MaxLifetimeProperty;

	public static readonly DependencyProperty MinLengthProperty;

	public static readonly DependencyProperty MaxLengthProperty;

	public static readonly DependencyProperty MinOffsetProperty;

	public static readonly DependencyProperty MaxOffsetProperty;

	public static readonly DependencyProperty ParticlesPerSecondProperty;

	public static readonly DependencyProperty MaxParticlesProperty;

	public static readonly DependencyProperty StopAnimationProperty;

	/// <summary>
	/// Stopwatch milliseconds at the previous OnRender; reset to 0 together with the stopwatch
	/// restart so the first frame delta stays small.
	/// </summary>
	private double lastTime;

	private readonly Stopwatch stopwatch;

	/// <summary>
	/// Number of live particles; slots 0 to activeParticles-1 of particles are live and the rest
	/// are free for reuse.
	/// </summary>
	private int activeParticles;

	private double timeSinceLastEmit;

	/// <summary>
	/// Seconds of frame time not yet turned into emissions; OnCanvasRender drains it in steps of
	/// 1/ParticlesPerSecond.
	/// </summary>
	private double deltaTime;

	private bool lastFrameIsActive;

	/// <summary>
	/// Ever-growing counter copied into each new particle's Layer, which sets draw order and, by
	/// parity, the top or bottom edge.
	/// </summary>
	private int stopFrame;

	private Pen[] allPens;

	private LineParticle[] particles;

	private DispatcherTimer stopSpeedTimer;

	private DispatcherTimer stopTimer;

	private readonly Random random;

	/// <summary>
	/// Stopwatch milliseconds when the wind-down began, or -1 while none is in progress;
	/// RenderParticles measures fade and shrink progress from it.
	/// </summary>
	private long stopStart;

	private long stopSpeedStart;

	/// <summary>
	/// True between StartSpeedAndFade and StopSpeedAndFade; RenderParticles draws nothing while it
	/// is false.
	/// </summary>
	private bool isStoppedAnimation;

	private int stage;

	/// <summary>
	/// True from construction until OnApplyTemplate sets it false; VisualStateManager is only
	/// called once it is false.
	/// </summary>
	private bool _appliedTemplate;

	public int StageDuration
	{
		get => (int)GetValue(StageDurationProperty);
		set => SetValue(StageDurationProperty, value);
	}

	public bool IsIndeterminate
	{
		get => (bool)GetValue(IsIndeterminateProperty);
		set => SetValue(IsIndeterminateProperty, value);
	}

	public double PercentageValue
	{
		get => (double)GetValue(PercentageValueProperty);
		set => SetValue(PercentageValueProperty, value);
	}

	/// <summary>
	/// Schedules StartSpeedAndFade after duration seconds through stopTimer; a non-null stopTimer
	/// means a start is already pending, so a second call keeps the first schedule.
	/// </summary>
	private void StopFade(double duration = 0.5)
	{
		stopSpeedStart = stopwatch.ElapsedMilliseconds;
		if (stopTimer != null)
		{
			return;
		}
		stopTimer = new DispatcherTimer(DispatcherPriority.Normal);
		stopTimer.Tick += StopTimer_Tick;
		StartTimer(stopTimer, TimeSpan.FromSeconds(duration));
	}

	/// <summary>
	/// Marks now as the start of the wind-down and schedules StopSpeedAndFade after duration
	/// seconds through stopSpeedTimer, unless a stop is already pending.
	/// </summary>
	private void StartTimeSpeedTimer(double duration = 2.0)
	{
		stopStart = stopwatch.ElapsedMilliseconds;
		if (stopSpeedTimer != null)
		{
			return;
		}
		stopSpeedTimer = new DispatcherTimer(DispatcherPriority.Normal);
		stopSpeedTimer.Tick += StopSpeedTimer_Tick;
		StartTimer(stopSpeedTimer, TimeSpan.FromSeconds(duration));
	}

	private static void StartTimer(DispatcherTimer timer, TimeSpan delay)
	{
		timer.Interval = delay;
		timer.Start();
	}

	/// <summary>
	/// Stops the timer and nulls the caller's field through ref, so the null checks elsewhere read
	/// it as no longer pending; a DispatcherTimer otherwise keeps ticking every interval.
	/// </summary>
	private void ReleaseTimer(ref DispatcherTimer timer)
	{
		if (timer != null)
		{
			timer.Stop();
			timer = null;
		}
	}

	/// <summary>
	/// Begins a run: clears any wind-down with stopStart -1, resets the stage and frame clock
	/// together with the stopwatch, and hooks per-frame invalidation. Removing the handler before
	/// adding it keeps a single subscription. Live particles from an earlier run are kept and
	/// resume aging.
	/// </summary>
	private void StartSpeedAndFade()
	{
		stage = 0;
		stopStart = -1L;
		lastTime = 0.0;
		CompositionTarget.Rendering -= UpdateCanvas_OnRendering;
		CompositionTarget.Rendering += UpdateCanvas_OnRendering;
		stopwatch.Restart();
		isStoppedAnimation = true;
		UpdateVisualState(useTransitions: true);
	}

	/// <summary>
	/// Ends a run: the stopped stopwatch makes later frame deltas zero, unhooking ends per-frame
	/// redraws, and the final InvalidateVisual renders once with isStoppedAnimation false so no
	/// lines stay on screen.
	/// </summary>
	private void StopSpeedAndFade()
	{
		stopwatch.Stop();
		CompositionTarget.Rendering -= UpdateCanvas_OnRendering;
		isStoppedAnimation = false;
		UpdateVisualState(useTransitions: true);
		InvalidateVisual();
	}

	public AIProgressControl()
	{
		stopwatch = new Stopwatch();
		random = new Random();
		_appliedTemplate = true;
		particles = new LineParticle[500];
		BuildPens();
	}

	public bool IsAiOperation
	{
		get => (bool)GetValue(IsAiOperationProperty);
		set => SetValue(IsAiOperationProperty, value);
	}

	private static void OnIsAiOperationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((AIProgressControl)d).OnIsAiOperationChanged((bool)e.OldValue, (bool)e.NewValue);
	}

	protected virtual void OnIsAiOperationChanged(bool oldValue, bool newValue)
	{
		ProceedAnimation();
	}

	/// <summary>
	/// Registers the dependency properties with their defaults; only IsAiOperation, IsActive,
	/// LineOpacity and LineThickness get change callbacks, the rest are read on each frame or
	/// emission. The DefaultStyleKey override makes WPF look up the default style keyed by this
	/// type.
	/// </summary>
	static AIProgressControl()
	{
		StageDurationProperty = DependencyProperty.Register("StageDuration", typeof(int), typeof(AIProgressControl), new PropertyMetadata(2));
		IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(AIProgressControl), new PropertyMetadata(false));
		PercentageValueProperty = DependencyProperty.Register("PercentageValue", typeof(double), typeof(AIProgressControl), new PropertyMetadata(0.0));
		IsAiOperationProperty = DependencyProperty.Register("IsAiOperation", typeof(bool), typeof(AIProgressControl), new PropertyMetadata(false, OnIsAiOperationPropertyChanged));
		IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(AIProgressControl), new PropertyMetadata(false, OnIsActivePropertyChanged));
		StopDurationProperty = DependencyProperty.Register("StopDuration", typeof(double), typeof(AIProgressControl), new PropertyMetadata(2.0));
		LineOpacityProperty = DependencyProperty.Register("LineOpacity", typeof(double), typeof(AIProgressControl), new PropertyMetadata(1.0, OnLineOpacityPropertyChanged));
		LineThicknessProperty = DependencyProperty.Register("LineThickness", typeof(double), typeof(AIProgressControl), new PropertyMetadata(2.0, OnLineThicknessPropertyChanged));
		MinLifetimeProperty = DependencyProperty.Register("MinLifetime", typeof(double), typeof(AIProgressControl), new PropertyMetadata(1.0));
		MaxLifetimeProperty = DependencyProperty.Register("MaxLifetime", typeof(double), typeof(AIProgressControl), new PropertyMetadata(2.0));
		MinLengthProperty = DependencyProperty.Register("MinLength", typeof(double), typeof(AIProgressControl), new PropertyMetadata(5.0));
		MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(double), typeof(AIProgressControl), new PropertyMetadata(10.0));
		MinOffsetProperty = DependencyProperty.Register("MinOffset", typeof(double), typeof(AIProgressControl), new PropertyMetadata(-100.0));
		MaxOffsetProperty = DependencyProperty.Register("MaxOffset", typeof(double), typeof(AIProgressControl), new PropertyMetadata(100.0));
		ParticlesPerSecondProperty = DependencyProperty.Register("ParticlesPerSecond", typeof(int), typeof(AIProgressControl), new PropertyMetadata(20));
		MaxParticlesProperty = DependencyProperty.Register("MaxParticles", typeof(int), typeof(AIProgressControl), new PropertyMetadata(100));
		StopAnimationProperty = DependencyProperty.Register("StopAnimation", typeof(AIProgressControlStopAnimation), typeof(AIProgressControl), new PropertyMetadata(AIProgressControlStopAnimation.StopEmitting));
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AIProgressControl), new FrameworkPropertyMetadata(typeof(AIProgressControl)));
	}

	public bool IsActive
	{
		get => (bool)GetValue(IsActiveProperty);
		set => SetValue(IsActiveProperty, value);
	}

	private static void OnIsActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((AIProgressControl)d).OnIsActiveChanged((bool)e.OldValue, (bool)e.NewValue);
	}

	protected virtual void OnIsActiveChanged(bool oldValue, bool newValue)
	{
		ProceedAnimation();
	}

	/// <summary>
	/// Uses the two timer fields as pending flags. Turning on while a stop is pending cancels it
	/// and restarts at once; otherwise the start waits for StopFade. Turning off while a start is
	/// pending cancels it and stops at once; otherwise the StopDuration wind-down begins. Example:
	/// IsActive goes true then false within 0.5 s, stopTimer is still set, so the control stops
	/// without ever drawing.
	/// </summary>
	private void ProceedAnimation()
	{
		if (IsActive && IsAiOperation)
		{
			if (stopSpeedTimer != null)
			{
				ReleaseTimer(ref stopSpeedTimer);
				StartSpeedAndFade();
			}
			else
			{
				StopFade();
			}
		}
		else if (stopTimer != null)
		{
			ReleaseTimer(ref stopTimer);
			StopSpeedAndFade();
		}
		else
		{
			StartTimeSpeedTimer(StopDuration);
		}
		UpdateVisualState(useTransitions: true);
	}

	public double StopDuration
	{
		get => (double)GetValue(StopDurationProperty);
		set => SetValue(StopDurationProperty, value);
	}

	/// <summary>
	/// Rebuilds the six pens; particles hold only a Color index into allPens, so live ones use the
	/// new pens on the next frame. Alpha is rounded: LineOpacity 0.5 gives 128. Pens are frozen so
	/// they cannot change.
	/// </summary>
	private void BuildPens()
	{
		byte color = (byte)(LineOpacity * 255.0 + 0.5);
		allPens = new Pen[6]
		{
			new Pen(new SolidColorBrush(global::System.Windows.Media.Color.FromArgb(color, 17, 175, 234)), LineThickness),
			new Pen(new SolidColorBrush(global::System.Windows.Media.Color.FromArgb(color, 245, 255, 0)), LineThickness),
			new Pen(new SolidColorBrush(global::System.Windows.Media.Color.FromArgb(color, 229, 119, 46)), LineThickness),
			new Pen(new SolidColorBrush(global::System.Windows.Media.Color.FromArgb(color, 0, 230, byte.MaxValue)), LineThickness),
			new Pen(new SolidColorBrush(global::System.Windows.Media.Color.FromArgb(color, byte.MaxValue, 21, 13)), LineThickness),
			new Pen(new SolidColorBrush(global::System.Windows.Media.Color.FromArgb(color, 45, 232, 217)), LineThickness)
		};
		foreach (Pen pen in allPens)
		{
			pen.Freeze();
		}
	}

	/// <summary>
	/// Ages each live particle by dt and removes expired ones by moving the last live particle into
	/// the freed slot. Walking from the top index down means the moved particle was already aged
	/// this frame, so none is aged twice or skipped. Array order is not kept, which RenderParticles
	/// handles by sorting on Layer.
	/// </summary>
	private void UpdateParticles(double dt)
	{
		int index = activeParticles;
		while (index-- > 0)
		{
			LineParticle particle = particles[index];
			particle.life += dt;
			if (particle.life < particle.maxLife)
			{
				particles[index] = particle;
			}
			else
			{
				particles[index] = particles[activeParticles - 1];
				activeParticles--;
			}
		}
	}

	/// <summary>
	/// Draws the live particles in Layer order, newest on top. During a wind-down stopProgress runs
	/// from 0 to 1 over StopDuration and at 1 nothing is drawn. FadeOut lowers the opacity of the
	/// whole group, ZeroSize scales each length, and StopEmitting changes only emission.
	/// </summary>
	private void RenderParticles(DrawingContext dc, int count)
	{
		if (count == 0 || !isStoppedAnimation)
		{
			return;
		}
		double stopProgress = 0.0;
		if (stopStart != -1)
		{
			stopProgress = (double)(stopwatch.ElapsedMilliseconds - stopStart) / (StopDuration * 1000.0);
		}
		if (stopProgress >= 1.0)
		{
			return;
		}
		double halfThickness = LineThickness * 0.5;
		List<LineParticle> drawOrder = new List<LineParticle>();
		for (int i = 0; i < count; i++)
		{
			drawOrder.Add(particles[i]);
		}
		drawOrder = drawOrder.OrderBy((LineParticle p) => p.Layer).ToList();
		if (stopStart != -1 && StopAnimation == AIProgressControlStopAnimation.FadeOut)
		{
			dc.PushOpacity(1.0 - stopProgress);
		}
		double sizeFactor = ((stopStart != -1 && StopAnimation == AIProgressControlStopAnimation.ZeroSize) ? (1.0 - stopProgress) : 1.0);
		for (int j = 0; j < count; j++)
		{
			LineParticle particle = drawOrder[j];
			double lifeFraction = particle.life / particle.maxLife;
			double centerX = MathHelper.Lerp(particle.startX, particle.endX, lifeFraction);
			// The 4·f·(1−f) envelope is 0 at birth and death and 1 at mid-life: f 0.25 gives 0.75
			// of length.
			double lineLength = particle.length * (lifeFraction * (1.0 - lifeFraction)) * 4.0 * sizeFactor;
			double lineStartX = centerX - lineLength * 0.5;
			double lineEndX = centerX + lineLength * 0.5;
			// Even layers run along the top edge, odd ones along the bottom, inset by half the pen
			// width so the stroke stays inside the control.
			double y = ((particle.Layer % 2 == 0) ? halfThickness : (ActualHeight - halfThickness));
			dc.DrawLine(allPens[particle.Color], new Point(lineStartX, y), new Point(lineEndX, y));
		}
		// Pop only when the matching PushOpacity was made; both use the same condition.
		if (stopStart != -1 && StopAnimation == AIProgressControlStopAnimation.FadeOut)
		{
			dc.Pop();
		}
	}

	/// <summary>
	/// Per-frame step: choose line lengths for the stage, age particles by the stopwatch time since
	/// the last frame, draw, then emit. Particles emitted here are first drawn on the next frame.
	/// </summary>
	protected override void OnRender(DrawingContext dc)
	{
		// Elapsed.Seconds is the seconds component, 0 to 59, so with StageDuration 2 the stage
		// runs 0 to 29 and repeats each minute.
		int currentStage = stopwatch.Elapsed.Seconds / StageDuration;
		if (currentStage != stage)
		{
			stage = currentStage;
		}
		// Every fourth stage uses long lines: with StageDuration 2, seconds 4–5 give stage 2 and
		// seconds 20–21 give stage 10, both long. These writes replace any MinLength or MaxLength
		// set from outside on every frame.
		if (stage % 4 == 2)
		{
			MinLength = 20.0;
			MaxLength = 100.0;
		}
		else
		{
			MinLength = 5.0;
			MaxLength = 10.0;
		}
		long elapsedMilliseconds = stopwatch.ElapsedMilliseconds;
		double frameSeconds = (elapsedMilliseconds - lastTime) / 1000.0;
		lastTime = elapsedMilliseconds;
		UpdateParticles(frameSeconds);
		timeSinceLastEmit += frameSeconds;
		deltaTime += frameSeconds;
		if (activeParticles > 0)
		{
			RenderParticles(dc, activeParticles);
		}
		OnCanvasRender();
	}

	/// <summary>
	/// Runs once per composition frame while hooked; invalidating here is what makes OnRender run
	/// continuously.
	/// </summary>
	private void UpdateCanvas_OnRendering(object? sender, EventArgs e)
	{
		InvalidateVisual();
	}

	/// <summary>
	/// Turns the accumulated deltaTime into new particles. Under StopEmitting an inactive control
	/// emits nothing while its live lines finish; the other modes keep emitting during the
	/// wind-down.
	/// </summary>
	private void OnCanvasRender()
	{
		if (StopAnimation == AIProgressControlStopAnimation.StopEmitting && !IsActive)
		{
			return;
		}
		int emitCount = 0;
		// Default 20 per second gives 0.05 s: a 0.12 s backlog yields 2 particles and leaves 0.02
		// s. A rate of 0 gives an infinite interval and no emissions.
		double emitInterval = 1.0 / ParticlesPerSecond;
		if (emitInterval > 0.001f)
		{
			while (deltaTime >= emitInterval)
			{
				emitCount++;
				deltaTime -= emitInterval;
			}
			// Clip so at most MaxParticles are live; the excess is dropped, not deferred, since
			// deltaTime was already drained.
			if (activeParticles + emitCount > MaxParticles)
			{
				emitCount = MaxParticles - activeParticles;
			}
		}
		if (emitCount > 0)
		{
			EmitParticles(emitCount);
		}
	}

	private void EmitParticles(int emitCount)
	{
		for (int i = 0; i < emitCount; i++)
		{
			EmitParticles();
		}
	}

	/// <summary>
	/// Fills the next free slot: each pair of bounds is combined with a fresh random fraction
	/// through MathHelper.Lerp for offset, length and lifetime, the start lies across ActualWidth
	/// and the pen is picked at random.
	/// </summary>
	private void EmitParticles()
	{
		if (activeParticles < MaxParticles)
		{
			LineParticle particle = particles[activeParticles];
			particle.startX = random.NextDouble() * ActualWidth;
			particle.endX = particle.startX + MathHelper.Lerp(MinOffset, MaxOffset, random.NextDouble());
			particle.length = MathHelper.Lerp(MinLength, MaxLength, random.NextDouble());
			particle.maxLife = MathHelper.Lerp(MinLifetime, MaxLifetime, random.NextDouble());
			particle.life = 0.0;
			particle.Height = random.NextDouble();
			particle.Color = random.Next(allPens.Length);
			particle.Layer = stopFrame++;
			particles[activeParticles] = particle;
			activeParticles++;
		}
	}

	public double LineOpacity
	{
		get => (double)GetValue(LineOpacityProperty);
		set => SetValue(LineOpacityProperty, value);
	}

	private static void OnLineOpacityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((AIProgressControl)d).OnLineOpacityChanged((double)e.OldValue, (double)e.NewValue);
	}

	protected virtual void OnLineOpacityChanged(double oldValue, double newValue)
	{
		BuildPens();
	}

	public double LineThickness
	{
		get => (double)GetValue(LineThicknessProperty);
		set => SetValue(LineThicknessProperty, value);
	}

	private static void OnLineThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	{
		((AIProgressControl)d).OnLineThicknessChanged((double)e.OldValue, (double)e.NewValue);
	}

	protected virtual void OnLineThicknessChanged(double oldValue, double newValue)
	{
		BuildPens();
	}

	public double MinLifetime
	{
		get => (double)GetValue(MinLifetimeProperty);
		set => SetValue(MinLifetimeProperty, value);
	}

	public double MaxLifetime
	{
		get => (double)GetValue(MaxLifetimeProperty);
		set => SetValue(MaxLifetimeProperty, value);
	}

	public double MinLength
	{
		get => (double)GetValue(MinLengthProperty);
		set => SetValue(MinLengthProperty, value);
	}

	public double MaxLength
	{
		get => (double)GetValue(MaxLengthProperty);
		set => SetValue(MaxLengthProperty, value);
	}

	public double MinOffset
	{
		get => (double)GetValue(MinOffsetProperty);
		set => SetValue(MinOffsetProperty, value);
	}

	public double MaxOffset
	{
		get => (double)GetValue(MaxOffsetProperty);
		set => SetValue(MaxOffsetProperty, value);
	}

	public int ParticlesPerSecond
	{
		get => (int)GetValue(ParticlesPerSecondProperty);
		set => SetValue(ParticlesPerSecondProperty, value);
	}

	public int MaxParticles
	{
		get => (int)GetValue(MaxParticlesProperty);
		set => SetValue(MaxParticlesProperty, value);
	}

	/// <summary>
	/// Clears _appliedTemplate so visual states can be set from now on, then applies the current
	/// state without transitions.
	/// </summary>
	public override void OnApplyTemplate()
	{
		base.OnApplyTemplate();
		_appliedTemplate = false;
		UpdateVisualState(useTransitions: false);
	}

	private void UpdateVisualState(bool useTransitions = true)
	{
		if (!_appliedTemplate)
		{
			ChangeVisualState(useTransitions);
		}
	}

	/// <summary>
	/// Both branches choose the state from IsActive alone: Visible when active, Hidden otherwise;
	/// IsAiOperation does not affect it.
	/// </summary>
	protected virtual void ChangeVisualState(bool useTransitions)
	{
		if (IsActive)
		{
			VisualStateManager.GoToState(this, "Visible", useTransitions);
		}
		else
		{
			VisualStateManager.GoToState(this, IsActive ? "Visible" : "Hidden", useTransitions);
		}
	}

	public AIProgressControlStopAnimation StopAnimation
	{
		get => (AIProgressControlStopAnimation)GetValue(StopAnimationProperty);
		set => SetValue(StopAnimationProperty, value);
	}

	/// <summary>
	/// Run the delayed start, then release so the repeating timer does not fire again and stopTimer
	/// no longer reads as pending.
	/// </summary>
	private void StopTimer_Tick(object? sender, EventArgs e)
	{
		StartSpeedAndFade();
		ReleaseTimer(ref stopTimer);
	}

	/// <summary>
	/// Finish the wind-down, then release stopSpeedTimer for the same reason.
	/// </summary>
	private void StopSpeedTimer_Tick(object? sender, EventArgs e)
	{
		StopSpeedAndFade();
		ReleaseTimer(ref stopSpeedTimer);
	}
}
