/// <summary>
/// Lists tutorial animations numbered upward from none at -1, with alias members marking the arrow
/// and bounce value ranges.
/// </summary>
public enum TutorialAnimationType
{
    none = -1,
    arrow_up_left,
    arrow_up_right,
    arrow_up,
    arrow_down,
    arrow_down_right,
    arrow_on_top_up_left,
    arrow_on_top_up_right,
    arrow_on_top_right,
    arrow_on_top_down,
    arrow_upgrade_indicator,
    arrow_on_top_down_right,
    click_interaction,
    click_and_hold,
    arrow_down_click,
    firstSet,
    secondSet,
    destroy,
    thief,
    joy,
    gold,
    stone,
    thief_freeze,
    thief_shake,
    arrow_min = 0,
    arrow_max = 10,
    /// <summary>
    /// These equal firstSet (14) and stone (20), so thief_freeze at 21 lies outside.
    /// </summary>
    bounce_anim_min = 14,
    bounce_anim_max = 20
}
