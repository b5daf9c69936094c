/*
 * Names the three kinds of enemy ship, numbered zero to two in order.
 */
using Microsoft.Xna.Framework;
using PrivaLix.Actor;
using PrivaLix.Misc;
using PrivaLix.Sprite;
using PrivaLix.Asset;
using RobotLegionLib.Sound;

namespace RobotLegionLib.InGame
{
	public enum EnemyShipType
	{
		Fighter,
		Destroyer,
		Seeker,
	}
}
