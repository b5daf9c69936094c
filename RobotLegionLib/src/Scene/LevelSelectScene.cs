/*
 * Shows the level select menu: a 3-by-6 grid of 18 level buttons, and a side panel with the
 * selected level's name, victory grade, stored money and enemy list. Loading waits for the enemy
 * preview table. Activation then pre-renders every text texture the panel will need, so that
 * OnSelectionDelegate can swap textures by name. A level is unlocked once the one before it has
 * any victory, and locked levels are never added to the menu. Choosing a level fades the screen to
 * black, stores the 1-based level number and switches to the level intro. Back returns to the main
 * menu.
 */
#region Using Statements

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Menu;
using PrivaLix.Misc;
using PrivaLix.Sprite;

using RobotLegionLib.Sound;
using RobotLegionLib.Menu;
using RobotLegionLib.InGame;
#endregion

namespace RobotLegionLib.Scene {
	public class LevelSelectScene : MenuSceneBase {
		private const string COUNTER_DIGIT = "Digit";
		
		/// <summary>
		/// Text textures are looked up by their exact string. The padded victory strings must match
		/// character for character between pre-caching and StageVictoryToString.
		/// </summary>
		private const string VICTORY_NONE_TEXT = "  None  ";
		private const string VICTORY_NORMAL_TEXT = " Normal ";
		private const string VICTORY_PERFECT_TEXT = "Perfect";
		
		/// <summary>
		/// The enemy list wraps at this width. The list sprite is also shifted left by half of it
		/// so the wrapped text starts at the panel's left edge.
		/// </summary>
		private const float ENEMY_LIST_WIDTH = 325.0f;
		
		private EnemyPreviewTable _previewTable;
		
		private SpriteRenderingData _stageNameSprite;
		private SpriteRenderingData _stageVictorySprite;
		private SpriteRenderingData _enemyListSprite;
		private CounterSpriteActor _levelMoneyCounter;

		private SpriteFont _levelNameFont;
		private SpriteFont _detailBodyFont;

		public LevelSelectScene() {
			_hasDeactivationTransition = true;
		}
		
		protected override void StartLoading() {
			base.StartLoading();
			// The preview table arrives through a callback, and IsLoadingComplete keeps returning
			// false until it has been set.
			BriririoEngineComponent.Instance.ContentLoader.Load<AssetPackage>("Menu/LevelPreview", OnPreviewAssetsLoaded);
		}
		
		private void OnPreviewAssetsLoaded(string assetPath, AssetPackage assetPackage) {
			_previewTable = assetPackage.GetAsset<EnemyPreviewTable>("PreviewTable");
		}
		
		protected override bool IsLoadingComplete() {
			return base.IsLoadingComplete() && _previewTable != null;
		}

