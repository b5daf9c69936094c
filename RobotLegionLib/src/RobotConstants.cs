/*
 * Shared constants: the level count, input action names, scene and deployment scene-set names,
 * sprite layer depths, collision bits and two resource settings. Every member is const, so its
 * value is compiled into the code that uses it, and a change needs dependent assemblies rebuilt.
 */
using Microsoft.Xna.Framework;

namespace RobotLegionLib
{
    public static class RobotConstants
    {
        public const int LEVEL_COUNT = 18;

        // main input
        public const string INPUT_MOVEMENT = "Movement";
        public const string INPUT_AIMING = "Aiming";
        public const string INPUT_MENU_SELECT_LEFT = "MenuSelectLeft";
        public const string INPUT_MENU_SELECT_RIGHT = "MenuSelectRight";
        public const string INPUT_MENU_SELECT_UP = "MenuSelectUp";
        public const string INPUT_MENU_SELECT_DOWN = "MenuSelectDown";
        public const string INPUT_MENU_CONFIRM = "MenuConfirm";
        public const string INPUT_MENU_CANCEL = "MenuCancel";
        /// <summary>
        /// Constant name and text differ here: INPUT_PURCHASE holds "MenuPurchase".
        /// </summary>
        public const string INPUT_PURCHASE = "MenuPurchase";
        public const string INPUT_PAUSE = "Pause";

        // scene names
        public const string SCENE_GLOBAL = "Global";
        /// <summary>
        /// Scene identifiers are plain strings, so any two constants with equal text name the same
        /// scene to a string comparison.
        /// </summary>
        public const string SCENE_LOGO = "Logo";
        public const string SCENE_TITLE = "Title";
        public const string SCENE_TITLE_MENU = "TitleMenu";
        public const string SCENE_OPTION_MENU = "OptionMenu";
        public const string SCENE_CREDITS_MENU = "CreditsMenu";
        public const string SCENE_MAIN_MENU = "MainMenu";
        public const string SCENE_LEVEL_SELECT = "LevelSelect";
        public const string SCENE_UPGRADES = "Upgrades";
        public const string SCENE_ACHIEVEMENTS = "Achievements";
        public const string SCENE_LEVEL_INTRO = "LevelIntro";
        public const string SCENE_TUTORIAL = "Tutorial";
        public const string SCENE_INGAME = "InGame";
        public const string SCENE_PAUSE = "Pause";
        public const string SCENE_VICTORY = "Victory";
        public const string SCENE_ENDGAME = "EndGame";
        public const string SCENE_LOSE = "Lose";
        public const string SCENE_EXIT = "Exit";
        public const string SCENE_NEXT_LEVEL = "NextLevel";
        public const string SCENE_RETRY_LEVEL = "RetryLevel";
        public const string SCENE_CONFIRM_EXIT = "ConfirmExit";
        public const string SCENE_CONFIRM_NEW_GAME = "ConfirmNewGame";
        public const string SCENE_CONFIRM_EXIT_STAGE = "ConfirmExitStage";
        public const string SCENE_CONFIRM_GOTO_TITLE = "ConfirmGotoTitle";
        public const string SCENE_CONFIRM_CANCEL_OPTIONS = "ConfirmCancelOptions";
        public const string SCENE_CONFIRM_PURCHASE_GAME = "ConfirmPurchaseGame";
        public const string SCENE_CONFIRM_ERROR = "ConfirmError";
        
        // deployment scene names
        public const string SCENE_SET_STARTUP = "Startup";
        /// <summary>
        /// Deployment set names mostly repeat the SCENE_ strings exactly. Startup replaces Global,
        /// and UpgradesInGame and AchievementsInGame have no SCENE_ counterpart.
        /// </summary>
        public const string SCENE_SET_LOGO = "Logo";
        public const string SCENE_SET_TITLE = "Title";
        public const string SCENE_SET_TITLE_MENU = "TitleMenu";
        public const string SCENE_SET_OPTION_MENU = "OptionMenu";
        public const string SCENE_SET_CREDITS_MENU = "CreditsMenu";
        public const string SCENE_SET_MAIN_MENU = "MainMenu";
        public const string SCENE_SET_LEVEL_SELECT = "LevelSelect";
        public const string SCENE_SET_UPGRADES = "Upgrades";
        public const string SCENE_SET_UPGRADES_INGAME = "UpgradesInGame";
        public const string SCENE_SET_ACHIEVEMENTS = "Achievements";
        public const string SCENE_SET_ACHIEVEMENTS_INGAME = "AchievementsInGame";
        public const string SCENE_SET_LEVEL_INTRO = "LevelIntro";
        public const string SCENE_SET_TUTORIAL = "Tutorial";
        public const string SCENE_SET_INGAME = "InGame";
        public const string SCENE_SET_PAUSE = "Pause";
        public const string SCENE_SET_VICTORY = "Victory";
        public const string SCENE_SET_ENDGAME = "EndGame";
        public const string SCENE_SET_LOSE = "Lose";
        public const string SCENE_SET_EXIT = "Exit";
        public const string SCENE_SET_NEXT_LEVEL = "NextLevel";
        public const string SCENE_SET_RETRY_LEVEL = "RetryLevel";
        public const string SCENE_SET_CONFIRM_EXIT = "ConfirmExit";
        public const string SCENE_SET_CONFIRM_NEW_GAME = "ConfirmNewGame";
        public const string SCENE_SET_CONFIRM_EXIT_STAGE = "ConfirmExitStage";
        public const string SCENE_SET_CONFIRM_GOTO_TITLE = "ConfirmGotoTitle";
        public const string SCENE_SET_CONFIRM_CANCEL_OPTIONS = "ConfirmCancelOptions";
        public const string SCENE_SET_CONFIRM_PURCHASE_GAME = "ConfirmPurchaseGame";
        public const string SCENE_SET_CONFIRM_ERROR = "ConfirmError";

