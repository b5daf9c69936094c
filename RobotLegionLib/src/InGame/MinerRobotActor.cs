/*
 * Enemy robot that adds mine laying to the base enemy behaviour while it is idle or walking. A
 * countdown restarts at 1.45 seconds each time the robot enters the actor list. When the countdown
 * reaches zero, a mine is taken from the shared pool, placed at the robot's position, given the
 * hero robot and added to the in-game actor list, and the countdown is rolled again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrivaLix.Actor;
using PrivaLix.Misc;
using PrivaLix.Asset;
using PrivaLix.Spatial;

namespace RobotLegionLib.InGame
{
    class MinerRobotActor : EnemyRobotActor
    {
        #region Members

        // Pool of mines that this robot can spawn
        private Pool<MineActor> _minePool;

        // The amount of time that it takes for this robot to spawn a mine
        private float _mineSpamTimer;

        #endregion // Members

        #region Constructor

        public MinerRobotActor(PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, Pool<MineActor> minePool, SparkGenerator fizzleGenerator)
            : base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator)
        {
            _minePool = minePool;
        }

        #endregion // Constructor

        #region ActorBase Implementation

        public override void OnAddToActorList()
        {
            base.OnAddToActorList();
            _mineSpamTimer = 1.45f;
        }

        protected override void Update_IDLE(float deltaSeconds)
        {
            base.Update_IDLE(deltaSeconds);
            UpdateMineLaying(deltaSeconds);
        }

        protected override void Update_WALKING(float deltaSeconds)
        {
            base.Update_WALKING(deltaSeconds);
            UpdateMineLaying(deltaSeconds);
        }

        private void UpdateMineLaying(float deltaSeconds)
        {
            _mineSpamTimer -= deltaSeconds;
            if (_mineSpamTimer <=0)
            {
                MineActor newMine = _minePool.GetFreeItem();
                newMine.Position = Position;
                newMine.HeroRobot = _heroRobot;
                RobotGlobals.InGameMain.ActorList.AddActor(newMine);

                // NextDouble lies in [0, 1), so the next mine comes 3.5 to just under 6.5 seconds
                // later; any overshoot below zero is discarded rather than carried over.
                _mineSpamTimer = (float)RobotGlobals.RNG.NextDouble()*3.0f + 3.5f;
            }
        }

        #endregion // ActorBase Implementation
    }
}