		protected override void OnActivated() {
			SoundSystem.Play(SoundDefs.music_menu);
			RobotGlobals.SetVideoFile("Video/135_HD_Background5_02");
			RobotGlobals.EnterMenus();
			
			Vector2 listCenterCoord = new Vector2(-190.0f, -10.0f);
			Vector2 sideCenterCoord = new Vector2(300.0f, -10.0f);
			
			_levelNameFont = RobotGlobals.FontCache.GetSpriteFont("Menu/SceneTitleFont");
			SpriteFont detailHeadingFont = RobotGlobals.FontCache.GetSpriteFont("Menu/LevelDetailHeadingFont");
			_detailBodyFont = RobotGlobals.FontCache.GetSpriteFont("Menu/LevelDetailBodyFont");
			
			// Every level name and enemy list is rendered up front so that OnSelectionDelegate can
			// fetch them with GetTextTextureName alone. GetEnemyList reads _previewTable here.
			CreateCounterTexture(_detailBodyFont, COUNTER_DIGIT);
			for(int i=0; i<18; i++) {
				CreateTextTexture(_levelNameFont, LevelNameString(i));
				CreateTextTexture(_detailBodyFont, GetEnemyList(i));
			}
			
			// let's pre-cache some common whatnot for stage detail 
			CreateTextTexture(_detailBodyFont, VICTORY_NONE_TEXT); 
			CreateTextTexture(_detailBodyFont, VICTORY_NORMAL_TEXT); 
			CreateTextTexture(_detailBodyFont, VICTORY_PERFECT_TEXT); 
			
			// background sprites
			CreateTextSprite(_levelNameFont, 
			                 "Level Select", 
			                 new Vector2(0.0f, -275.0f), 
			                 0.55f, 
			                 Color.White,
			                 Vector2.One);
			CreateFrameSprite("MenuFrame", 
			                  listCenterCoord, 
			                  new Vector2(582.0f, 480.0f), 
			                  0.6f);
			CreateFrameSprite("MenuFrame", 
			                  sideCenterCoord, 
			                  new Vector2(358.0f, 480.0f), 
			                  0.6f);
			
			// right menu content
			_stageNameSprite = CreateTextSprite(_levelNameFont, 
			                                    LevelNameString(0), 
			                                    sideCenterCoord + new Vector2(0.0f, -200.0f), 
			                                    0.55f, 
			                                    Color.White,
			                                    Vector2.One); 
			CreateTextSprite(detailHeadingFont, 
		                     "Victory", 
		                     sideCenterCoord + new Vector2(0.0f, -150.0f), 
		                     0.55f, 
		                     Color.White,
			                 Vector2.Zero);
			_stageVictorySprite = CreateTextSprite(_detailBodyFont, 
			                                       VICTORY_PERFECT_TEXT, 
			                                       sideCenterCoord + new Vector2(0.0f, -125.0f), 
			                                       0.55f, 
			                                       Color.White,
				                                   Vector2.Zero);
			CreateTextSprite(detailHeadingFont, 
		                     "Money", 
		                     sideCenterCoord + new Vector2(0.0f, -90.0f),  
		                     0.55f, 
		                     Color.White,
			                 Vector2.Zero);
			_levelMoneyCounter = CreateHudCounter("MoneyCounter", 
			                                      sideCenterCoord + new Vector2(0.0f, -65.0f), 
			                                      6, 
			                                      GetTextTextureName(_detailBodyFont, " "), 
			                                      COUNTER_DIGIT);
			_levelMoneyCounter.CounterAlignment = CounterSpriteAlignment.Center;
			
			CreateTextSprite(detailHeadingFont, 
		                     "Enemies", 
		                     sideCenterCoord + new Vector2(0.0f, -30.0f), 
		                     0.55f, 
		                     Color.White,
			                 Vector2.Zero); 
			// Index 99 is past the 18 levels, so GetEnemyList returns its fallback string. The
			// first selection replaces this texture.
			_enemyListSprite = CreateTextSprite(_detailBodyFont, 
			                                    GetEnemyList(99), 
			                                    sideCenterCoord + new Vector2(-ENEMY_LIST_WIDTH * 0.5f, -5.0f), 
			                                    0.55f, 
			                                    Color.White,
				                                Vector2.Zero);
			_enemyListSprite.NormalizedOrigin = new Vector2(0.0f, 0.5f); // left align for wrapping
			// Mounted sprites keep their own origin, so each one is left-aligned as well.
			for(int i=0; i<_enemyListSprite.MountCount; i++)
				_enemyListSprite.GetMount(i).Sprite.NormalizedOrigin = new Vector2(0.0f, 0.5f);
			
			// parameters for menu construction
			Vector2 listSize = new Vector2(120.0f, 48.0f);
			// Each cell takes 150 by 78 units. The top-left becomes (−190 − 225, −10 − 234) =
			// (−415, −244), and the first button sits at (−340, −204).
			Vector2 listOccupy = listSize + new Vector2(30.0f, 30.0f);
			Vector2 upperLeft = listCenterCoord - new Vector2(listOccupy.X * 3.0f * 0.5f, listOccupy.Y * 6.0f * 0.5f);
			
			CreateMenuActor("LevelMenu", 18); 
			_verticalMenu = false;
			_menuActor.SetShiftPivotIndex(3);
			
			// create 6 by 3
			for(int i=0; i<18; i++) {
				// completion of previous stage meaning unlock of stage
				bool levelUnlocked = (i == 0) || (RobotGlobals.SaveData.StageVictory[i - 1] != StageVictoryType.None);
				
				MenuItem levelItem = this.CreateButton(LevelNumberString(i), 
				                                       levelUnlocked ? Color.White : new Color(0.2f, 0.2f, 0.2f, 1.0f),
				                                       (i + 1).ToString(), 
				                                       upperLeft + new Vector2(75.0f, 40.0f), 
				                                       listSize, 
				                                       0.55f);
				MenuFrameSpriteActor levelButton = (MenuFrameSpriteActor)levelItem.DisplayActor; 
				levelButton.ButtonEnabled = levelUnlocked;
				levelButton.TextureBaseName = (levelUnlocked) ? "ButtonNormal" : "ButtonDisabled";
				
				// Locked buttons are still drawn greyed out but never join the menu, so they
				// cannot be selected.
				if(levelUnlocked)
					_menuActor.AddMenuItem(levelItem);
				
				upperLeft.X += listOccupy.X;
				// After every third button, X goes back to the left column and Y moves down one
				// row.
				if(i % 3 == 2) {
					upperLeft.X = listCenterCoord.X - listOccupy.X * 3.0f * 0.5f;
					upperLeft.Y += listOccupy.Y;
				}
			}
			
			RobotGlobals.SetScreenShader(ScreenShader.Standard);
			
			base.OnActivated();
		}
		
