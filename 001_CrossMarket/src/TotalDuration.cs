/*
 * Accumulates time toward a target using Unity's Time.time. Start records a start moment, and Stop
 * adds the time elapsed since then, capping the total at targetTime. The total is loaded from the
 * serializer under ID at construction and saved back by SaveToProfile. Progress is the total as a
 * percentage of the target.
 */
using UnityEngine;
using System;

public class TotalDuration : Achievement {

	public TotalDuration(string id, float targetTime, bool hidden) : base(id, hidden) {
		this.startTime = 0f;
		this.targetTime = targetTime;
		this.totalTime = AchievementManager.Instance.Serializer.LoadFloat(this.ID, 0f);
	}

	public float totalTime {
		get; protected set;
	}
	public float startTime {
		get; protected set;
	}
	public float targetTime {
		get;
		protected set;
	}

	public void Start() {
		this.startTime = Time.time;
	}

	public void Stop() {
		this.totalTime += Time.time - this.startTime;
		// Each Start/Stop pair adds one interval: with a target of 60, stopping after 50 and then
		// 20 seconds gives 70, which is capped to 60.
		this.totalTime = Math.Min(this.totalTime, this.targetTime);
	}

	public override float GetProgress() {
		// With a targetTime of 60 and a totalTime of 15, this returns 25.
		return this.totalTime / this.targetTime * 100f;
	}

	public override void Reset() {
		this.totalTime = 0;
	}

	public override void SaveToProfile() {
		AchievementManager.Instance.Serializer.SaveFloat(this.ID, this.totalTime);
	}

	public override void RestoreProgress(float progress) {
		// Exactly 100 sets the total to the target itself; otherwise, a progress of 50 with a
		// target of 60 gives 30.
		if (progress == 100) {
			this.totalTime = this.targetTime;
		} else {
			this.totalTime = progress * this.targetTime * 0.01f;
		}
	}

	protected override string Describe() {
		return "totalTime=" + this.totalTime + ", startTime=" + this.startTime + ", targetTime=" + this.targetTime;
	}
}
