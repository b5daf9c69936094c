/*
 * Enemy kinds; EnemySpawner maps each name to a CreateEnemy_ method and relies on this order.
 */
namespace RobotLegionLib.InGame
{
    public enum EnemyType
    {
        Goof,
        Spitter,
        Bat,
        Oiler,
        TwinShot,
        Shielder,
        Bomber,
        Rocketeer,
        Warrior,
        Miner,
        Slicer,
        Shotgunner,
        Rammer,
        Teleporter,
        Bug,
        Carrier,
        Spinner,
        Boss,
    }
}
