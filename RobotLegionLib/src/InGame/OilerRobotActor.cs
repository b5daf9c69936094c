/*
 * Enemy robot that leaves oil puddles: while idle or walking it counts down a timer, and when it
 * runs out it takes a puddle from the shared pool, places it at its own position with a 2.5-second
 * lifetime and adds it to the actor list. Dying lays one last puddle lasting 8 seconds.
 */
using PrivaLix;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;

namespace RobotLegionLib.InGame
{
  internal class OilerRobotActor : EnemyRobotActor
  {
    private Pool<PuddleActor> _puddlePool;
    private float _puddleSpamTimer;

    public OilerRobotActor(PlayerRobotActor heroRobot, Pool<EnemyRobotActor> owningPool, EnemySpawner owningSpawner, EnemyType enemyType, AssetPackage assetPackage, Pool<ExplosionActor> explosionPool, Pool<CashActor> cashPool, SparkGenerator sparkGenerator, Pool<PuddleActor> puddlePool, SparkGenerator fizzleGenerator)
      : base(heroRobot, owningPool, owningSpawner, enemyType, assetPackage, explosionPool, cashPool, sparkGenerator, fizzleGenerator)
    {
      _puddlePool = puddlePool;
    }

    public override void OnAddToActorList()
    {
      base.OnAddToActorList();
      // The timer is restarted each time the robot enters the actor list; the first delay falls
      // between 5 and just under 6 seconds.
      _puddleSpamTimer = (float)RobotGlobals.RNG.NextDouble() + 5f;
    }

    protected override void Update_IDLE(float deltaSeconds)
    {
      base.Update_IDLE(deltaSeconds);
      UpdatePuddleLaying(deltaSeconds);
    }

    protected override void Update_WALKING(float deltaSeconds)
    {
      base.Update_WALKING(deltaSeconds);
      UpdatePuddleLaying(deltaSeconds);
    }

    private void UpdatePuddleLaying(float deltaSeconds)
    {
      _puddleSpamTimer -= deltaSeconds;
      if (_puddleSpamTimer > 0.0)
        return;
      SpawnPuddle(2.5f);
      // The next delay is a fresh 5 to 6 seconds; time the timer ran past zero is not carried
      // over.
      _puddleSpamTimer = (float)RobotGlobals.RNG.NextDouble() + 5f;
    }

    protected override void EnterState_DEAD()
    {
      base.EnterState_DEAD();
      SpawnPuddle(8f);
    }

    private void SpawnPuddle(float activeTime)
    {
      PuddleActor puddleActor = _puddlePool.GetFreeItem();
      puddleActor.Position = Position;
      puddleActor.HeroRobot = _heroRobot;
      puddleActor.ActiveSeconds = activeTime;
      RobotGlobals.InGameMain.ActorList.AddActor(puddleActor);
    }
  }
}
