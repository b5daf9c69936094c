/*
 * Holds eighteen integer lists in LevelEnemies, each created empty in the constructor so that none
 * of them is null.
 */
using System;
using System.Collections.Generic;

namespace RobotLegionLib.Menu
{
    public class EnemyPreviewTable
    {
        public List<Int32>[] LevelEnemies;

        public EnemyPreviewTable()
        {
            LevelEnemies = new List<Int32>[18];
            for (int i = 0; i < 18; i++)
            {
                LevelEnemies[i] = new List<Int32>(1);
            }
        }
    }
}
