/*
 * Draws the far background and a scrolling field of cloud bars. Initialize scales a random
 * background texture to 2560×1600 and spawns seven bars at each depth step. Each Update wraps bars
 * that fall behind the playfield's base depth and fades them by distance. CycleBG swaps only the
 * texture, and Cleanup removes every sprite and actor that Initialize added.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using PrivaLix;
using PrivaLix.Sprite;
using PrivaLix.Misc;

namespace RobotLegionLib.InGame
{
	public class PlayfieldBG
	{
		const int DESIRED_REAR_BG_WIDTH = 2560;
		const int DESIRED_REAR_BG_HEIGHT = 1600;

		const float CLOUD_BAR_Y = 1200.0f;
		const float CLOUD_BAR_DEPTH_INTERVAL = 4.0f;
		/// <summary>
		/// Used both as the first spawn depth and as the distance a bar jumps back when it wraps.
		/// </summary>
		const float CLOUD_BAR_START_DEPTH = 125.0f;
		const float CLOUD_BAR_FADE_END_DEPTH = 100.0f;
		const float CLOUD_BAR_SCALE = 4.0f;
		const float CLOUD_BAR_BASE_X = 500.0f;

		SpriteRenderingData _rearBackgroundSprite;

		Pool<PlayfieldSpriteActor> _cloudBarPool;
		List<PlayfieldSpriteActor> _activeCloudBars;

		public PlayfieldBG()
		{
		}
		
		public void Initialize()
		{
			TextureRegion bgTextureRegion = this.GetNewBGTexture();
			// A 1280×800 texture, for example, gets a scale of (2, 2).
			Vector2 scale = new Vector2((float)DESIRED_REAR_BG_WIDTH / (float)bgTextureRegion.Texture.Width, (float)DESIRED_REAR_BG_HEIGHT / (float)bgTextureRegion.Texture.Height);
			_rearBackgroundSprite = SpriteRenderingData.Create(
				PrivaLix.Spatial.SpatialItemType.Position,
				bgTextureRegion,
				Vector2.Zero,
				scale,
				1.0f
			);
			BriririoEngineComponent.Instance.SpriteIndex.AddItem(_rearBackgroundSprite);

			_cloudBarPool = new Pool<PlayfieldSpriteActor>(PoolCreateCloudBarActor);
			_cloudBarPool.Preallocate(256);
			_activeCloudBars = new List<PlayfieldSpriteActor>(256);

			// Depths run 125, 121, … down to 5, which is 31 steps. At seven bars each that makes
			// 217 bars, within the 256 preallocated.
			for (float depth = CLOUD_BAR_START_DEPTH; depth > CLOUD_BAR_DEPTH_INTERVAL; depth -= CLOUD_BAR_DEPTH_INTERVAL)
			{
				this.SpawnCloudBar(-6000.0f, depth);
				this.SpawnCloudBar(-4000.0f, depth);
				this.SpawnCloudBar(-2000.0f, depth);
				this.SpawnCloudBar(0.0f, depth);
				this.SpawnCloudBar(2000.0f, depth);
				this.SpawnCloudBar(4000.0f, depth);
				this.SpawnCloudBar(6000.0f, depth);
			}
		}

		public void CycleBG()
		{
			TextureRegion bgTextureRegion = this.GetNewBGTexture();
			_rearBackgroundSprite.SetTextureRegion(bgTextureRegion);
		}

		private TextureRegion GetNewBGTexture()
		{
			// Next(1, 4) returns 1 to 3, so one of three labels is chosen.
			int randomBG = ItanoGlobals.RNG.Next(1, 4);
			return BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("FarBG0" + randomBG);
		}

		private PlayfieldSpriteActor PoolCreateCloudBarActor(Pool<PlayfieldSpriteActor> owningPool)
		{
			PlayfieldSpriteActor cloudBar = new PlayfieldSpriteActor("CloudBar", 10, null, owningPool);
			SpriteRenderingData cloudBarSprite = SpriteRenderingData.Create(PrivaLix.Spatial.SpatialItemType.AABB, BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion("CloudBar"), Vector2.Zero, 1.0f, 1.0f);
			cloudBar.SetSpriteData(cloudBarSprite);
			cloudBar.Scale = new Vector2((float)CLOUD_BAR_SCALE, (float)CLOUD_BAR_SCALE);
			return cloudBar;
		}

		public void Cleanup()
		{
			// Undoes both registrations made in SpawnCloudBar for each bar.
			foreach (PlayfieldSpriteActor cloudBar in _activeCloudBars)
			{
				BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(cloudBar.SpriteData);
				ItanoGlobals.InGameMain.ActorList.RemoveActor(cloudBar);
			}
			_activeCloudBars.Clear();

			BriririoEngineComponent.Instance.SpriteIndex.RemoveItem(_rearBackgroundSprite);
		}

		public void Update(float deltaSeconds)
		{
			this.UpdateCloudBars(deltaSeconds);
		}

		private void UpdateCloudBars(float deltaSeconds)
		{
			// Equals 1 / (100 / 4) = 0.04. A bar with dif ≤ 100 has full colour, at 112.5 it has
			// 0.5, and at 125 or more it is invisible. Wrapped bars, which land about 125 ahead,
			// therefore fade in as they approach.
			const float fadeRate = 1.0f / (CLOUD_BAR_FADE_END_DEPTH / CLOUD_BAR_DEPTH_INTERVAL);
			foreach (PlayfieldSpriteActor cloudBar in _activeCloudBars)
			{
				// Wrap the cloud bar around to the back once it's out of the playfield
				float dif = cloudBar.Depth - ItanoGlobals.InGameMain.Playfield.BaseDepth;
				if (dif < 0)
				{
					cloudBar.Depth += CLOUD_BAR_START_DEPTH;
					dif = cloudBar.Depth - ItanoGlobals.InGameMain.Playfield.BaseDepth;
				}

				// Fade the cloud bar out at the min depth based on how far we are from the max depth
				float fadeAmount = 1.0f - MathHelper.Clamp((dif - CLOUD_BAR_FADE_END_DEPTH) * fadeRate, 0.0f, 1.0f);
				cloudBar.SpriteData.SpriteColor = new Color(fadeAmount, fadeAmount, fadeAmount, fadeAmount);
			}
		}

		public void AdjustDepth(float depthAdjust)
		{
			for (int activeIdx = 0; activeIdx < _activeCloudBars.Count; activeIdx++)
			{
				// Shifts each bar by depthAdjust − 125, so an argument of 125 leaves the depths
				// unchanged.
				_activeCloudBars[activeIdx].Depth += depthAdjust - CLOUD_BAR_START_DEPTH;
			}	
		}

		private void SpawnCloudBar(float x, float depth)
		{
			PlayfieldSpriteActor cloudBar = _cloudBarPool.GetFreeItem();
			// Jitter is ±50 on X (the fade depth constant is reused as the width) and ±150 around
			// Y 1200. Depth jitter is ±3 around the step.
			cloudBar.Position = new Vector2(x + (float)ItanoGlobals.RNG.NextDouble() * CLOUD_BAR_FADE_END_DEPTH - 0.5f * CLOUD_BAR_FADE_END_DEPTH, CLOUD_BAR_Y + (float)ItanoGlobals.RNG.NextDouble() * 300.0f - 150.0f);
			cloudBar.Depth = depth + (float)ItanoGlobals.RNG.NextDouble() * CLOUD_BAR_DEPTH_INTERVAL * 1.5f - CLOUD_BAR_DEPTH_INTERVAL * 0.75f;

			BriririoEngineComponent.Instance.SpriteIndex.AddItem(cloudBar.SpriteData);
			ItanoGlobals.InGameMain.ActorList.AddActor(cloudBar);

			_activeCloudBars.Add(cloudBar);
		}
	}
}
