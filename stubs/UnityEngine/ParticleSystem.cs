// Stand-in for the engine's ParticleSystem: holds its play state and module values. As in the engine, the
// modules are structs that read and write through to their system. Nothing is simulated.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool Playing;
		bool EmissionOn = true;
		MinMaxCurve RateOverTime = new MinMaxCurve(10f);
		MinMaxGradient StartColor = new MinMaxGradient(Color.white);
		MinMaxCurve StartLifetime = new MinMaxCurve(5f);

		public bool isPlaying { get { return Playing; } }

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return new MainModule(this); } }

		/// <summary>
		/// Only this system is set playing or stopped, whereas Unity's Play and Stop also reach
		/// child particle systems by default.
		/// </summary>
		public void Play() { Playing = true; }
		public void Stop() { Playing = false; }

		public struct MinMaxCurve
		{
			public float constant { get; set; }
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MinMaxGradient
		{
			public Color color { get; set; }
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem System;
			internal EmissionModule(ParticleSystem system) { System = system; }
			public bool enabled { get { return System.EmissionOn; } set { System.EmissionOn = value; } }
			public MinMaxCurve rateOverTime { get { return System.RateOverTime; } set { System.RateOverTime = value; } }
		}

		public struct MainModule
		{
			readonly ParticleSystem System;
			internal MainModule(ParticleSystem system) { System = system; }
			public MinMaxGradient startColor { get { return System.StartColor; } set { System.StartColor = value; } }
			public MinMaxCurve startLifetime { get { return System.StartLifetime; } set { System.StartLifetime = value; } }
		}
	}
}
