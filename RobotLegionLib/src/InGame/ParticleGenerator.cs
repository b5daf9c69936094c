/*
 * Keeps a fixed set of particle sprites, created once in Initialize, and moves them between four
 * lists: pending (free), new-live this frame, live, and dead this frame. GetNextParticle takes a
 * pending particle. StartUpdate folds newly spawned particles into the live list and returns dead
 * ones to pending after removing their sprites. Update ages live particles and marks expired ones.
 * Deferring every list move to StartUpdate keeps the live list unchanged while Update iterates it.
 * Subclasses supply the particle type and may change the count, depth and target sprite index.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;

namespace RobotLegionLib.InGame
{
    public abstract class ParticleGenerator<T> where T : ParticleInfo
    {
        private List<T> _pendingParticles;
        private List<T> _liveParticles;
        private List<T> _deadParticlesThisFrame;
        private List<T> _newLiveParticlesThisFrame;

        /// <summary>
        /// Must run before any other method, since it creates the lists. Every particle shares one
        /// texture region, is centred by the 0.5 origin and starts pending, outside any index.
        /// </summary>
        public void Initialize(string sparkTextureName)
        {
            TextureRegion sparkTexRegion = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(sparkTextureName);
            SpatialIndex targetSpatialIndex = GetTargetSpatialIndex();

            {
                float particleDepth = GetParticleDepth();

                // Each list is sized to the full particle count so none has to grow.
                _pendingParticles = new List<T>(InitialParticleCount());
                _liveParticles = new List<T>(InitialParticleCount());
                _deadParticlesThisFrame = new List<T>(InitialParticleCount());
                _newLiveParticlesThisFrame = new List<T>(InitialParticleCount());

                for (int particleIndex = 0; particleIndex < InitialParticleCount(); ++particleIndex)
                {
                    SpriteRenderingData sprite = new SpriteRenderingData(SpatialItemType.GENERIC, sparkTexRegion.Texture, sparkTexRegion.SourceRect,
                        Vector2.Zero, 0.0f, new Vector2(0.5f, 0.5f), Vector2.One, Color.White, particleDepth);

                    _pendingParticles.Add(InstantiateParticle(sprite, targetSpatialIndex));
                }
            }
        }

        protected abstract T InstantiateParticle(SpriteRenderingData sprite, SpatialIndex targetSpatialIndex);

        protected virtual int InitialParticleCount()
        {
            return 256;
        }

        protected virtual float GetParticleDepth()
        {
            return 0.15f;
        }

        protected virtual SpatialIndex GetTargetSpatialIndex()
        {
            return BriririoEngineComponent.Instance.AdditiveSpriteIndex;
        }

        /// <summary>
        /// Removes the sprites of live, pending and newly spawned particles from their index.
        /// Particles marked dead this frame are still in the live list, so they are covered too.
        /// </summary>
        public void Cleanup()
        {
            foreach (T particle in _liveParticles)
            {
                particle.Deactivate();
            }
            foreach (T particle in _pendingParticles)
            {
                particle.Deactivate();
            }
            foreach (T particle in _newLiveParticlesThisFrame)
            {
                particle.Deactivate();
            }
        }

        /// <summary>
        /// Dead particles leave the live list, get their sprites removed and become pending again;
        /// then particles handed out since the last call join the live list. A particle spawned now
        /// is first aged on the next Update. A StartUpdate belongs between two Updates, since
        /// Update keeps adding an expired particle to the dead list until it is moved here.
        /// </summary>
        public void StartUpdate(float deltaSeconds)
        {
            foreach (T particle in _deadParticlesThisFrame)
            {
                particle.Deactivate();
                _liveParticles.Remove(particle);
                _pendingParticles.Add(particle);
            }
            _deadParticlesThisFrame.Clear();

            foreach (T particle in _newLiveParticlesThisFrame)
            {
                _liveParticles.Add(particle);
            }
            _newLiveParticlesThisFrame.Clear();
        }

        public void Update(float deltaSeconds)
        {
            // update all live particles
            foreach (T particle in _liveParticles)
            {
                particle.Update(deltaSeconds);

                // ParticleInfo.Update clamps lifetime at zero, so <= catches every expired
                // particle. It stays in the live list until the next StartUpdate.
                if (particle.Lifetime <= 0.0f)
                {
                    _deadParticlesThisFrame.Add(particle);
                }    
            }
        }

        /// <summary>
        /// Returns the first pending particle, or null when all are in use, so callers must check.
        /// The particle is only queued here; the caller activates it.
        /// </summary>
        protected T GetNextParticle()
        {
            T result = default(T);
            if (_pendingParticles.Count > 0)
            {
                result = _pendingParticles[0];
                _newLiveParticlesThisFrame.Add(result);
                _pendingParticles.Remove(result);
            }
            return result;
        }
    }
}
