/*
 * Sound and music identifiers numbered in declaration order. None has value 0, so an uninitialised
 * SoundDefs field equals None, and inserting a member shifts every later value.
 */
namespace RobotLegionLib.Sound
{
    public enum SoundDefs
    {
        // this one is ignored
        None,

        music_menu,
        music_action,
        music_wind,

        hit_to_hero,
        mine_explosion,

        panel_close,
        panel_open,

        robot_explosion,
        robot_hit,
        rollover,

        statistic_window,
        undo,
        upgrade,
        achievement,
        cash_pickup,
        click,
        forcefield,
        get_cogwheel,
        hero_explosion,
        hero_fire_test,
        hero_shoot,

        thunder,
        swoosh,
        first_thunder,
        quick_swoosh,
        swoosh_out,

        menu_cancel,
        upsell_legion,
        upsell_versus,
    }
}
