/*
 * Holds particles in two lists chosen by each particle's IsAdditive flag, so each group can be
 * drawn under its own blend state. Add and Remove lock only the list they change, and Count adds
 * the sizes of the two lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace PrireBex.Effects.Particles
{
	/// <summary>
	/// Particle List which allows for the submission of many different particles, particle templates and multiple emitters.
	/// </summary>
	public class ParticleList
	{
		// If particles use additive blending, they have to be separate because when they're drawn blending changes.
		public List<Particle> NormalParticles;
		public List<Particle> AdditiveParticles;

		/// <summary>
		/// Gets the number of particles in the current list.
		/// </summary>
		public int Count
		{
			get { return NormalParticles.Count + AdditiveParticles.Count; }
		}

		public ParticleList()
		{
			NormalParticles = new List<Particle>();
			AdditiveParticles = new List<Particle>();
		}

		/// <summary>
		/// Adds the specified particle to the list.
		/// </summary>
		public void Add(Particle p)
		{
			// Null is rejected up front because the next line reads IsAdditive to choose a list.
			if(p == null) throw new Exception("Cannot add a null particle to the list!");
			if(p.IsAdditive)
				lock(AdditiveParticles) AdditiveParticles.Add(p);
			else
				lock(NormalParticles) NormalParticles.Add(p);
		}
		/// <summary>
		/// Removes the specified particle from the list.
		/// </summary>
		public void Remove(Particle p)
		{
			// The list is chosen from the particle's current IsAdditive value. A particle whose
			// flag changed after Add is looked for in the other list and stays where it is.
			if(p.IsAdditive)
				lock(AdditiveParticles) AdditiveParticles.Remove(p);
			else
				lock(NormalParticles) NormalParticles.Remove(p);
		}
	}
}
