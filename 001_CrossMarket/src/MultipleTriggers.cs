/// <summary>
/// Counts calls toward a target and sets the inherited trigger flag once the count reaches that
/// target. When save is true, the count is loaded from the serializer and written back to it under
/// ID plus ".Count", next to the base flag; otherwise it starts at zero on each run. Restart clears
/// only the count, while Reset also clears the flag.
/// </summary>
public class MultipleTriggers : SingleTrigger {

	public MultipleTriggers(string id, int target, bool save, bool hidden) : base(id, hidden) {
		this.save = save;
		this.target = target;
		if (save) {
			this.count = AchievementManager.Instance.Serializer.LoadInt(this.ID + ".Count", 0);
		}
	}

	public int target {
		get; protected set;
	}
	public int count {
		get; protected set;
	}
	public bool save {
		get; protected set;
	}

	public void Restart() {
		this.count = 0;
	}

	public override void Reset() {
		Restart();
		base.Reset();
	}

	/// <summary>
	/// The count is clamped at the target, so with a target of 3 the third call sets the flag, and
	/// later calls keep the count at 3 and call base.Trigger again.
	/// </summary>
	public override void Trigger() {
		this.count = System.Math.Min(this.count + 1, this.target);
		if (this.count == this.target) {
			base.Trigger();
		}
	}

	public override void SaveToProfile() {
		if (this.save) {
			AchievementManager.Instance.Serializer.SaveInt(this.ID + ".Count", this.count);
		}
		base.SaveToProfile();
	}

	protected override string Describe() {
		return "target=" + this.target + ", count=" + this.count
			+ ", save=" + this.save + " " + base.Describe();
	}
}
