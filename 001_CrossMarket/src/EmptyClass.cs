/// <summary>
/// Declares an internal class with no members, holding no state.
/// </summary>
internal class EmptyClass
{
}
