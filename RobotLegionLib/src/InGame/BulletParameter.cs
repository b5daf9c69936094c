namespace RobotLegionLib.InGame
{
    /// <summary>
    /// Class that contains bullet stats.
    /// </summary>
    public class BulletParameter
    {
        /// <summary>
        /// Stat values only; the code that reads them determines their units.
        /// </summary>
        public int Damage;
        public float Speed;
        public float ReloadSeconds;
    }
}
