/*
 * Runs each time the pool creates a hero bullet. It sets the bullet's damage from the saved Damage
 * upgrade level, gives it a fixed draw depth, and sets the collision bits that decide what the
 * bullet can hit.
 */
#region Using Statements
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Sprite;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using Microsoft.Xna.Framework;
using RobotLegionLib.Sound;
#endregion

namespace RobotLegionLib.InGame {
    public class HeroBulletActor : BulletActor {
        public HeroBulletActor(Pool<BulletActor> owningPool, string assetNameBase, AssetPackage assetPackage, SparkGenerator fizzleGenerator) : base(owningPool, assetNameBase, assetPackage, fizzleGenerator) {
        }
        
        public override void OnCreateByPool() {
            base.OnCreateByPool();
            
            // Levels 0 to 4 give 50 to 150 damage in steps of 25. Any other level falls through
            // the switch and keeps whatever damage the base class set.
            int bulletDamageLevel = RobotGlobals.SaveData.GetUpgrades()[(int)UpgradeType.Damage].Level;
            switch(bulletDamageLevel) {
            case 0:
                _bulletParameter.Damage = 050;
                break;
            case 1:
                _bulletParameter.Damage = 075;
                break;
            case 2:
                _bulletParameter.Damage = 100;
                break;
            case 3:
                _bulletParameter.Damage = 125;
                break;
            case 4:
                _bulletParameter.Damage = 150;
                break;
            }
        }
        
        protected override float GetRenderDepth() {
            return 0.4f;
        }
        
        /// <summary>
        /// 0x0008 is the category bit this bullet's fixtures carry.
        /// </summary>
        protected override ushort GetCollisionCategory() {
            return 0x0008;
        }
        
        /// <summary>
        /// The mask lets the bullet collide only with fixtures in category 0x0004. The player robot
        /// uses category 0x0002 (0x0004 &amp; 0x0002 = 0), so hero bullets pass through the hero.
        /// </summary>
        protected override ushort GetCollisionMask() {
            return 0x0004;
        }
    }
}
