// Stand-in for the Unity engine's ParticleSystem (with ParticleSystem.Particle and
// ParticleSystemSimulationSpace) and the older ParticleEmitter. Nothing is drawn. A particle
// system keeps its particles in a list: they are emitted at the system's rate while it plays (or by
// Emit), fly from the system's position along its forward axis at the start speed, and die after
// their lifetime, all in game time, so counts and states read back as in the engine. The system
// catches up with the game time whenever it is read; its clock starts the first time it is used.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }

			public Vector3 velocity { get; set; }

			public Color color { get; set; }

			public float size { get; set; }

			public float startLifetime { get; set; }

			public float remainingLifetime { get; set; }
		}

		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float emissionRate = 10f;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public Color startColor = Color.white;
		public int maxParticles = 1000;
		public float gravityModifier = 0f;
		public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;

		private List<Particle> mParticles = new List<Particle>();
		private bool mClockStarted = false;
		private float mLastTime = 0f;
		// Playing: emitting or with particles left from emitting; emission ends at Stop or, when not
		// looping, after the duration.
		private bool mPlaying = false;
		private bool mEmitting = false;
		private float mPlayTime = 0f;
		private float mEmissionLeft = 0f;

		public bool isPlaying
		{
			get
			{
				Advance();
				return mPlaying;
			}
		}

		public bool isStopped
		{
			get
			{
				Advance();
				return !mPlaying;
			}
		}

		public int particleCount
		{
			get
			{
				Advance();
				return mParticles.Count;
			}
		}

		/// <summary>
		/// Starts emitting, with the particle systems of the children unless withChildren is false.
		/// </summary>
		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem system in Family(withChildren))
			{
				system.Advance();
				if (!system.mEmitting)
				{
					system.mPlayTime = 0f;
				}
				system.mPlaying = true;
				system.mEmitting = true;
			}
		}

		/// <summary>
		/// Stops emitting; the particles there are live on, and the system is stopped once they are
		/// gone.
		/// </summary>
		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem system in Family(withChildren))
			{
				system.Advance();
				system.mEmitting = false;
				system.mPlaying = system.mParticles.Count > 0;
			}
		}

		public void Clear(bool withChildren = true)
		{
			foreach (ParticleSystem system in Family(withChildren))
			{
				system.Advance();
				system.mParticles.Clear();
				system.mPlaying = system.mEmitting;
			}
		}

		/// <summary>
		/// Emits count particles at once; the system plays until they are gone.
		/// </summary>
		public void Emit(int count)
		{
			Advance();
			AddParticles(count, 0f);
			mPlaying = mPlaying || mParticles.Count > 0;
		}

		/// <summary>
		/// Copies the live particles into the array, as many as fit; returns how many.
		/// </summary>
		public int GetParticles(Particle[] particles)
		{
			Advance();
			int count = Math.Min(particles.Length, mParticles.Count);
			mParticles.CopyTo(0, particles, 0, count);
			return count;
		}

		/// <summary>
		/// The first size particles of the array become the system's particles.
		/// </summary>
		public void SetParticles(Particle[] particles, int size)
		{
			Advance();
			mParticles.Clear();
			for (int i = 0; i < size && i < particles.Length; i++)
			{
				if (particles[i].remainingLifetime > 0f)
				{
					mParticles.Add(particles[i]);
				}
			}
		}

		private IEnumerable<ParticleSystem> Family(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}

		// Brings the particles up to the game time.
		private void Advance()
		{
			float now = Time.time;
			if (!mClockStarted)
			{
				mClockStarted = true;
				mLastTime = now;
				if (playOnAwake && !mPlaying)
				{
					mPlaying = true;
					mEmitting = true;
					mPlayTime = 0f;
				}
				return;
			}
			float deltaTime = now - mLastTime;
			mLastTime = now;
			if (deltaTime <= 0f)
			{
				return;
			}

			Vector3 gravity = Physics.gravity * gravityModifier;
			for (int i = mParticles.Count - 1; i >= 0; i--)
			{
				Particle particle = mParticles[i];
				particle.remainingLifetime -= deltaTime;
				if (particle.remainingLifetime <= 0f)
				{
					mParticles.RemoveAt(i);
					continue;
				}
				particle.velocity += gravity * deltaTime;
				particle.position += particle.velocity * deltaTime;
				mParticles[i] = particle;
			}

			if (mEmitting)
			{
				float emitTime = loop ? deltaTime : Math.Max(0f, Math.Min(deltaTime, duration - mPlayTime));
				mPlayTime += deltaTime;
				mEmissionLeft += emissionRate * emitTime;
				int count = (int)mEmissionLeft;
				mEmissionLeft -= count;
				// Spread over the emitting part of the step, each aged by the time since it left.
				for (int i = 0; i < count; i++)
				{
					AddParticles(1, deltaTime - emitTime * (i + 1) / count);
				}
				if (!loop && mPlayTime >= duration)
				{
					mEmitting = false;
				}
			}
			if (!mEmitting && mParticles.Count == 0)
			{
				mPlaying = false;
			}
		}

		// New particles, age seconds old (none if that is past their lifetime).
		private void AddParticles(int count, float age)
		{
			if (age >= startLifetime)
			{
				return;
			}
			bool world = simulationSpace == ParticleSystemSimulationSpace.World;
			Vector3 position = world ? transform.position : Vector3.zero;
			Vector3 velocity = (world ? transform.rotation * Vector3.forward : Vector3.forward) * startSpeed;
			Vector3 gravity = Physics.gravity * gravityModifier;
			for (int i = 0; i < count && mParticles.Count < maxParticles; i++)
			{
				Particle particle = new Particle();
				particle.position = position + velocity * age + gravity * (0.5f * age * age);
				particle.velocity = velocity + gravity * age;
				particle.color = startColor;
				particle.size = startSize;
				particle.startLifetime = startLifetime;
				particle.remainingLifetime = startLifetime - age;
				mParticles.Add(particle);
			}
		}
	}

	/// <summary>
	/// The engine's older particle component: its settings are kept.
	/// </summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minEmission = 50f;
		public float maxEmission = 50f;
	}
}
