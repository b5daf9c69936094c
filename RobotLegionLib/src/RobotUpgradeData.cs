/*
 * Tracks one upgrade's type, purchased level and price list. The type decides both the maximum
 * level and the prices, and the prices are rebuilt whenever Type is set. Level is clamped to that
 * maximum. Price returns the cost of the next level, or -1 once no price remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrivaLix.Misc;
using PrivaLix.Collision;
using PrivaLix.Asset;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace RobotLegionLib
{
    public class RobotUpgradeData
    {
        private UpgradeType _type;
        private int _level;
        
        private List<int> _prices;

        /// <summary>
        /// Leaves the type at its default and the price list unset until Type is assigned, so Price
        /// can't be read before then.
        /// </summary>
        public RobotUpgradeData()
        {

        }

        public RobotUpgradeData(UpgradeType type)
        {
            _type = type;
            _level = 0;
            SetupPrices();
        }

        public UpgradeType Type
        {
            get { return _type; }
            set
            {
                _type = value;
                SetupPrices();
            }
        }

        public int Level
        {
            get { return _level; }
            // The value is clamped against the current type's MaxLevel, so when both are assigned,
            // Type must come first. For example, 7 on Armor becomes 4 and -1 becomes 0.
            set { _level = (int)MathHelper.Clamp((float)value, 0f, MaxLevel); }
        }

        public int Price
        {
            get
            {
                // The price at index Level is the cost of the next level: Armor at level 2 costs
                // 21000, and at level 4 the list is used up, giving -1.
                if (_level < _prices.Count)
                {
                    return _prices[_level];
                }
                return -1;
            }
        }

        public int MaxLevel
        {
            get 
            {
                // For each listed type the maximum equals the number of prices SetupPrices adds.
                // Any other type reports 1 but gets no prices, so its Price is -1.
                switch (_type)
                {
                    case UpgradeType.Armor:
                    case UpgradeType.Speed:
                    case UpgradeType.Damage:
                    case UpgradeType.RateOfFire:
                    case UpgradeType.CashMagnet:
                        return 4;
                    case UpgradeType.Regeneration:
                    case UpgradeType.CashBonus:
                        return 3;
                    case UpgradeType.Multishot:
                        return 2;
                    default:
                        return 1;
                }
            }
        }

        private void SetupPrices()
        {
            // A fresh list is built each time, so changing Type replaces the old prices instead of
            // appending to them.
            _prices = new List<int>(5);
            switch (_type)
            {
                case UpgradeType.Armor:
                    _prices.Add(1000);
                    _prices.Add(7000);
                    _prices.Add(21000);
                    _prices.Add(48000);
                    break;
                case UpgradeType.Regeneration:
                    _prices.Add(1250);
                    _prices.Add(12000);
                    _prices.Add(100000);
                    break;
                case UpgradeType.Speed:
                    _prices.Add(750);
                    _prices.Add(6000);
                    _prices.Add(18000);
                    _prices.Add(40000);
                    break;
                case UpgradeType.Damage:
                    _prices.Add(1250);
                    _prices.Add(8000);
                    _prices.Add(26000);
                    _prices.Add(56000);
                    break;
                case UpgradeType.RateOfFire:
                    _prices.Add(1500);
                    _prices.Add(9000);
                    _prices.Add(30000);
                    _prices.Add(62000);
                    break;
                case UpgradeType.Multishot:
                    _prices.Add(16000);
                    _prices.Add(60000);
                    break;
                case UpgradeType.CashMagnet:
                    _prices.Add(750);
                    _prices.Add(6000);
                    _prices.Add(18000);
                    _prices.Add(40000);
                    break;
                case UpgradeType.CashBonus:
                    _prices.Add(1500);
                    _prices.Add(14000);
                    _prices.Add(44000);
                    break;
                default:
                    break;
            }
        }
    }
}
