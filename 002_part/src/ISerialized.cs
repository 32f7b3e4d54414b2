/// <summary>
/// Object that writes itself to a string, reads one back, and has a Name and an UpdatePointers
/// step.
/// </summary>
public interface ISerialized
{
	string	Serialize();
	string	Name	{ get; }

	void	Deserialize(string content);
	void	UpdatePointers();
}
