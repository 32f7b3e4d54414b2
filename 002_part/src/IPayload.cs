/// <summary>
/// Payload with charged and delivered flags plus Reserve, Apply, Revert and Destroy operations.
/// </summary>
public interface IPayload
{
	bool IsCharged { get; }
	bool IsDelivered { get; }

	void Reserve();
	void Apply();
	void Revert();
	void Destroy();
}
