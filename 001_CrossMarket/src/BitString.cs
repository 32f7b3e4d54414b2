/// <summary>
/// Holds two public integers, a length and a value, with no behavior.
/// </summary>
class BitString
{
	public int len;
	public int val;
}
