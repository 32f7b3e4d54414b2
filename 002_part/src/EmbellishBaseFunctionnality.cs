public partial class Building
{
    /// <summary>
    /// Derived classes must supply two hooks: one rebuilds sprites when a state is entered, and one
    /// advances them during the owner's current state.
    /// </summary>
    public abstract class EmbellishBaseFunctionnality : BaseFunctionnality
    {
        public EmbellishBaseFunctionnality(Building Owner)
            : base(Owner)
        {
        }

        public abstract void InitSpritesCorrespondingWithState(BuildingStateID CurrentState);

        public abstract void UpdateSpritesCorrespondingWithState();
    }
}
