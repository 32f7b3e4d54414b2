/// <summary>
/// Names tutorial tween animations (arrows, clicks, digits, bounce and thief motions), numbered
/// from zero.
/// </summary>
public enum TutoTweenType
{
	arrow,
	arrow_click,
	hand_click,
	cursor_click,
	mouse_click_right,
	mouse_click_left,
	hand_click_and_hold,
	number_zero,
	number_one,
	number_two,
	bounce,
	thief_walking,
	thief_caught,
	thief_shake_right,
	thief_shake_left,
	tweenArrowThief
}
