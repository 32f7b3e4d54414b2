/// <summary>
/// Keeps one persisted boolean achievement flag keyed by ID. The flag is loaded from the serializer
/// at construction, set by Trigger, cleared by Reset and written back by SaveToProfile. Progress
/// reports 100 when the flag is set and 0 otherwise.
/// </summary>
public class SingleTrigger : Achievement {

	public SingleTrigger(string id, bool hidden) : base(id, hidden) {
		this.trigerred = AchievementManager.Instance.Serializer.LoadBool(this.ID, false);
	}

	public bool trigerred {
		get; protected set;
	}

	public virtual void Trigger() {
		this.trigerred = true;
	}

	public override float GetProgress() {
		return this.trigerred ? 100 : 0;
	}

	public override void Reset() {
		this.trigerred = false;
	}

	public override void SaveToProfile() {
		AchievementManager.Instance.Serializer.SaveBool(this.ID, this.trigerred);
	}

	public override void RestoreProgress(float progress) {
		// Only exactly 100 restores the flag, and any lower value such as 99.9 clears it.
		this.trigerred = progress == 100;
	}

	protected override string Describe() {
		return "trigerred=" + this.trigerred;
	}
}