        // depths
        public const float MENU_BG_DARK_DEPTH = 0.96f;
        /// <summary>
        /// Menu depths fall in XNA SpriteBatch's 0–1 layer range and strictly decrease in
        /// declaration order, from 0.96 for the dark backdrop down to 0.05 for achievement frame
        /// items.
        /// </summary>
        public const float MENU_BG_DEPTH = 0.95f;
        public const float MENU_BG_SCANLINE_DEPTH = 0.94f;

        public const float MENU_FRAME_DEPTH = 0.6f;
        public const float MENU_ITEM_DEPTH = 0.55f;
        public const float MENU_ITEM_TEXT_DEPTH = 0.5f;
        public const float MENU_GUIDE_DEPTH = 0.4f;
        public const float MENU_GUIDE_BUTTON_DEPTH = 0.35f;
        public const float FADER_QUAD_DEPTH = 0.15f;

        public const float ACHIEVEMENT_FRAME_DEPTH = 0.1f;
        public const float ACHIEVEMENT_FRAME_ITEM_DEPTH = 0.05f;

        /// <summary>
        /// From BACKGROUND_DEPTH at 1.0 down to FIELD_EDGE_DEPTH at 0.1, the in-game values
        /// strictly decrease in declaration order, so a new layer needs a value between its
        /// neighbours.
        /// </summary>
        public const float BACKGROUND_DEPTH = 1.0f;
        public const float PUDDLE_DEPTH = 0.9f;
        public const float MINE_DEPTH = 0.875f;
        public const float CASH_DEPTH = 0.75f;
        public const float ENEMY_ROBOT_LEG_DEPTH = 0.65f;
        public const float ENEMY_ROBOT_BODY_DEPTH = 0.6f;
        public const float ENEMY_ROBOT_SWORD_DEPTH = 0.575f;
        public const float ENEMY_ROBOT_SHIELD_DEPTH = 0.55f;
        /// <summary>
        /// Boss layers, 0.54 to 0.52, fit between enemy shields (0.55) and enemy bullets (0.45).
        /// </summary>
        public const float BOSS_ROBOT_LEG_DEPTH = 0.54f;
        public const float ENEMY_BOSS_SHIELD_DEPTH = 0.53f;
        public const float BOSS_ROBOT_BODY_DEPTH = 0.52f;
        public const float ENEMY_BULLET_DEPTH = 0.45f;
        public const float HERO_BULLET_DEPTH = 0.4f;
        public const float HERO_ROBOT_LEG_DEPTH = 0.35f;
        public const float HERO_ROBOT_BODY_DEPTH = 0.3f;
        public const float EXPLOSION_DEPTH = 0.2f;
        public const float SPARK_DEPTH = 0.15f;
        public const float FIELD_EDGE_DEPTH = 0.1f;
        /// <summary>
        /// The HUD values break the descending run: 0.8 lies between mines (0.875) and cash (0.75),
        /// and INGAME_HUD_DEPTH equals ENEMY_BULLET_DEPTH at 0.45, so depth alone does not fix
        /// their order.
        /// </summary>
        public const float WOUNDING_HUD_DEPTH = 0.8f;
        public const float INGAME_HUD_BG_DEPTH = 0.5f;
        public const float INGAME_HUD_DEPTH = 0.45f;

        // collision
        public const int BULLET_COLLISION_GROUP = -1;
        /// <summary>
        /// Each category is a distinct single bit, from 0x0001 up to 0x0080, so categories can be
        /// combined with bitwise OR; eight of the ushort's sixteen bits are in use.
        /// </summary>
        public const ushort DEFAULT_COLLISION_CATEGORY = 0x0001;
        public const ushort HERO_COLLISION_CATEGORY = 0x0002;
        public const ushort ENEMY_COLLISION_CATEGORY = 0x0004;
        public const ushort HERO_BULLET_COLLISION_CATEGORY = 0x0008;
        public const ushort ENEMY_BULLET_COLLISION_CATEGORY = 0x0010;
        public const ushort CASH_COLLISION_CATEGORY = 0x0020;
        public const ushort PUDDLE_COLLISION_CATEGORY = 0x0040;
        public const ushort MINE_COLLISION_CATEGORY = 0x0080;
        /// <summary>
        /// Each bullet kind's mask holds only the opposing side's category: hero bullets list
        /// enemies, and enemy bullets list the hero.
        /// </summary>
        public const ushort HERO_BULLET_COLLISION_MASK = ENEMY_COLLISION_CATEGORY;
        public const ushort ENEMY_BULLET_COLLISION_MASK = HERO_COLLISION_CATEGORY;

        // resources
        public const string MENU_MOVIE = "Video/135_HD_Background5_02";
        public const int UPGRADE_PRICE_DIGIT_COUNT = 6;
    }
}
