/*
 * Tracks a fixed set of keys of type T and sets the inherited trigger flag once every key has been
 * set. The key set is fixed at construction. With save true, each key's flag is loaded from and
 * saved to the serializer under ID, a dot and the key's string form; otherwise all flags start
 * false. Set passes its argument through transform before the lookup, ignores keys outside the set
 * and then rechecks every flag. Restart clears only the key flags, while Reset clears them and the
 * trigger flag.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class SetTrigger<T> : SingleTrigger {
	/// <summary>
	/// Uses an identity transform, so Set looks keys up exactly as they are passed.
	/// </summary>
	public SetTrigger(string id, T[] keys, bool save, bool hidden) : this(id, keys, save, hidden, (val) => val) {}

	public SetTrigger(string id, T[] keys, bool save, bool hidden, Func<T, T> transform) : base(id, hidden) {
		this.save = save;
		this.transform = transform;
		// Keys are stored untransformed, so the keys array must already be in the form that
		// transform produces, and duplicate keys collapse into one entry.
		this.items = new Dictionary<T, bool>();
		if (save) {
			foreach (T key in keys) {
				this.items[key] = AchievementManager.Instance.Serializer.LoadBool(this.ID + "." + key, false);
			}
		} else {
			foreach (T key in keys) {
				this.items[key] = false;
			}
		}
	}

	public Dictionary<T, bool> items { 
		get; protected set;
	}
	public bool save {
		get; protected set;
	}
	protected Func<T, T> transform {
		get; set;
	}

	public void Restart() {
		// Copies the keys first, because assigning through the indexer while enumerating Keys
		// would invalidate the enumerator.
		List<T> keys = new List<T>(this.items.Keys);
		foreach (T key in keys) {
			this.items[key] = false;
		}
	}

	public override void Reset() {
		Restart();
		base.Reset();
	}

	public void Set(T key) {
		key = this.transform(key);
		if (!this.items.ContainsKey(key)) {
			return;
		}
		this.items[key] = true;
		bool allTrigerred = true;
		// With keys 1, 2 and 3, setting 1 and then 2 leaves one flag false. Setting 3 makes every
		// flag true and calls base.Trigger, and any later valid Set calls it again.
		foreach (KeyValuePair<T, bool> item in this.items) {
			allTrigerred &= item.Value;
		}
		if (allTrigerred) {
			base.Trigger();
		}
	}

	public override void SaveToProfile() {
		if (this.save) {
			foreach (KeyValuePair<T, bool> item in this.items) {
				AchievementManager.Instance.Serializer.SaveBool(this.ID + "." + item.Key, item.Value);
			}
		}
		base.SaveToProfile();
	}

	/// <summary>
	/// Lists every key=value pair, then the save flag, then the base description.
	/// </summary>
	protected override string Describe() {
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<T, bool> item in this.items) {
			sb.AppendFormat("{0}={1}, ", item.Key, item.Value);
		}
		sb.AppendFormat("save={0} ", this.save);
		sb.Append(base.Describe());
		return sb.ToString();
	}
}
