/*
 * Turns each registered actor's playfield position, scale and depth into sprite values on screen,
 * using perspective. Each Update places the base depth 10 units behind the player ship, or at -10
 * with no ship. For each actor it then divides the viewer distance by the actor's depth from that
 * base, clamped to near..far. Position and size are scaled by that factor, the sprite gets a
 * normalized depth, and the sprite is hidden outside the near..far range.
 */
using System.Collections.Generic;
using PrivaLix;
using PrivaLix.Actor;
using PrivaLix.Sprite;
using Microsoft.Xna.Framework;

namespace RobotLegionLib.InGame {
	public class Playfield {
		private float _viewerDistance;
		private float _near;
		private float _far;
		private float _width;
		private float _height;
		private float _halfWidth;
		private float _halfHeight;
		private float _displayWidth;
		private float _displayHeight;
		private float _baseDepth;
		
		private List<PlayfieldSpriteActor> _playfieldActors;
		
		private PlayerShipActor _playerShip;
		
		public Playfield(float viewerDistance, float near, float far, 
		                 float width, float height, float displayWidth,
		                 float displayHeight) {
			// Room for 1024 actors is set aside up front.
			_playfieldActors = new List<PlayfieldSpriteActor>(1024);
			
			_viewerDistance = viewerDistance;
			_width = width;
			_height = height;
			_halfWidth = _width * 0.5f;
			_halfHeight = _height * 0.5f;
			_near = near;
			_far = far;
			_displayWidth = displayWidth;
			_displayHeight = displayHeight;
			_baseDepth = 0.0f;
		}
		
		public PlayerShipActor PlayerShip {
			get {return _playerShip;}
			set {_playerShip = value;}
		}
		
		public float BaseDepth {
			get {return _baseDepth;}
			set {_baseDepth = value;}
		}
		
		public float Near {
			get {return _near;}
		}
		
		public float Far {
			get {return _far;}
		}
		
		public float Width {
			get {return _width;}
		}
		
		public float Height {
			get {return _height;}
		}
		
		public float DisplayWidth {
			get {return _displayWidth;}
		}
		
		public void Update(float deltaSeconds) {
			// All depths are measured from 10 units behind the player ship, so the view moves with
			// the player.
			_baseDepth = (_playerShip != null ? _playerShip.Depth : 0.0f) - 10.0f;
				
			foreach (PlayfieldSpriteActor playfieldSpriteActor in _playfieldActors) {
				UpdatePlayfieldSpriteData(playfieldSpriteActor);
			}
		}
			
		public void AddPlayfieldSprite(PlayfieldSpriteActor playfieldSprite) {
			_playfieldActors.Add(playfieldSprite);
		}
		
		public void RemovePlayfieldSprite(PlayfieldSpriteActor playfieldSprite) {
			_playfieldActors.Remove(playfieldSprite);
		}
		
		private void UpdatePlayfieldSpriteData(PlayfieldSpriteActor playfieldSpriteActor) {
			float correctedDepth = playfieldSpriteActor.Depth - _baseDepth;
				
			// Perspective factor; e.g. viewer distance 100 at depth 50 gives 2, so the sprite is
			// drawn twice as large and twice as far from centre.
			float viewerDistanceOverDepth = _viewerDistance /
				MathHelper.Clamp(correctedDepth, _near, _far);
			
			// Uses the Playfield held by ItanoGlobals.InGameMain; e.g. X 100 on a field 800 wide
			// shown 1280 wide with factor 2 gives 100 / 800 * 1280 * 2 = 320.
			playfieldSpriteActor.SpriteData.Position = ItanoGlobals.InGameMain.Playfield
				.ToScreenPos(playfieldSpriteActor.Position, viewerDistanceOverDepth) +
				playfieldSpriteActor.PositionAdjust;
			
			playfieldSpriteActor.SpriteData.Scale = ItanoGlobals.InGameMain.Playfield
				.ToScreenScale(playfieldSpriteActor.Scale, viewerDistanceOverDepth);
			
			playfieldSpriteActor.SpriteData.Depth = NormalizeDepth(correctedDepth);
			
			// Depth is clamped for the projection, so actors outside near..far are hidden instead
			// of drawn at an edge depth.
			playfieldSpriteActor.SpriteData.Visibility = 
				playfieldSpriteActor.Visibility && correctedDepth >= _near
				&& correctedDepth <= _far;
		}
		
		private float NormalizeDepth(float depth) {
			// Divides the clamped depth by the range width; e.g. near 10, far 110, depth 60 gives
			// 0.6, and the full range runs from 0.1 to 1.1.
			return MathHelper.Clamp(depth, _near, _far) / (_far - _near);
		}
		
		private Vector2 ToScreenPos(Vector2 battlefieldPos, float viewerDistanceOverDepth) {
			return new Vector2(battlefieldPos.X / _width * _displayWidth * viewerDistanceOverDepth,
				battlefieldPos.Y / _height * _displayHeight * viewerDistanceOverDepth);
		}
		
		private Vector2 ToScreenScale(Vector2 battlefieldScale, float viewerDistanceOverDepth) {
			return new Vector2(battlefieldScale.X * viewerDistanceOverDepth,
				battlefieldScale.Y * viewerDistanceOverDepth);
		}
	}
}
