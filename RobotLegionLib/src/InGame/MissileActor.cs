/*
 * Runs an enemy missile paired with a LockOnActor that marks where it will land. The lock-on is
 * created and released with the missile, added to and removed from the actor list with it, and
 * sent each state change the missile asks for. The missile moves 30 depth units per second, and
 * its flight time comes from the depth gap to the target ship. In ACTIVE and DAMAGING it checks
 * whether its landing point is within 72 units of the target ship. While damaging, that turns into
 * HIT, and otherwise it goes INACTIVE once a 0.25 s window after the impact time passes.
 */
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Asset;
using PrivaLix.Misc;
using PrivaLix.Spatial;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;
using System;

namespace RobotLegionLib.InGame {
	public class MissileActor : MissileBaseActor {
		private const float DEPTH_MOVE_SPEED_PER_SECOND = 30.0f;
		private const float DAMAGING_WINDOW_SECONDS = 0.25f;
		private const float DANGER_RADIUS = 72.0f;
		
		private LockOnActor _lockOnActor;
		
		public MissileActor(AssetPackage assetPackage, Pool<PlayfieldSpriteActor> owningPool,
		                    TrailGenerator trailGenerator, Pool<PlayfieldSpriteActor> explosionPool)
			: base(assetPackage, owningPool, trailGenerator, explosionPool) {
		}
		
		public override void OnCreateByPool() {
			base.OnCreateByPool();
			_lockOnActor = new LockOnActor(_assetPackage, this);
			// The lock-on gets its sprite and behavior here, once per pooled missile.
			_lockOnActor.OnCreateByPool();
		}
		
		public override void OnReleaseByPool() {
			_lockOnActor.OnReleaseByPool();
			// Setting the lock-on to null tells OnRemoveFromActorList to skip it after release.
			_lockOnActor = null;
			
			base.OnReleaseByPool();
		}
		
		public override void OnAddToActorList() {
			// The lock-on joins the same actor list as the missile, ahead of the missile itself.
			OwningList.AddActor(_lockOnActor);
			base.OnAddToActorList();
		}
		
		public override void OnRemoveFromActorList() {
			if (_lockOnActor != null) {
				_lockOnActor.OwningList.RemoveActor(_lockOnActor);
			}
			base.OnRemoveFromActorList();
		}
		
		public override void FireAtPosition(Vector2 launchPosition, float launchDepth, ShipActor targetShip, Vector2 position) {
			base.FireAtPosition(launchPosition, launchDepth, targetShip, position);
			// _endPosition is set by the base call, so this line has to run after it.
			_lockOnActor.Position = _endPosition;
		}

		protected override void RequestMissileStateChange(ActorState newState) {
			// The lock-on changes state together with the missile, which shows or hides the
			// marker.
			_lockOnActor.RequestStateChange(newState);
			base.RequestMissileStateChange(newState);
		}
		
		protected override float CalculateTimeToImpact() {
			// Depth gap between the missile and its target ship.
			float depthDifference = Math.Abs(this.Depth - _targetShip.Depth);
			// The missile's fixed depth speed is compared with the target ship's depth speed.
			float relativeDepthSpeed = Math.Abs(_targetShip.DepthMovePerSecond() - DEPTH_MOVE_SPEED_PER_SECOND);
			// Time to close the depth gap at the relative speed; e.g. a gap of 60 at relative
			// speed 20 gives 3 s. Equal speeds never close it, so the base flight time is used.
			if (relativeDepthSpeed == 0.0f)
				return base.CalculateTimeToImpact();
			return depthDifference / relativeDepthSpeed;
		}
		
		public override void Update(float deltaSeconds) {
			base.Update(deltaSeconds);
			this.Depth += DEPTH_MOVE_SPEED_PER_SECOND * deltaSeconds;
		}
		
		protected override void Update_ACTIVE(float deltaSeconds) {
			UpdateDangerState();
			base.Update_ACTIVE(deltaSeconds);
		}
		
		protected override void Update_DAMAGING(float deltaSeconds) {
			UpdateDangerState();
			
			// A landing point near the ship during the damage window counts as a hit; otherwise
			// the missile gives up 0.25 s after the expected impact.
			if (_lockOnActor.IsDanger) {
				RequestMissileStateChange(HIT);
			} else if (_impactTimer > _timeToImpact + DAMAGING_WINDOW_SECONDS) {
				RequestMissileStateChange(INACTIVE);
			}
		}

		private void UpdateDangerState() {
			// Distance from the landing point to the target ship's position, compared with the
			// 72-unit danger radius.
			Vector2 diff = (_endPosition - _targetShip.Position);
			_lockOnActor.IsDanger = diff.Length() < DANGER_RADIUS;
		}
	}
}