		protected override void OnDeactivated() {
			base.OnDeactivated();
		}
		
		/// <summary>
		/// The payload is the 1-based number set in CreateButton, such as "5". int.Parse throws a
		/// FormatException on anything that is not a number. Indexes into save data are 0-based.
		/// </summary>
		protected override void OnSelectionDelegate(MenuItem prevItem, MenuItem currItem) {
			int selectionNum = int.Parse(currItem.Payload);
			int selectionIndex = selectionNum - 1;
			
			// stage name
			TextureRegion newTexRegion = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(GetTextTextureName(_levelNameFont, LevelNameString(selectionNum - 1)));
			_stageNameSprite.SetTextureRegion(newTexRegion);
			// Mounted copies of each sprite get the same new texture so they stay in sync with it.
			for(int i=0; i<_stageNameSprite.MountCount; i++)
				_stageNameSprite.GetMount(i).Sprite.SetTextureRegion(newTexRegion);
			
			// victory
			newTexRegion = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(GetTextTextureName(_detailBodyFont, 
			                                                                                                   StageVictoryToString(RobotGlobals.SaveData.StageVictory[selectionIndex])));
			_stageVictorySprite.SetTextureRegion(newTexRegion);
			for(int i=0; i<_stageVictorySprite.MountCount; i++)
				_stageVictorySprite.GetMount(i).Sprite.SetTextureRegion(newTexRegion);
			
			// enemies
			newTexRegion = BriririoEngineComponent.Instance.TextureLibrary.GetTextureRegion(GetTextTextureName(_detailBodyFont, GetEnemyList(selectionIndex)));
			_enemyListSprite.SetTextureRegion(newTexRegion);
			for(int i=0; i<_enemyListSprite.MountCount; i++)
				_enemyListSprite.GetMount(i).Sprite.SetTextureRegion(newTexRegion);
			
			// The money counter was created with six digits.
			_levelMoneyCounter.SetValue(RobotGlobals.SaveData.StageMoney[selectionIndex]);
		}
		
		private string StageVictoryToString(StageVictoryType victoryType) {
			if(victoryType == StageVictoryType.Normal)
				return VICTORY_NORMAL_TEXT; 
			else if(victoryType == StageVictoryType.Perfect)
				return VICTORY_PERFECT_TEXT; 
			
			return VICTORY_NONE_TEXT; 
		}
		
		/// <summary>
		/// The enemy type names are joined with ", " and then wrapped to ENEMY_LIST_WIDTH. Indexes
		/// from 18 upward return the fallback string.
		/// </summary>
		private string GetEnemyList(int levelIndex) {
			if(levelIndex < 18) {
				string enemyList = ""; 
				for(int i=0; i<_previewTable.LevelEnemies[levelIndex].Count; i++) {
					if(i != 0)
						enemyList += ", ";
					enemyList += ((EnemyType)_previewTable.LevelEnemies[levelIndex][i]).ToString();
				}
				
				return StringUtil.WrapString(_detailBodyFont, enemyList, ENEMY_LIST_WIDTH);
			}
			
			return "Goof";
		}
		
		/// <summary>
		/// Deactivation finishes once the screen fader reaches its target alpha.
		/// </summary>
		protected override bool IsDeactivatingDone(float deltaSeconds) {
			return !RobotGlobals.GlobalScene.ScreenFader.IsTransitioning;
		}
		
		/// <summary>
		/// Only enabled buttons start the fade and the scene change. SelectedLevel receives the
		/// 1-based payload.
		/// </summary>
		protected override void OnDecisionDelegate(MenuItem chosenItem) {
			base.OnDecisionDelegate(chosenItem);
			if(((MenuFrameSpriteActor)chosenItem.DisplayActor).ButtonEnabled) {
				RobotGlobals.GlobalScene.ScreenFader.TargetAlpha = 1.0f;
				
				RobotGlobals.InGameMain.SelectedLevel = int.Parse(chosenItem.Payload);
				BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("LevelIntro");
			}
		}
		
		protected override bool OnBackButtonPressed() {
			base.OnBackButtonPressed();
			BriririoEngineComponent.Instance.SceneManager.SetCurrentSceneSet("MainMenu");
			return true;
		}

		/// <summary>
		/// Pads to two digits: index 0 gives "01" and index 9 gives "10". The result is both the
		/// button name and part of the level title.
		/// </summary>
		private string LevelNumberString(int index) {
			if(index < 9)
				return "0" + (index + 1).ToString();
			else
				return (index + 1).ToString();
		}
		
		private string LevelNameString(int index) {
			return "Level " + LevelNumberString(index);
		}
	}
}
