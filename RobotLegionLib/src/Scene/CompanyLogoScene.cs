#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

using PrivaLix.Sprite;
using PrivaLix.Spatial;
using PrivaLix;
using PrivaLix.Actor;
using Microsoft.Xna.Framework.Input;
using PrivaLix.Asset;
using PrivaLix.Scene;
using PrivaLix.Debug;
using PrivaLix.Misc;
#endregion

namespace RobotLegionLib.Scene
{
	/// <summary>
	/// Scene that displays the company logo
	/// </summary>
	public class CompanyLogoScene : GameScene
	{
		AssetPackage _menuAssets = null;
		float _activationCounter = 0.0f;
		SpriteRenderingData _logoSprite = null;

		/// <summary>
		/// CompanyLogoScene
		/// The constructor
		/// </summary>
		public CompanyLogoScene()
		{
			// With both transitions on, activation and deactivation wait on the IsActivatingDone
			// and IsDeactivatingDone fader checks below.
			_hasActivationTransition = true;
			_hasDeactivationTransition = true;
		}

		#region Caching
		//Load related
		protected override void StartLoading()
		{
			//Kick off asyncronous loading stuff of any assets
			BriririoEngineComponent.Instance.ContentLoader.Load<AssetPackage>("Menu/LogoAssets", OnSceneAssetsLoaded);
		}

		/// <summary>
		/// Texture regions are registered before _menuAssets is set. IsLoadingComplete keys on that
		/// field, so the textures are already queued once it reads non-null.
		/// </summary>
		private void OnSceneAssetsLoaded(string assetPath, AssetPackage assetPackage)
		{//When completed, take out some data
			List<TextureRegion> textureRegions = assetPackage.GetAsset<List<TextureRegion>>("LogoTextures");
			BriririoEngineComponent.Instance.TextureLibrary.AddTextureRegionList(textureRegions);

			//After load take out the data we want and stash on class
			_menuAssets = assetPackage;
		}

		/// <summary>
		/// Loading is complete only when the package has arrived and the texture library has
		/// nothing left loading.
		/// </summary>
		protected override bool IsLoadingComplete()
		{//Check the texture library for the progress on textures
			return (_menuAssets != null && !BriririoEngineComponent.Instance.TextureLibrary.IsLoadingTextures());
		}

		protected override void StartUnloading()
		{
			_menuAssets = null;
		}
		
		protected override bool IsUnloadingComplete()
		{//This is pretty much always true in this context
			return true;
		}
		#endregion

		protected override void OnActivated()
		{
            BriririoEngineComponent.Instance.TextureLibrary.ClearTextureLoadingCache();
            base.OnActivated();

			// This reference is kept so that OnDeactivated can remove the logo from the HUD index.
			_logoSprite = RobotGlobals.CreateHudSprite(SpatialItemType.Static, "CompanyLogo", Vector2.Zero, 0.5f);

			// Resetting the counter means every activation holds the logo for the full 3 seconds.
			_activationCounter = 0.0f;
            Sound.SoundSystem.Play(Sound.SoundDefs.music_wind);

			RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 0.0f;
		}

        private void StartInGameTextureCache()
        {
            //Kick off asyncronous loading stuff of any assets
            BriririoEngineComponent.Instance.ContentLoader.Load<AssetPackage>("InGame/InGameAssets", OnInGameAssetLoad);
        }

        /// <summary>
        /// Only the texture regions are registered, and the package itself is not kept.
        /// </summary>
        private void OnInGameAssetLoad(string assetPath, AssetPackage assetPackage)
        {//When completed, take out some data
            List<TextureRegion> textureRegions = assetPackage.GetAsset<List<TextureRegion>>("InGameTextures");
            BriririoEngineComponent.Instance.TextureLibrary.AddTextureRegionList(textureRegions);
        }

		protected override bool IsActivatingDone(float deltaSeconds)
		{//Transition checks
			bool result = !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;

            // The in-game package starts loading once the fade-in has finished, while the logo is
            // still on screen.
            if (result)
            {
                StartInGameTextureCache();
            }

			return result;
		}

		protected override void OnDeactivated()
		{
			BriririoEngineComponent.Instance.HudSpriteIndex.RemoveItem(_logoSprite);
			base.OnDeactivated();
		}

		protected override bool IsDeactivatingDone(float deltaSeconds)
		{//Transition checks
			bool result = !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
			return result;
		}

		protected override void UpdateActivated(float deltaSeconds)
		{//This function is for updating the scene once its activated
			_activationCounter += deltaSeconds;

			// After 3 seconds the scene fades out and switches to Title. Deactivation then waits
			// for that fade to finish.
			if (_activationCounter > 3.0f)
			{
				RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1.0f;
				BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("Title");
			}
		}
	}
}
